/*
 * Settings page that binds the BGM and SE sliders to the AudioManager and the profile and talk
 * toggles to server-side user flags. Start sets the title and slider values, then fetches flag
 * keys 5 and 6 and writes them into the two toggles. The toggle handlers post a change only when
 * it differs from the cached flag, while the mail and BBS handlers post keys 1 and 2 on every
 * call. Volumes reach the audio manager at once and are written to save data as whole percentages
 * when the page finishes hiding.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using GameSystem;
using GameSystem.Pattern;
using GameSystem.Audio;

namespace Game.Page
{
    /// <summary>
    /// 設定ページです。
    /// </summary>
    public class Settings : PageBehaviour
    {
        [SerializeField]
        Slider bgmVelueSlider;
        [SerializeField]
        Slider seVelueSlider;
        [SerializeField]
        Toggle m_ProfileOnOff;
        [SerializeField]
        Toggle m_TalkOnOff;
        [SerializeField]
        Game.UI.NavigationBar m_SubNavi;

        bool m_ProfileOnOffFlag;

        bool m_TalkOnOffFlag;

        /// <summary>
        /// Gate that keeps more than one PlaySe coroutine from running at a time.
        /// </summary>
        bool playingSe;

        readonly string userFlagSetUrl = "userflag/set.json";

        IEnumerator Start()
        {
            m_SubNavi.NewSetTitle(Texts.get(Texts.Category.SceneTitle, Texts.Family.Scene, GetTitleNumber), -1);
            bgmVelueSlider.value = SingletonMonoBehaviour<AudioManager>.Instance.bgmVolume;
            seVelueSlider.value = SingletonMonoBehaviour<AudioManager>.Instance.seVolume;

            GameManager gameManager = GameManager.Instance;
            UserData user = gameManager.userData;
            int userId = user.userbase.user_id;
            bool nextStepFlag = true;

            // 5は公開設定
            WWWForm form = new WWWForm();
            form.AddField("key", 5);
            form.AddField("user_id", userId);
            Game.Network.Apis.WebRequest<FlagCode>("userflag/get.json", form,
            (FlagCode result) =>
            {
                // The cache is set before isOn. If the toggle's change event is routed to
                // OnProfileToggleValueChanged, that handler then sees no difference and posts
                // nothing.
                m_ProfileOnOffFlag = result.data.flag == 0 ? false : true;
                m_ProfileOnOff.isOn = m_ProfileOnOffFlag;
                nextStepFlag = false;
            },
            true);
            yield return new WaitUntil(() => {
                return nextStepFlag;
            });
            nextStepFlag = true;

            form = new WWWForm();
            form.AddField("key", 6);
            form.AddField("user_id", userId);
            Game.Network.Apis.WebRequest<FlagCode>("userflag/get.json", form,
            (FlagCode result) =>
            {
                m_TalkOnOffFlag = result.data.flag == 0 ? false : true;
                m_TalkOnOff.isOn = m_TalkOnOffFlag;
                nextStepFlag = false;
            },
            true);
            yield return new WaitUntil(() => {
                return nextStepFlag;
            });
            nextStepFlag = true;
        }

        /// <summary>
        /// BGM音量の変更
        /// </summary>
        public void OnBgmSliderValueChanged()
        {
            SingletonMonoBehaviour<AudioManager>.Instance.bgmVolume = bgmVelueSlider.value;
        }

        /// <summary>
        /// SE音量の変更
        /// </summary>
        public void OnSeSliderValueChanged()
        {
            SingletonMonoBehaviour<AudioManager>.Instance.seVolume = seVelueSlider.value;
            // Volume changes apply on every call, but the preview sound only starts when no PlaySe
            // coroutine is running.
            if (!playingSe)
            {
                playingSe = true;
                StartCoroutine(PlaySe());
            }
        }

        /// <summary>
        /// Plays the coin SE and holds the gate for 0.5 s, so dragging the slider plays at most
        /// about one sound per half second.
        /// </summary>
        IEnumerator PlaySe()
        {
            Audios.PlaySe(Audios.Se.Coin_Small);
            yield return new WaitForSeconds(0.5f);
            playingSe = false;
        }

        public void OnMailToggleVelurChanged(bool isOn)
        {
            // Key 1 is sent for the mail toggle. No cached value is kept, so every change posts a
            // request.
            SendUserFlag(1, isOn);
        }

        public void OnBBSToggleVelurChanged(bool isOn)
        {
            SendUserFlag(2, isOn);
        }

        protected override void HideComplete()
        {
            base.HideComplete();
            // Stored as a truncated whole percentage; for example, a slider value of 0.756 is
            // saved as 75.
            GameManager.Instance.saveData.bgm_volume = (int)(bgmVelueSlider.value * 100f);
            GameManager.Instance.saveData.se_volume = (int)(seVelueSlider.value * 100f);
            GameManager.Instance.WriteSaveData(false);
        }

        /// <summary>
        /// ユーザフラグの送信
        /// </summary>
        public void SendUserFlag(int key, bool isOn)
        {
            // Unlike the get requests in Start, no user_id field is added, and the response is
            // ignored.
            WWWForm form = new WWWForm();
            form.AddField("key", key);
            form.AddField("value", isOn ? 1 : 0);
            Game.Network.Apis.WebRequest<ErrorCode>(userFlagSetUrl, form, (ErrorCode error) => { }, true);
        }

        /// <summary>
        /// プロフィール公開設定の変更
        /// </summary>
        public void OnProfileToggleValueChanged(bool isOn)
        {
            // Skips unchanged values, so setting isOn from the fetched flag in Start does not post
            // the same value back.
            if (m_ProfileOnOffFlag != isOn)
            {
                int value = isOn ? 1 : 0;
                WWWForm form = new WWWForm();
                form.AddField("key", 5);
                form.AddField("value", value);
                Game.Network.Apis.WebRequest<StatusCode>("userflag/set.json", form, (StatusCode result) => { }, true, true);
                // The cache is updated right after the request is sent, without waiting for its
                // result.
                m_ProfileOnOffFlag = isOn;
            }
        }

        /// <summary>
        /// トーク設定の変更
        /// </summary>
        public void OnTalkToggleValueChanged(bool isOn)
        {
            // Same pattern as the profile toggle, using key 6 and m_TalkOnOffFlag.
            if (m_TalkOnOffFlag != isOn)
            {
                int value = isOn ? 1 : 0;
                WWWForm form = new WWWForm();
                form.AddField("key", 6);
                form.AddField("value", value);
                Game.Network.Apis.WebRequest<StatusCode>("userflag/set.json", form, (StatusCode result) => { }, true, true);
                m_TalkOnOffFlag = isOn;
            }
        }

        public void GotoPrevPage()
        {
            Hide();
        }
    }
}
