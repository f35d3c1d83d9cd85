/*
 * Entry scene for the post and notice screens. Awake collects its settings from the shared
 * parameter table, falling back to the PostNotice scene name and the logged-in user's id. Start
 * writes them back, along with the scene itself under POST, so later scenes can read them.
 * CallProfile leaves a user id and a mail-block flag in the table before opening the other-profile
 * scene.
 */
using Game.Page;
using GameSystem;
using UnityEngine;

namespace Game.Page
{
    public class Post : SceneBehaviour
    {
        public const string POST = "POST";  // 初回シーン
        public const string POST_ALLCLOSE = "POST_ALLCLOSE";        // 全閉じフラグ
        public const string POST_MAIL = "POST_MAIL";        // お知らせ記入欄
        public const string POST_OPEN_ID = "POST_OPENID";   // 記入欄（POST_MAIL） / お知らせ（Notice）
        public const string POST_OPEN_USERID = "POST_OPEN_USERID";        // 表示したいUSERID
        public const string POST_OPEN_TOUSERID = "POST_OPEN_TOUSERID";        // 表記したいUSERID
        public const string POST_OPEN_RESENDID = "POST_OPEN_RESENDID";        // 再送したいID
        public const string POST_OPEN_STARTUP = "POST_STARTUP";        // 呼ばれ方


        string scenename = default;
        int UserID = -1;
        // 全閉じフラグ
        bool allclose = false;
        MyPageViewModel m_StartcallScr = default;

        public void CallProfile(int userId)
        {
            DontDestroyClass.ParamTable(this, "user_id", userId);
            DontDestroyClass.ParamTable(this, "BLOCK_MAIL", true);
            GotoNext("OtherProfile");
        }

        void Awake()
        {
            base.Awake();

            // Default target when no POST_OPEN_ID was passed.
            scenename = "PostNotice";
            if (DontDestroyClass.ParamTable(this).ContainsKey(POST_OPEN_ID))
            {
                scenename = DontDestroyClass.ParamTable<string>(this, POST_OPEN_ID);
            }

            var gameManager = GameSystem.GameManager.Instance;
            UserData userData = gameManager.userData;
            // The current user's id, unless a caller supplied another.
            UserID = userData.userbase.user_id;
            if (DontDestroyClass.ParamTable(this).ContainsKey(POST_OPEN_USERID))
            {
                UserID = DontDestroyClass.ParamTable<int>(this, POST_OPEN_USERID);
            }

            if (DontDestroyClass.ParamTable(this).ContainsKey(POST_ALLCLOSE))
            {
                this.allclose = DontDestroyClass.ParamTable<bool>(this, POST_ALLCLOSE);
            }

            if (DontDestroyClass.ParamTable(this).ContainsKey(POST_OPEN_STARTUP))
            {
                this.m_StartcallScr = DontDestroyClass.ParamTable<MyPageViewModel>(this, POST_OPEN_STARTUP);
            }

        }

        void Start()
        {
            // Start runs after Awake, so the values written here are the resolved ones. The
            // all-close flag and the startup view model are written only when present.
            DontDestroyClass.ParamTable(this, POST, this);
            DontDestroyClass.ParamTable(this, POST_OPEN_ID, scenename);
            DontDestroyClass.ParamTable(this, POST_OPEN_USERID, UserID);

            if (allclose)
            {
                DontDestroyClass.ParamTable(this, POST_ALLCLOSE, true);
            }

            if (m_StartcallScr != null)
            {
                DontDestroyClass.ParamTable(this, POST_OPEN_STARTUP, m_StartcallScr);
            }

        }

        public override void OnStateBegin()
        {
            base.OnStateBegin();
            // Starts the background music each time this state begins.
            Audios.PlayBgm(2, true);
        }

    }
}
