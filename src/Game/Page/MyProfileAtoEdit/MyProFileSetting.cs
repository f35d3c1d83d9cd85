/*
 * Shows and edits two server-side user flags, profile visibility with key 5 and chat visibility
 * with key 6. Start runs as a coroutine that requests each flag from userflag/get.json for the
 * player's own user ID, and copies the value into a cached bool and its Toggle. The toggle
 * handlers compare the new state with that cache and post to userflag/set.json only when the two
 * differ.
 */
using UnityEngine;
using UnityEngine.UI;
using GameSystem;
using Game;

namespace Game.Page
{
    public class MyProFileSetting : PageBehaviour
    {
        /// <summary>
        /// マイプロフィールの公開非公開コンポーネント
        /// </summary>
        [SerializeField]
        private Toggle m_ProfileOnOff;

        /// <summary>
        /// チャットの公開非公開コンポーネント
        /// </summary>
        [SerializeField]
        private Toggle m_TalkOnOff;

        /// <summary>
        /// マイプロフィールの公開非公開
        /// </summary>
        private bool m_ProfileOnOffFlag;

        /// <summary>
        /// チャットの公開非公開
        /// </summary>
        private bool m_TalkOnOffFlag;

        public void Awake()
        {
            // Main's top and bottom menu states are copied before base.Awake, so they are already
            // set when base.Awake runs.
            m_ScreenOutTopStatus = Main.Instance.topMenuEnable;
            m_ScreenOutBottomButtons = Main.Instance.bottomMenuEnable;
            base.Awake();
        }

        System.Collections.IEnumerator Start()
        {
            // ゲームマネージャ取得
            GameManager gamemgr = GameManager.Instance;
            UserData user = gamemgr.userData;

            // 自分のユーザーID取得
            int m_UserID = user.userbase.user_id;

            bool NextStepFlag = true;

            // プロフィールオンオフ(key:5)
            WWWForm form = new WWWForm();
            form.AddField("key", 5);
            form.AddField("user_id", m_UserID);
            Network.Apis.WebRequest<FlagCode>("userflag/get.json", form,
                (result) =>
                {
                    // Any nonzero flag counts as on. The cache is set before isOn, so if the
                    // toggle's change handler fires, it finds no difference and sends nothing
                    // back.
                    m_ProfileOnOffFlag = result.data.flag != 0;
                    m_ProfileOnOff.isOn = m_ProfileOnOffFlag;
                    NextStepFlag = false;
                }, true, false);

            yield return new WaitUntil(() => NextStepFlag);

            NextStepFlag = true;

            // トークオンオフ(key:6)
            form = new WWWForm();
            form.AddField("key", 6);
            form.AddField("user_id", m_UserID);
            Network.Apis.WebRequest<FlagCode>("userflag/get.json", form,
                (result) =>
                {
                    m_TalkOnOffFlag = result.data.flag != 0;
                    m_TalkOnOff.isOn = m_TalkOnOffFlag;
                    NextStepFlag = false;
                }, true, false);

            yield return new WaitUntil(() => NextStepFlag);

            NextStepFlag = true;
        }

        /// <summary>
        /// 閉じるボタンを押して過去ページに戻って行く
        /// </summary>
        public void OnCloseClicked()
        {
            Hide();
        }

        public void OnProfileToggleValueChanged(bool isOn)
        {
            // Returns early when the state matches the cache, which covers states loaded from the
            // server and repeated values.
            if (m_ProfileOnOffFlag != isOn)
            {
                // true is sent as 1 and false as 0.
                int val = (isOn ? 1 : 0);

                // プロフィールオンオフサーバに送る
                WWWForm form = new WWWForm();
                form.AddField("key", 5);
                form.AddField("value", val);

                Network.Apis.WebRequest<StatusCode>("userflag/set.json", form, (result) => { });
                // The cache is updated at once, without waiting for the reply, which the empty
                // callback ignores.
                m_ProfileOnOffFlag = isOn;
            }
        }

        public void OnTalkToggleValueChanged(bool isOn)
        {
            if (m_TalkOnOffFlag != isOn)
            {
                int val = (isOn ? 1 : 0);

                // トークオンオフサーバに送る
                WWWForm form = new WWWForm();
                form.AddField("key", 6);
                form.AddField("value", val);
                Network.Apis.WebRequest<StatusCode>("userflag/set.json", form,
                    (result) =>
                    {
                    });

                // Same as the profile flag: the cache follows the toggle right after the request
                // is sent.
                m_TalkOnOffFlag = isOn;
            }
        }
    }
}
