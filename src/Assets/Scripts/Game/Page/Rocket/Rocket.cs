/*
 * Hub page offering three ways to visit other players. The friend and cared options open VisitList
 * with a mode stored under "mode". The random option fetches rocket entries, picks one at random,
 * loads that user's data and opens MyPage. BGM 11 plays when the state begins.
 */
using GameSystem.Pattern;
using Game.Asset;
using UnityEngine;

namespace Game.Page
{
    public class Rocket : PageBehaviour
    {
        public override void OnStateBegin()
        {
            base.OnStateBegin();
            Audios.PlayBgm(11);
        }

        public void OnFriendClicked()
        {
            DontDestroyClass.ParamTable(this, "mode", Game.Page.VisitList.Mode.Friend);
            GotoNext("VisitList", false);
        }

        public void OnRandomClicked()
        {
            Game.Network.Apis.WebRequest<TownRocket>("town/getrocket.json", new WWWForm(),
                (TownRocket result) =>
                {
                    if (result != null && result.status == 0)
                    {
                        // Random.Range with int arguments excludes the maximum, so with 5 entries
                        // num runs from 0 to 4.
                        int num = UnityEngine.Random.Range(0, result.data.body_list.Length);

                        TownRocket.Body body = result.data.body_list[num];
                        GotoRoom(body);

                    }
                }, true, true
            );

        }

        public void OnCaredClicked()
        {
            DontDestroyClass.ParamTable(this, "mode", Game.Page.VisitList.Mode.Cared);
            GotoNext("VisitList", false);
        }

        private void GotoRoom(TownRocket.Body body)
        {
            //otherデータ取得
            WWWForm _form = new WWWForm();
            _form.AddField("user_id", body.user_id);
            Game.Network.Apis.WebRequest<OtherUserData>( "user/getotherdata.json", _form,
                ( OtherUserData result ) =>
                {
                    if ( result != null && result.status == 0 )
                    {
                        // Clears "other" and stores the fetched data under "otherUserData" before
                        // opening MyPage. Nothing happens on a null result or a non-zero status.
                        DontDestroyClass.ParamTable( this, "other", null );
                        DontDestroyClass.ParamTable( this, "otherUserData", result );
                        GotoNext( "MyPage", false );
                    }
                }
            );
        }
    }
}
