/*
 * Shows the player's profile (avatar image, ID, level, name, alien name and comment) and saves
 * edits to the server. UpdateProfile copies current values from GameManager's user data and
 * CoordeModel into the fields and records them as the old baseline. Each change handler cleans the
 * input, compares it with that baseline and posts to its endpoint; on success it updates local
 * data and calls UpdateProfile again, and on failure it reverts the field. The avatar camera is
 * active between OnStateBegin and OnStateEnd, and other buttons move to sibling pages, some after
 * storing parameters in DontDestroyClass.
 */
using Game.Avatar.Coorde;
using GameSystem;
using GameSystem.Pattern;
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Page
{
    /// <summary>
    /// マイプロフィール
    /// </summary>
    public class MyProfile : PageBehaviour
    {
        /// <summary>
        /// アバターコーディネーター
        /// </summary>
        [SerializeField] private Avatar.AvatarCoordinator m_Coordinator;

        /// <summary>
        /// IDのテキスト
        /// </summary>
        [SerializeField] private Text m_IDText;

        /// <summary>
        /// LVのテキスト
        /// </summary>
        [SerializeField] private Text m_LvText;

        /// <summary>
        /// 名前のテキスト
        /// </summary>
        [SerializeField] private InputField m_NameText;

        // 宇宙人ネーム
        [SerializeField] private InputField m_AlienNameText;

        /// <summary>
        /// コメントのテキスト
        /// </summary>
        [SerializeField] private InputField m_Comment;

        /// <summary>
        /// プロフィールアバターの画像
        /// </summary>
        [SerializeField] private RawImage m_AvatarImage;

        /// <summary>
        /// アバター取得用のカメラ
        /// </summary>
        [SerializeField] private Camera m_AvatarCamera;

        /// <summary>
        /// 古い名前を保存しておく変数
        /// </summary>
        private string m_OldName;

        // 変更前の古い名前を保存しておく変数
        private string m_OldAlienName;

        /// <summary>
        /// 古いコメントを保存しておく変数
        /// </summary>
        private string m_OldComment;

        /// <summary>
        /// プロフィールテキストの文字数上限
        /// </summary>
        [SerializeField] private int MaxProfileText = 70;
        
        #region Unity

        /// <summary>
        /// 起動時
        /// </summary>
        void Start()
        {
            // リストティングしたあとにアクティブにする
            m_AvatarImage.gameObject.SetActive(false);
            // UpdateProfile(true) makes the avatar image visible again in AttachCoorde's
            // completion callback.
            UpdateProfile(true);
        }

        /// <summary>
        /// 遷移する前に呼ばれる
        /// </summary>
        public override void OnStateBegin()
        {
            base.OnStateBegin();
            // The avatar camera runs only while this page is active; OnStateEnd switches it off.
            m_AvatarCamera.gameObject.SetActive(true);

        }

        /// <summary>
        /// 消えた直後に呼ばれる
        /// </summary>
        public override void OnStateEnd()
        {
            base.OnStateEnd();
            m_AvatarCamera.gameObject.SetActive(false);
        }

        #endregion

        /// <summary>
        /// 名前が変更された際の処理(onValueChangedから飛んでくる)
        /// </summary>
        public void OnNameChange()
        {
            // 文字列の改行すべて消し去る
            m_NameText.text = Regex.Replace(m_NameText.text, "[\r\n]*", string.Empty);

            // 空白なら元の名前に戻す
            if (string.IsNullOrEmpty(m_NameText.text) || m_NameText.text.IsNullorSpace())
            {
                // A blank or whitespace-only name restores the last saved name and sends nothing.
                m_NameText.text = m_OldName;
                return;
            }

            // 文字数が規定の文字数より大きければ問答無用で文字数を減らす
            if (m_NameText.text.Length > 8)
            {
                // Example: "abcdefghij" (10 characters) becomes "abcdefgh".
                m_NameText.text = m_NameText.text.Substring(0, 8);
            }

            // 古い名前と違うなら
            if (!m_OldName.Equals(m_NameText.text))
            {
                WWWForm form = new WWWForm();
                form.AddField("name", m_NameText.text);

                // On success, SetName stores the name and UpdateProfile(false) refreshes m_OldName
                // without reattaching the avatar. On failure or a null result, the field goes back
                // to the old name.
                Network.Apis.WebRequest<ErrorCode>("user/setname.json", form, (ErrorCode result) =>
                {
                    if (result != null && result.status == 0)
                    {
                        GameManager.Instance.SetName(m_NameText.text);
                        UpdateProfile(false);
                    }
                    else
                    {
                        m_NameText.text = m_OldName;
                    }
                }, true);

                // The sound plays when the request is sent, before any reply arrives.
                Audios.PlaySe(Audios.Se.OK);
            }
        }

        /// <summary>
        /// 宇宙人構築側から飛ばしてくる
        /// </summary>
        public void OnAlienNameChange()
        {
            // 文字列の改行すべて消し去る
            m_AlienNameText.text = Regex.Replace(m_AlienNameText.text, "[\r\n]*", string.Empty);

            // 空白なら元の名前に戻す
            if (string.IsNullOrEmpty(m_AlienNameText.text) || m_AlienNameText.text.IsNullorSpace())
            {
                m_AlienNameText.text = m_OldAlienName;
                return;
            }

            // 文字数が規定の文字数より大きければ問答無用で文字数を減らす
            if (m_AlienNameText.text.Length > 8)
            {
                m_AlienNameText.text = m_AlienNameText.text.Substring(0, 8);
            }

            // 古い名前と違うなら
            if (!m_OldAlienName.Equals(m_AlienNameText.text))
            {
                // The alien name is saved per body, so the request carries the id of the body
                // currently selected in CoordeModel.
                int body_id = Singleton<CoordeModel>.Instance.GetNowBodyList.body_id;
                WWWForm form = new WWWForm();
                form.AddField("name", m_AlienNameText.text);
                form.AddField("body_id", body_id);

                Network.Apis.WebRequest<ErrorCode>("body/setname.json", form, (ErrorCode result) =>
                {
                    if (result != null && result.status == 0)
                    {
                        GameManager.Instance.SetAlienName(m_AlienNameText.text);
                        UpdateProfile(false);
                    }
                    else
                    {
                        // On failure or a null result, the field returns to the name held before
                        // this edit.
                        m_AlienNameText.text = m_OldAlienName;
                    }
                }, true);

                Audios.PlaySe(Audios.Se.OK);
            }
        }

        /// <summary>
        /// コメント部分が変更された際の処理(onValueChangedから飛んでくる)
        /// </summary>
        public void OnCommentChange()
        {
            // 古いコメントと違うかつ新しいコメントがnullじゃないなら
            if (!m_OldComment.Equals(m_Comment.text) && !string.IsNullOrEmpty(m_Comment.text))
            {
                // The comment is not stripped of line breaks or shortened here; it is sent as
                // entered whenever it is non-empty and changed.
                WWWForm form = new WWWForm();
                form.AddField("profile", m_Comment.text);

                Network.Apis.WebRequest<ErrorCode>("user/setprofile.json", form, (ErrorCode result) =>
                {
                    if (result != null && result.status == 0)
                    {
                        GameManager.Instance.userData.userbase.profile = m_Comment.text;
                        UpdateProfile(false);
                    }
                    else
                    {
                        // On failure or a null result, the previous comment is put back.
                        m_Comment.text = m_OldComment;
                    }
                }, true);

                Audios.PlaySe(Audios.Se.OK);
            }
            else if (string.IsNullOrEmpty(m_Comment.text))
            {
                // An emptied comment restores the old comment without contacting the server.
                m_Comment.text = m_OldComment;
            }
        }

        /// <summary>
        /// フレンド画面へ遷移
        /// </summary>
        public void OnFriendClicked()
        {
            GotoNext("Friend", false);
        }

        /// <summary>
        /// 日記の画面へ遷移
        /// </summary>
        public void OnBbsClicked()
        {
            // The player's own user_id is stored under "user_id" before moving on, so the BBS page
            // receives it.
            DontDestroyClass.ParamTable(this, "user_id",
            GameSystem.GameManager.Instance.userData.userbase.user_id);

            GotoNext("BBS", false);
        }

        /// <summary>
        ///  ブロック一覧の画面へ遷移
        /// </summary>
        public void OnBlockListClicked()
        {
            GotoNext("BlockList", false);
        }

        /// <summary>
        ///  アイテム一覧の画面へ遷移
        /// </summary>
        public void OnItemListClicked()
        {
            GotoNext("ItemList", false);
        }

        /// <summary>
        ///  プロフィール閉じるボタンの処理
        /// </summary>
        public void OnCloseClicked()
        {
            Hide();
        }

        /// <summary>
        ///  訪問者画面へ遷移
        /// </summary>
        public void OnClickVisiters()
        {
            GotoNext("VisitersList", false);
        }

        public void OnClickMail()
        {
            // "PostMail" is stored under "POST_OPENID" before moving to the Post page.
            DontDestroyClass.ParamTable(this, "POST_OPENID", "PostMail");
            GotoNext("Post", false);
        }

        public void OnClickSetup()
        {
            GotoNext("Settings", false);
        }



        /// <summary>
        /// 外見等の内容を更新
        /// </summary>
        /// <param name="isCoorde">コーディネートを更新するか</param>
        void UpdateProfile(bool isCoorde)
        {
            var gameMgr = GameSystem.GameManager.Instance;
            UserData.UserBase userBase = gameMgr.userData.userbase;

            // コーディネート情報を取得する
            if (isCoorde)
            {
                // Avatar codes come from the current slot. The avatar image becomes visible only
                // once the attachment reports completion.
                Proto.User.AvatarCode[] avatarCodes = Singleton<CoordeModel>.Instance.GetNowSlot.avatar_code_data;
                m_Coordinator.AttachCoorde(Avatar.CoordeData.Create(avatarCodes), () => { m_AvatarImage.gameObject.SetActive(true); });
            }

            m_NameText.text = userBase.name;
            m_AlienNameText.text = Singleton<CoordeModel>.Instance.GetNowBodyList.name;
            // Example: user_id 1234 shows "ID:1234", and lv 5 shows "Lv.5".
            m_IDText.text = "ID:" + userBase.user_id;
            m_LvText.text = "Lv." + userBase.lv;
            m_Comment.text = userBase.profile;
            // The old values are recorded after the fields are written, so they match what is
            // displayed. The change handlers compare against these values and revert to them.
            m_OldName = m_NameText.text;
            m_OldAlienName = m_AlienNameText.text;
            m_OldComment = m_Comment.text;
        }




        public void OnValueChange()
        {
        }
    }
}
