/*
 * Runs the cheer sub-screen, which moves through four modes: choose a sub-category, confirm it,
 * send the request, then finish. SetMode sets which widgets are visible and how the avatar is
 * scaled for each mode; Yes and No step the mode forward or back, and Complete goes straight back
 * to Category. In Send, the server's cheer text is shown in a speech balloon that a tap can
 * advance, and the avatar on the parent talk page stays locked from taps until the mode changes.
 * The talk page, avatar and navigation bar are read from the parameters stored before this scene
 * was loaded.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using HedgehogTeam.EasyTouch;
using Game.Common.UI;
using Game.Avatar;
using Game.Avatar.Coorde;
using Game.Network;
using UnityEngine.UI;
namespace Game
{
    public class TalkCheer : MonoBehaviour
    {
        
        /// <summary>
        /// The declared order matters: OnClickedYes and OnClickedNo move to the next or previous
        /// mode by adding or subtracting 1.
        /// </summary>
        enum CheerMode
        {
            Category,
            Confirm,
            Send,
            Complete
        }
        [SerializeField]
        Balloon m_Balloon;

        [SerializeField]
        Button m_OKButton;

        [SerializeField]
        TalkCheerCategoryList m_CategoryList;

        [SerializeField]
        GameObject m_Confirm;

        [SerializeField]
        Text m_ConfirmSelectText;

        CheerMode m_Mode;

        int m_SubCategoryId;
        string m_SubCategoryName;

        Talk m_Talk;
        Avatar.Avatar m_Avatar;

        /// <summary>
        /// Both sizes keep the same position; only the scale differs, full size against 0.8.
        /// </summary>
        readonly Vector2 LARGE_POS = new Vector2(0f, -100f);
        readonly Vector2 LARGE_SCALE = new Vector2(1f, 1f);
        readonly Vector2 SMALL_POS = new Vector2(0f, -100f);
        readonly Vector2 SMALL_SCALE = new Vector2(0.8f, 0.8f);
        
        Coroutine m_BalloonTap;
        
        /// <summary>
        /// Handle of the cheer request still in flight; it is cancelled when this object is
        /// destroyed and set back to null when the reply arrives.
        /// </summary>
        Coroutine m_Web;

        void Awake()
        {
            m_SubCategoryId = 0;
            m_SubCategoryName = string.Empty;

            // These keys must match the ones Talk stores before loading this scene.
            m_Talk = DontDestroyClass.ParamTable<Talk>(this, Talk.TALK);
            m_Avatar = DontDestroyClass.ParamTable<Avatar.Avatar>(this, Talk.AVATAR);
            DontDestroyClass.ParamTable<Game.UI.NavigationBar>(this, Talk.NAVIBAR).NewSetTitle(Texts.get(Texts.Category.SceneTitle, Texts.Family.Scene, 11), 11);



            m_Balloon.SetAvatar(m_Avatar);

            SetMode(CheerMode.Category);
        }

        void OnDestroy()
        {
            Apis.CancelRequest(m_Web);
        }

        void SetMode(CheerMode mode)
        {
            m_Mode = mode;

            switch (m_Mode)
            {
                case CheerMode.Category:
                    var cateModel = Master.Talk.TalkCategoryMasterData.Instance;
                    // The first main category of type Cheer supplies the category_id; its
                    // sub-categories are listed in sort_num order, keyed by sub_category_id.
                    var maincategory = cateModel.main.FirstOrDefault(c => c.talk_type == Master.Talk.Type.Cheer);
                    var subcategory = cateModel.sub
                        .Where(c => c.category_id == maincategory.category_id)
                        .OrderBy(c => c.sort_num);
                    var cVals = new Dictionary<int, string>();
                    foreach (var c in subcategory)
                    {
                        cVals.Add(c.sub_category_id, c.name);
                    }

                    m_CategoryList.Initialize(this, cVals);

                    DisplayUI(false, false, true, false, false);
                    // Avatar taps are allowed again when the screen returns to the category list,
                    // after being locked during Send.
                    m_Talk.touchLock = false;
                    break;
                case CheerMode.Confirm:
                    m_ConfirmSelectText.text = m_SubCategoryName;

                    DisplayUI(false, false, false, true, false);
                    break;
                case CheerMode.Send:
                    var model = CoordeModel.Instance;
                    // The cheer is requested for the body currently selected in CoordeModel,
                    // together with the chosen sub-category.
                    int mBodyID = model.GetNowBodyList.body_id;
                    m_Web = Apis.GetCheer(m_SubCategoryId, mBodyID, GetCheerEnd);
                    DisplayUI(false, false, false, false, true);
                    m_Talk.touchLock = true;
                    break;
                case CheerMode.Complete:
                    // Complete is never shown; it immediately sets the mode back to Category,
                    // which rebuilds the list.
                    SetMode(CheerMode.Category);
                    break;
            }
        }

        /// <summary>
        /// The flags switch the balloon, OK button, category list and confirm panel on or off,
        /// while isLarge picks the avatar scale.
        /// </summary>
        void DisplayUI(bool balloon, bool ok, bool category, bool confirm, bool isLarge)
        {
            m_Balloon.gameObject.SetActive(balloon);
            m_OKButton.gameObject.SetActive(ok);
            m_CategoryList.gameObject.SetActive(category);
            m_Confirm.SetActive(confirm);
            if (isLarge)
            {
                m_Avatar.transform.localPosition = LARGE_POS;
                m_Avatar.transform.localScale = LARGE_SCALE;
            }
            else
            {
                m_Avatar.transform.localPosition = SMALL_POS;
                m_Avatar.transform.localScale = SMALL_SCALE;
            }            
        }



        IEnumerator BalloonTap()
        {
            // Every frame a simple tap is passed to the balloon; the loop runs until BalloonEnd
            // stops it.
            while (true)
            {
                Gesture gesture = EasyTouch.current;
                if (gesture != null && gesture.type == EasyTouch.EvtType.On_SimpleTap)
                {
                    m_Balloon.OnTap();
                }
                yield return null;                
            }
        }

        void BalloonStart(string sentence)
        {
            BalloonStart(new[] { sentence });
        }

        void BalloonStart(string[] sentences)
        {
            DisplayUI(true, false, false, false, true);
            // BalloonEnd is called by the balloon when it finishes and stops the tap coroutine
            // started just below.
            m_Balloon.Execute(sentences, 1f / 10f, BalloonEnd);

            m_BalloonTap = StartCoroutine(BalloonTap());
        }

        void BalloonEnd()
        {
            switch (m_Mode)
            {
                case CheerMode.Category:
                    break;
                case CheerMode.Confirm:
                    break;
                case CheerMode.Send:
                    // In Send mode, the OK button appears once the text is finished, so Yes moves
                    // on to Complete.
                    DisplayUI(true, true, false, false, true);
                    break;
            }
            StopCoroutine(m_BalloonTap);
        }

        public void OnSelectedCategory(int categoryId, string categoryName)
        {
            switch (m_Mode)
            {
                // A selection counts only on the category list; in any other mode it is ignored.
                case CheerMode.Category:
                    m_SubCategoryId = categoryId;
                    m_SubCategoryName = categoryName;
                    SetMode(CheerMode.Confirm);
                    break;
            }
        }

        public void OnClickedYes()
        {
            SetMode(m_Mode + 1);
        }

        public void OnClickedNo()
        {
            // Category is the first mode, so No does nothing there; from Confirm it goes back to
            // the list.
            if (m_Mode == CheerMode.Category)
            {
                return;
            }

            SetMode(m_Mode - 1);
        }

        void GetCheerEnd(CheerData getData)
        {
            // A null reply returns early, leaving the avatar locked and the screen without a
            // balloon.
            if(getData == null)
            {
                return;
            }
            if (getData.status == 0)
            {
                // Either result is shown in a balloon; a non-zero status shows a fixed talk text
                // instead of an error message.
                BalloonStart(getData.data.talk);
               

            }
            else
            {
                //エラーの時はsceneのEraser2に戻ってしまうため、エラーメッセージの表示は行わない
                BalloonStart(Texts.get(Texts.Category.Talk, Texts.Family.Dialog, 100));
                
            }
            m_Web = null;
        }
    }
}
