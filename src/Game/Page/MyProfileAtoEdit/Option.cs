/*
 * Drives the option menu: plays the option BGM when the page becomes active, and routes taps on
 * OptionItem entries either to a web view or to another page by name.
 */
using GameSystem;
using UnityEngine;
using UnityEngine.UI;


namespace Game.Page
{
    /// <summary>
    /// オプションの動作
    /// </summary>
    public class Option : PageBehaviour
    {

        private void Awake()
        {
            base.Awake();
        }

        public override void OnStateBegin()
        {
            base.OnStateBegin();

            //  オプション画面起動時にBGMをオプション画面の音楽に変化させる
            Audios.PlayBgm(Audios.Music.オプション_ガチャ景品表示モーダル, true);
        }

        /// <summary>
        /// オプション一覧の見えている部分がタップされたら
        /// </summary>
        /// <param name="item"></param>
        public void OnButtonClicked(OptionItem item)
        {
            // Items without m_TransitionNameOrUrl are ignored, including items set to open a web
            // view.
            if (string.IsNullOrEmpty(item.m_TransitionNameOrUrl))
            {
                return;
            }

            // Web-view items open through WebManager. All other items use m_TransitionNameOrUrl as
            // the page name for GotoNext.
            if (item.m_OpenWebView)
            {
                string url;
                if (item.m_OpenWebViewZend)
                {
                    url = item.m_TransitionNameOrUrlAndroid;
                }
                else
                {
                    url = item.m_TransitionNameOrUrlAndroid;
                }
                GameSystem.Pattern.SingletonMonoBehaviour<GameSystem.Web.WebManager>.Instance.Show(url);
            }
            else
            {
                GotoNext(item.m_TransitionNameOrUrl, false);
            }

        }

    }
}
