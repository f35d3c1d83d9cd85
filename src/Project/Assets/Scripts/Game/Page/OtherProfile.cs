/*
 * Shows another user's profile and lets the viewer change the friend, follow and block relation,
 * report the user, or go to their visit, item, favorite, board and mail pages. Awake reads the
 * page parameters and disables buttons up front. Start fetches the target's profile-visibility
 * flag and then calls UpdateProfile, which loads the user data into m_Data, rebuilds the avatar
 * and fills the texts and relation buttons. Each relation handler asks for confirmation and posts
 * to the server with to_user_id. On success it either fetches the profile again through
 * UpdateProfile(false) or flips the cached follow value. Several handlers read m_Data, so they
 * assume the first fetch has finished.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Game.Avatar;
using GameSystem;
using GameSystem.Pattern;
using Game.Menu;
using GameSystem.UI;
using UnityEngine.SceneManagement;

namespace Game.Page
{
    /// <summary>
    /// 他ユーザのプロフィールページです。
    /// </summary>
    public class OtherProfile : PageBehaviour
    {
        /// <summary>
        /// Parameter-table keys read in Awake. USER_ID is also used as the form field name;
        /// MYPAGE_JUMP matters only by being present; BLOCK_MAIL holds a bool.
        /// </summary>
        public const string USER_ID = "user_id";
        public const string MYPAGE_JUMP = "Mypage_Jump";
        public const string BLOCK_MAIL = "BLOCK_MAIL";

        [SerializeField]
        Game.Avatar.AvatarCoordinator m_Coordinator;
        [SerializeField]
        Text m_NameText;
        [SerializeField]
        Text m_AlienNameText;
        [SerializeField]
        Text m_IDText;
        [SerializeField]
        Text m_LvText;
        [SerializeField]
        Text m_CommentText;
        [SerializeField]
        RawImage m_AvatarImage;
        [SerializeField]
        Camera m_AvatarCamera;
        [SerializeField]
        Button m_FriendButton;
        [SerializeField]
        Button m_FollowButton;

        [SerializeField]
        Button m_BlockButton;
        [SerializeField]
        Button m_ReportButton;

        [SerializeField]
        Button m_VisitButton;
        [SerializeField]
        Button m_ItemButton;
        [SerializeField]
        Button m_FineButton;
        [SerializeField]
        Button m_BbsButton;
        [SerializeField]
        Button m_MailButton;

        /// <summary>
        /// Tint applied by ButtonDisable. The friend button's own tint is kept in
        /// m_FriendButtonColor so it can be put back.
        /// </summary>
        [SerializeField]
        Color m_ButtonDisableChangeColor;

        /// <summary>
        /// Id of the shown user. Ids below 10000 are treated as official players in Awake.
        /// </summary>
        int m_UserId;

        // 取ってきたユーザのデータ
        OtherUserData m_Data;

        /// <summary>
        /// Stays false when BLOCK_MAIL is absent from the parameter table.
        /// </summary>
        bool m_BlockMail = false;

        Color m_FriendButtonColor;

        /// <summary>
        /// Visibility flag (key 5) of the shown user, fetched in Start. When true the profile
        /// comment is shown; when false a fixed text from Texts is shown instead.
        /// </summary>
        bool m_ProfileOnOffFlag;

        /// <summary>
        /// GetComponentInChildren checks the button's own GameObject before its children, so the
        /// tinted Image is the button's own graphic if it has one. Only UpdateFriendButton undoes
        /// this, and only for the friend button.
        /// </summary>
        private void ButtonDisable(Button button)
        {
            button.GetComponentInChildren<Image>().color = m_ButtonDisableChangeColor;
            button.interactable = false;
        }

        void Awake()
        {
            base.Awake();

            m_UserId = this.ParamTable<int>(USER_ID);
            // Only the key's presence is checked; its value is never read.
            if (this.ParamTable().ContainsKey(MYPAGE_JUMP))
            {
                ButtonDisable(m_VisitButton);
            }

            if (this.ParamTable().ContainsKey(BLOCK_MAIL))
            {
                // Mail is disabled below only when this key exists and holds true.
                m_BlockMail = this.ParamTable<bool>(BLOCK_MAIL);
            }
            
            if(m_BlockMail)
            {
                ButtonDisable(m_MailButton);
            }

            // Captured here, before UpdateFriendButton can tint the friend button, so the original
            // color can be restored once a Block status ends.
            m_FriendButtonColor = m_FriendButton.GetComponentInChildren<Image>().color;

            // 公式プレイヤーの場合にボタンを無効化する
            if( m_UserId < 10000 )
            {
                // For example, user id 42 passes the test and loses block, report, item, favorite,
                // board and mail, while id 10000 keeps them. The mail button may already be
                // disabled above; disabling it again only repeats the same tint.
                ButtonDisable(m_BlockButton);
                ButtonDisable(m_ReportButton);
                ButtonDisable(m_ItemButton);
                ButtonDisable(m_FineButton);
                ButtonDisable(m_BbsButton);
                ButtonDisable(m_MailButton);
            }

            // Kept hidden until the attach callback in UpdateProfile shows it after the avatar is
            // built.
            m_AvatarImage.gameObject.SetActive(false);
        }

        /// <summary>
        /// Runs as a coroutine. It posts the key 5 flag request and waits until the callback sets
        /// block, because UpdateProfile's callback reads m_ProfileOnOffFlag to pick the comment
        /// text.
        /// </summary>
        IEnumerator Start()
        {
            bool block = false;
            WWWForm form = new WWWForm();
            form.AddField("key", 5);    // 5は公開設定
            form.AddField(USER_ID, (int)m_UserId);
            Game.Network.Apis.WebRequest<FlagCode>("userflag/get.json", form,
            (result) =>
            {
                block = true;
                // Any nonzero flag counts as visible.
                m_ProfileOnOffFlag = result.data.flag == 0 ? false : true;
            },
            true);
            yield return new WaitUntil(()=>{
                return block;
            });

            m_AvatarImage.gameObject.SetActive(false);
            // true makes this first fetch rebuild the avatar; later fetches after relation changes
            // pass false and leave it as is.
            UpdateProfile(true);

            // The TutorialNavi6 scene is loaded additively only when it is not already present,
            // the shown user id is 13 and the Diary quest bit is still clear.
            if (SingletonMonoBehaviour<TutorialNavi6>.isInstance == false)
            {
                if (m_UserId == 13 && (TutorialNaviManager.Instance.QFlag & TutorialQuestFlag.Diary) == 0)
                {
                    SceneManager.LoadScene("TutorialNavi6", LoadSceneMode.Additive);
                }
            }
        }

        public override void OnStateBegin()
        {
            base.OnStateBegin();
            // The avatar camera is active only while this page's state is active.
            m_AvatarCamera.gameObject.SetActive(true);
        }
        public override void OnStateEnd()
        {
            base.OnStateEnd();
            m_AvatarCamera.gameObject.SetActive(false);
        }

        /// <summary>
        /// 友達のモード変更
        /// </summary>
        public void OnFriendClicked()
        {
            string message = string.Empty;
            string api = string.Empty;

            // 共通のフォーム
            WWWForm form = new WWWForm();
            // The form is built before the dialog and captured by the Yes callback.
            form.AddField("to_user_id", m_UserId);

            // Maps the cached status to an endpoint and a confirmation text. Block has no case, so
            // api stays empty and the guard below opens no dialog.
            switch (m_Data.data.friend)
            {
                case FriendStatus.None:
                case FriendStatus.Release:
                case FriendStatus.Cancel:

                    // While the TutorialNavi6 singleton exists and the Friend quest bit is clear,
                    // the tutorial request endpoint is used instead of the normal one.
                    if (SingletonMonoBehaviour<TutorialNavi6>.isInstance == true && (TutorialNaviManager.Instance.QFlag & TutorialQuestFlag.Friend) == 0)
                    {
                        api = "friend/tutorialrequest.json";
                    }
                    else
                    {
                        api = "friend/request.json";
                    }
                    message = Texts.get(Texts.Category.Friend, Texts.Family.Dialog, 4);
                    break;

                case FriendStatus.Request:
                case FriendStatus.Deny:
                    api = "friend/cancel.json";
                    message = Texts.get(Texts.Category.Friend, Texts.Family.Dialog, 1);
                    break;

                case FriendStatus.Friend:
                    api = "friend/delete.json";
                    message = Texts.get(Texts.Category.Friend, Texts.Family.Dialog, 0);
                    break;

                case FriendStatus.Received:
                    api = "friend/accept.json";
                    message = Texts.get(Texts.Category.Friend, Texts.Family.Dialog, 3);
                    break;
            }

            // 安全装置
            if (!string.IsNullOrEmpty(api))
            {
                PopupManager.Instance.OpenYesNoDialogBox(
                message,
                () =>
                {
                    Game.Network.Apis.WebRequest<ErrorCode>(api, form,
                    (ErrorCode result) =>
                    {
                        if (result != null && result.status == 0)
                        {
                            // Fetches the profile again so the label follows the server's new
                            // status instead of a status guessed locally.
                            UpdateProfile(false);

                            if (SingletonMonoBehaviour<TutorialNavi6>.isInstance == true)
                            {
                                TutorialNaviManager tutorialNaviManager = TutorialNaviManager.Instance;
                                if ((tutorialNaviManager.QFlag & TutorialQuestFlag.Friend) == 0)
                                {
                                    // Saves the Friend quest bit, which the check above reads to
                                    // choose between the tutorial and normal request endpoints.
                                    tutorialNaviManager.SaveQFlag(TutorialQuestFlag.Friend, () => { });
                                }
                            }
                        }
                    },
                    true, true);
                },
                () => { });
            }
        }

        /// <summary>
        /// フォローのオンオフ
        /// </summary>
        public void OnFollowClicked()
        {
            string api = string.Empty;
            string message = string.Empty;
            // フォローしていない場合は申請
            if (m_Data.data.follow == 0)
            {
                api = "follow/request.json";
                message = Texts.format(Texts.Category.Profile, Texts.Family.Dialog, 20, m_Data.data.userbase.name);
            }
            //フォローしている場合は削除

            else
            {
                api = "follow/delete.json";
                message = Texts.get(Texts.Category.Profile, Texts.Family.Dialog, 21);
            }

            //共通のフォーム

            WWWForm form = new WWWForm();
            form.AddField("to_user_id", m_UserId);

            PopupManager.Instance.OpenYesNoDialogBox(
                 message,
            () =>
            {

                Game.Network.Apis.WebRequest<ErrorCode>(api, form,
                (ErrorCode result) =>
                {
                    if (result != null && result.status == 0)
                    {
                        // XOR with 1 flips the cached value without another fetch; for example, 0
                        // becomes 1 after a successful follow request. Only the follow label is
                        // refreshed.
                        m_Data.data.follow ^= 1;
                        UpdateFollowButton();
                    }
                },
                true, true);
            },

            () => { });
        }

        /// <summary>
        /// ブロックボタンを押したときのイベント
        /// </summary>
        public void OnBlockClicked()
        {
            string api = string.Empty;
            string message = string.Empty;
            // Block state is read from the friend status, so blocking and friendship share
            // m_Data.data.friend.
            if(m_Data.data.friend != FriendStatus.Block)
            {
                api = "blacklist/add.json";
                message = Texts.format(Texts.Category.Profile, Texts.Family.Dialog, 10, m_Data.data.userbase.name);
            }
            else
            {
                api = "blacklist/delete.json";
                message = Texts.get(Texts.Category.Profile, Texts.Family.Dialog, 11);
            }

            PopupManager.Instance.OpenYesNoDialogBox(
                message,
                () =>
                {
                    WWWForm form = new WWWForm();
                    form.AddField("to_user_id", m_UserId);
                    Game.Network.Apis.WebRequest<StatusCode>(api, form,
                    (StatusCode data) =>
                    {
                        // Success is read from data.data.status here rather than a top-level
                        // status. Fetching again then updates the friend, block and follow buttons
                        // together.
                        if (data != null && data.data.status == 0)
                        {
                            UpdateProfile(false);
                        }
                    },
                    true, true);

                }, null);
        }

        /// <summary>
        /// 報告ボタンが押されたときのイベント
        /// </summary>
        public void OnReportClicked()
        {
            PopupManager.Instance.OpenYesNoDialogBox(
                Texts.get(Texts.Category.Common, Texts.Family.Etc, 0),
                () =>
                {

                    WWWForm f = new WWWForm();
                    // report_user_id is the logged-in user and report_id is the shown user.
                    f.AddField("report_user_id", GameManager.Instance.userData.userbase.user_id);
                    f.AddField("kind", 4);
                    f.AddField("report_id", m_UserId);
                    Game.Network.Apis.WebRequest<ReportData>("violationreport/report.json", f,
                    (result) =>
                    {
                        // A null result also takes the failure branch and shows the failure
                        // dialog.
                        if (result != null && result.status == 0)
                        {
                            PopupManager.Instance.OpenOKDialogBox
                                            ( Texts.get(Texts.Category.Common, Texts.Family.Etc, 1), null );
                        }
                        else
                        {
                            PopupManager.Instance.OpenOKDialogBox
                                            ( Texts.get(Texts.Category.Common, Texts.Family.Etc, 2), null );
                        }

                    }, true, true);
                }, () => { });
        }

        /// <summary>
        /// 掲示板ボタンが押されたとき
        /// </summary>
        public void OnBbsClicked()
        {
            // The id is stored under the same USER_ID key this page reads, before moving to the
            // BBS page.
            this.ParamTable(USER_ID, m_UserId);
            this.GotoNext(MenuCategory.BBS.ToString());
        }

        /// <summary>
        /// 訪問
        /// </summary>
        public void Visit()
        {
            if ( SingletonMonoBehaviour<TutorialNavi6>.isInstance == true
                && (TutorialNaviManager.Instance.QFlag & TutorialQuestFlag.VisitStart) == 0)
            {
                // The VisitStart bit is set only during the tutorial and only while it is still
                // clear, before navigating.
                TutorialNaviManager.Instance.QFlag |= TutorialQuestFlag.VisitStart;
            }
            // The whole fetched m_Data is passed on to the visit page, with "other" cleared to
            // null.
            this.ParamTable("other", null);
            this.ParamTable("otherUserData", m_Data);
            this.GotoNext(MenuCategory.RelayVisit.ToString());
        }
        /// <summary>
        /// 何を持っているか確認
        /// </summary>
        public void ItemList()
        {
            this.ParamTable(Game.Page.ItemList.OTHER_USER_ID, (int)m_UserId);
            this.GotoNext(MenuCategory.ItemList.ToString());
        }
        /// <summary>
        /// 好感度を見るページに飛ぶ
        /// </summary>
        public void OnClickFineButton()
        {
            // These keys are literal upper-case strings, not the USER_ID constant's "user_id". The
            // body id and alien name come from the main entry of m_Data.
            this.ParamTable("USER_ID", m_UserId);
            this.ParamTable("BODY_ID", m_Data.data.GetMainIdList().body_id);
            this.ParamTable("ALIEN_NAME", m_Data.data.GetMainIdList().name);
            this.GotoNext(MenuCategory.Favorite.ToString());
        }

        /// <summary>
        /// メールを送る
        /// </summary>
        public void OnClickMailButton()
        {
            // Opens the post page in mail mode, addressed to the shown user.
            this.ParamTable("POST_OPENID", "PostMail");
            this.ParamTable("POST_OPEN_USERID", m_UserId);
            this.GotoNext(MenuCategory.Post.ToString());
        }

        /// <summary>
        /// 閉じるボタン
        /// </summary>
        public void OnCloseClicked()
        {
            Hide();
        }

        /// <summary>
        /// プロフィールの更新
        /// </summary>
        private void UpdateProfile (bool isCoorde)
        {
            WWWForm form = new WWWForm();
            form.AddField(USER_ID, m_UserId);

            // A null result leaves m_Data and every text unchanged.
            Game.Network.Apis.WebRequest<OtherUserData>("user/getotherdata.json", form,
            (OtherUserData result) =>
            {
                if (result != null)
                {
                    m_Data = result;
                    // 取ってきたアバターデータからコーデを復元
                    if (isCoorde)
                    {
                        // Only the avatar code in slot 0 of the main entry is restored. The image
                        // is shown in the attach callback, so it stays hidden until the avatar is
                        // built.
                        m_Coordinator.AttachCoorde(CoordeData.Create(m_Data.data.GetMainIdList().slot[0].avatar_code_data), 
                        () =>{
                            // 画像表示
                            m_AvatarImage.gameObject.SetActive(true);
                        });
                    }

                    m_NameText.text = m_Data.data.userbase.name;
                    m_AlienNameText.text = m_Data.data.GetMainIdList().name;
                    m_IDText.text = "ID:" + m_Data.data.GetMainIdList().user_id.ToString();
                    m_LvText.text = "Lv." + m_Data.data.userbase.lv.ToString();
                    // Reads the flag fetched in Start, which is why Start waits for that request
                    // before calling this method.
                    if (m_ProfileOnOffFlag)
                    {
                        m_CommentText.text = m_Data.data.userbase.profile;
                    }
                    else
                    {
                        m_CommentText.text = Texts.get(Texts.Category.Profile, Texts.Family.Etc, 0);
                    }
                    // The buttons are refreshed only after m_Data is replaced, because they read
                    // its friend and follow values.
                    UpdateFriendButton();
                    UpdateBlockButton();
                    UpdateFollowButton();
                }
            }, true);
        }

        /// <summary>
        /// フレンドの個別モード変更
        /// </summary>
        private void UpdateFriendButton()
        {
            // Lookup from the friend status's integer value to a UI text index. It assumes that
            // value lies in 0–7; for example, value 6 gives text 4.
            int[] texts = new int[] {0, 1, 2, 0, 0, 1, 4, 5 };
            m_FriendButton.GetComponentInChildren<Text>().text = Texts.get(Texts.Category.Profile, Texts.Family.UI, texts[(int)m_Data.data.friend]);

            if(m_Data.data.friend == FriendStatus.Block)
            {
                // ブロックしてる場合は押せないようにする
                ButtonDisable(m_FriendButton);
            }
            else
            {
                // Restores the button's interactable state and color in case an earlier Block
                // status disabled it.
                m_FriendButton.interactable = true;
                m_FriendButton.GetComponentInChildren<Image>().color = m_FriendButtonColor;
            }
        }

        /// <summary>
        /// ブロックボタンの個別モード変更
        /// </summary>
        private void UpdateBlockButton ()
        {
            m_BlockButton.GetComponentInChildren<Text>().text = Texts.get(Texts.Category.Profile, Texts.Family.UI, m_Data.data.friend == FriendStatus.Block ? 21 : 20);
        }

        /// <summary>
        /// フォローボタンの個別モード変更
        /// </summary>
        private void UpdateFollowButton ()
        {
            m_FollowButton.GetComponentInChildren<Text>().text = Texts.get(Texts.Category.Profile, Texts.Family.UI, m_Data.data.follow == 0 ? 10 : 11);
        }
    }
}
