/*
 * Prepares the data the add-alien pages need, then moves to the next page. Awake picks the body to
 * use: a body id handed over in the param table, or else the one from the user's level info. In
 * that second case the visit counts as a first contact. Start is a coroutine that refreshes user
 * data, then initializes each master and model in turn, waiting for the HTTP manager to go idle
 * after each one. It then creates the active alien and its room index, and stores the
 * first-contact flag for the next page.
 */
using System.Collections;
using Game.Avatar.Coorde;
using Game.Page;
using Game.Room;
using Master.FurnitureShop;
using Master.Room;
using Proto.Avatar;
using UnityEngine;
using GameSystem.NetWork;

namespace Game
{
    public class AddAlienStart : PageBehaviour
    {
        public const string BODY_ID = "BODY_ID";
        public const string FIRST_CONTACT = "FIRST_CONTACT";

        private bool m_isContact = false;
        int m_BodyID = -1;

        private void Awake()
        {
            base.Awake();

            // A handed-over body id means the alien is being added to an existing account, so this
            // is not a first contact.
            if (DontDestroyClass.ParamTable(this).ContainsKey(BODY_ID))
            {
                m_BodyID = DontDestroyClass.ParamTable<int>(this, BODY_ID);
                m_isContact = false;
            }

            // Reached both when no id was handed over and when the stored id is itself -1; either
            // way the body id comes from the level info.
            if (m_BodyID == -1)
            {
                //サーバにアカウントしかない
                var gamemanager = GameSystem.GameManager.Instance;
                var userdata = gamemanager.userData;

                var leveldata = userdata.level_info;
                m_BodyID = leveldata.body_id;
                m_isContact = true;
            }
        }

        IEnumerator Start()
        {
            HttpManager httpmgr = GameSystem.Pattern.SingletonMonoBehaviour<HttpManager>.Instance;

            bool JobWait = true;
            GameSystem.GameManager.Instance.RequestUserData((indata) =>
            {
                JobWait = false;
            });
            // Holds here until the RequestUserData callback clears JobWait.
            yield return new WaitWhile(() => { return JobWait; });

            FurnitureShopIndexMasterData.Instance.Initialize();
            // Each Initialize is followed by a wait on httpmgr.isBusy, so the loads run one after
            // another rather than overlapping.
            yield return new WaitWhile(() => { return httpmgr.isBusy; });

            FurnitureShopCategorysMasterData.Instance.Initialize();
            yield return new WaitWhile(() => { return httpmgr.isBusy; });

            FurnitureShopSubCategorysMasterData.Instance.Initialize();
            yield return new WaitWhile(() => { return httpmgr.isBusy; });

            CoordeModel.Instance.Initialize();
            yield return new WaitWhile(() => { return httpmgr.isBusy; });

            RoomServerDataModel.Instance.Initialize();
            yield return new WaitWhile(() => { return httpmgr.isBusy; });

            CoordeModel.Instance.CreateActiveAlien(m_BodyID);

            //サーバからの受け取り用部屋インデックスを作成
            int roomid = CoordeModel.Instance.RoomId;
            // Needs the RoomId that CreateActiveAlien has just set up, so it must come after that
            // call.
            RoomServerDataModel.Instance.CreateRoomIndex(roomid);

            DontDestroyClass.ParamTable(this, FIRST_CONTACT, m_isContact);
            GotoNext();
        }
    }
}
