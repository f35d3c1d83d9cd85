/*
 * Runs the boot sequence after launch as a chain of per-frame jobs: push-device registration,
 * login, then user data, pet buff and item list, each step starting the next from its response
 * callback. The job delegate is the only shared state; each step sets it to Wait before issuing a
 * request so Update does not resend it while the reply is pending. Once the item list arrives, a
 * coroutine initialises the master data and models one at a time, waits for the tutorial flags,
 * and then moves to the next scene.
 */
using GameSystem;
using GameSystem.Pattern;
using GameSystem.NetWork;
using System;
using System.Collections;
using UnityEngine;
using Game.Network;
using Game.Avatar.Coorde;
using Game.Room;
using Master.Avatar;
using Master.Clerk;
using Master.FurnitureShop;
using Master.Room;
using Master.Item;
using Master.Talk;

namespace Game
{
    public class Startup : SceneBehaviour
    {
        public const string TUTORIAL_START = "TUTORIAL_START";

        /// <summary>
        /// The current job, invoked once per frame by Update; swapping it is how the sequence
        /// advances or pauses.
        /// </summary>
        System.Action m_JobFunc;
        /// <summary>
        /// Seconds spent in WaitRegister, built up from Time.deltaTime and compared with
        /// eREGIST_TIMEOUT.
        /// </summary>
        private float WaitCount;

        private const float eREGIST_TIMEOUT = 10.0f;

        /// <summary>
        /// Set once device registration starts so Register does not start it again.
        /// </summary>
        private bool mRegistarLock = false;

        private string arn = string.Empty;

        // Use this for initialization
        void Awake()
        {
            base.Awake();

            // Idle until Start runs, so Update has a job to call in the meantime.
            m_JobFunc = Wait;
        }

        // Use this for initialization
        void Start()
        {

            // Any earlier loading overlay is removed and the request count is reset before a new
            // overlay starts for the whole boot.
            GameSystem.UI.Loading.DestroyLoading();
            HttpManager.ResetRequestCount();
            GameSystem.UI.Loading.StartLoading();

            m_JobFunc = Register;
        }

        // Update is called once per frame
        void Update()
        {
            m_JobFunc();
        }

        void Wait()
        {

        }

        void Register()
        {
            // Does nothing while the registration lock is set.
            GameManager gmameManager = GameManager.Instance;

            if (!mRegistarLock)
            {
                PushControl pushcontrol = Singleton<PushControl>.Instance;
                // If the device is already registered, login starts at once and the wait step is
                // skipped.
                if (pushcontrol.m_ResisterOK)
                {
                    m_JobFunc = StartUpFunc;
                    WaitCount = 0.0f;
                }
                else
                {

                    if (pushcontrol != null)
                    {
                        mRegistarLock = true;
                        // The callback parameter is cleared before registering so that
                        // GameManager.PushCallBack does not see a leftover value.
                        gmameManager.saveData.m_CallbackParam = null;
                        pushcontrol.RegisterDevice(gmameManager.PushCallBack);
                        pushcontrol.m_ResisterOK = true;
                    }

                    // Whether or not registration was started, control moves to WaitRegister,
                    // which polls for the token.
                    m_JobFunc = WaitRegister;
                    WaitCount = 0.0f;
                }
            }
        }

        void WaitRegister()
        {

            GameManager gmameManager = GameManager.Instance;
            // This accumulates every frame, whether or not a token has arrived, so the timeout
            // below counts from entry into this job.
            WaitCount += Time.deltaTime;

            PushControl pushcontrol = Singleton<PushControl>.Instance;

            // The token is read only after the push control reports that registration is no longer
            // locked.
            if (!pushcontrol.IsRegistLock())
            {

                gmameManager.saveData.token = pushcontrol.GetToken();

                // An empty token keeps the job polling until the timeout.
                if (!string.IsNullOrEmpty(gmameManager.saveData.token))
                {
                    pushcontrol.clearNotification();
                    m_JobFunc = StartUpFunc;
                    WaitCount = 0.0f;
                }
            }

            // After 10 seconds, login goes ahead with whatever token is stored, which may be
            // empty.
            if (WaitCount >= eREGIST_TIMEOUT)
            {
                m_JobFunc = StartUpFunc;
            }
        }

        void StartUpFunc()
        {
            GameManager gmameManager = GameManager.Instance;

            // Parking on Wait before the call keeps Update from sending a second login while this
            // one is pending.
            m_JobFunc = Wait;

            Apis.Login(gmameManager.saveData.uuid, gmameManager.saveData.token, (LoginStatus indata) =>
            {
                // Status 0 moves on to the user data; -1 shows a restart dialog and leaves the job
                // on Wait.
                if (indata != null && indata.status == 0)
                {
                    m_JobFunc = GetUserData;
                }
                else if (indata != null && indata.status == -1)
                {
                    GameManager.RestartDiag(Texts.get(Texts.Category.Error, Texts.Family.Dialog, 502), Texts.get(Texts.Category.Error, Texts.Family.UI, 502));
                }
                else if ( string.IsNullOrEmpty(Apis.sessionKey) )
                {
                    //ログイン失敗
                    m_JobFunc = StartUpFunc;
                }
            });
        }

        void GetUserData()
        {
            m_JobFunc = Wait;
            // A null reply leaves the job on Wait, so the sequence stops here; the same holds for
            // the pet buff and item list steps below.
            GameManager.Instance.RequestUserData((UserData indata) =>
            {
                if (indata != null)
                {
                    m_JobFunc = GetPetBuff;
                }
            });
        }

        void GetPetBuff()
        {
            m_JobFunc = Wait;
            GameManager.Instance.RequestPetBuff((GetBonusData indata) =>
            {
                if (indata != null)
                {
                    m_JobFunc = GetItemList;

                }
            });
        }


        void GetItemList()
        {
            m_JobFunc = Wait;
            GameManager.Instance.GetItemList((success) =>
            {
                if (success)
                {
                    m_JobFunc = SceneMainStage;
                }
            });
        }

        void SceneMainStage()
        {
            // The coroutine runs the slow initialisation over many frames while the per-frame job
            // sits on Wait.
            StartCoroutine(_SceneMainStage());
            m_JobFunc = Wait;
        }

        IEnumerator _SceneMainStage()
        {
            // 必要なマスターデータを初期化
            HttpManager httpmgr = HttpManager.Instance;
            // Each initialiser is started only after HttpManager is idle, so the master-data
            // requests are issued one after another.
            yield return new WaitWhile(() => httpmgr.isBusy);

            AvatarIndexMasterData.Instance.Initialize();

            yield return new WaitWhile(() => httpmgr.isBusy);


            ClerkList.Instance.Initialize();

            yield return new WaitWhile(() => httpmgr.isBusy);

            FurnitureShopIndexMasterData.Instance.Initialize();

            yield return new WaitWhile(() => httpmgr.isBusy);

            FurnitureShopCategorysMasterData.Instance.Initialize();

            yield return new WaitWhile(() => httpmgr.isBusy);

            FurnitureShopSubCategorysMasterData.Instance.Initialize();

            yield return new WaitWhile(() => httpmgr.isBusy);


            ItemIndexMasterData.Instance.Initialize();

            yield return new WaitWhile(() => httpmgr.isBusy);

            // カテゴリ、サブカテゴリ マスタ初期化
            TalkCategoryMasterData.Instance.Initialize();

            yield return new WaitWhile(() => httpmgr.isBusy);

            // Some models also need a completion flag, because an idle HttpManager alone does not
            // show that their data is in place.
            yield return new WaitUntil(() => TalkCategoryMasterData.Instance.initialized);

            TalkCategoryMasterData.Instance.GetSubCategory();
            yield return new WaitWhile(() => httpmgr.isBusy);

            // The sub-categories are awaited through the same initialized flag, after the HTTP
            // queue drains.
            yield return new WaitUntil(() => TalkCategoryMasterData.Instance.initialized);

            CoordeModel.Instance.Initialize();

            yield return new WaitWhile(() => httpmgr.isBusy);
            yield return new WaitUntil(() => CoordeModel.Instance.initedFirst);

            CoordeModel.Instance.UpdateBodyList();

            yield return new WaitWhile(() => httpmgr.isBusy);

            yield return new WaitUntil(() => CoordeModel.Instance.initedSecond);

            // 部屋初期化待ち
            RoomServerDataModel.Instance.Initialize();

            yield return new WaitWhile(() => httpmgr.isBusy);
            yield return new WaitUntil(() => RoomServerDataModel.Instance.initedFirst);

            RoomServerDataModel.Instance.RequestRoomList();

            yield return new WaitWhile(() => httpmgr.isBusy);
            yield return new WaitUntil(() => RoomServerDataModel.Instance.initedSecond);

            // アイコンローダー初期化待ち
            Game.Asset.IconLoader.Instance.Initialize();


            yield return new WaitWhile(() => httpmgr.isBusy);

            // クエストリスト初期化待ち
            QuestListManager.Instance.Initialize();

            yield return new WaitWhile(() => httpmgr.isBusy);

            // チュートリアルナビフラグ初期化待ち
            {
                // Both tutorial flag loads report through a callback, so a local flag is set in
                // each callback and polled until it turns true.
                int user_id = GameManager.Instance.userData.userbase.user_id;
                // チュートリアルナビフラグ
                bool isend = false;
                TutorialNaviManager.Instance.LoadFlag(user_id, () => { isend = true; });
                yield return new WaitWhile(() => !isend);
                // チュートリアルクエストナビフラグ
                // このフラグが立っている状態でシーンをロードすると、チュートリアル用のクエストボードに矢印やフレームが付いてしまうため、
                // スタートアップの最後でチュートリアル用のフラグだけ最初に読み込んでおく。
                isend = false;
                TutorialNaviManager.Instance.LoadQFlag(user_id, () => { isend = true; });
                yield return new WaitWhile(() => !isend);
            }

            GameSystem.UI.Loading.EndLoading();
            // These PlayerPrefs keys are set to 1 and saved before the scene change.
            PlayerPrefs.SetInt("ColdStart", 1);
            PlayerPrefs.SetInt("LoginBonus", 1);
            PlayerPrefs.SetInt("NewsCheck", 1);
            PlayerPrefs.Save();        // 設定を書き出す

            bool skip = false;
            // Any body whose init_flag is unset stores its body_id under BODY_ID and requests the
            // TutorialNavi3 scene; the loop yields one frame after each such body.
            foreach (var body in CoordeModel.Instance.GetNowAllBodyList)
            {
                if (!body.init_flag)
                {
                    DontDestroyClass.ParamTable(this, "BODY_ID", body.body_id);
                    GotoNext("TutorialNavi3", false);
                    skip = true;
                    yield return null;
                }
            }

            // Only when every body is already initialised are the active avatar and its room index
            // created, before scene 0 is loaded.
            if (!skip)
            {
                CoordeModel.Instance.CreateActiveAlien(GameManager.Instance.userData.userbase.main_body_id);

                int roomId = CoordeModel.Instance.RoomId;
                RoomServerDataModel.Instance.CreateRoomIndex(roomId);
                GotoNext(0, false);
            }
        }
    }
}
