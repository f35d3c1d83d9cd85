using UnityEngine;

namespace Game.Page
{
    /// <summary>
    /// オプション設定項目の見えている部分のデータ
    /// </summary>
    public class OptionItem : MonoBehaviour
    {
        /// <summary>
        /// WebViewModal表示に変更
        /// </summary>
        public bool m_OpenWebView;

        /// <summary>
        /// This is read by Option.OnButtonClicked for web view items.
        /// </summary>
        public bool m_OpenWebViewZend;

        /// <summary>
        /// シーンへ遷移していた際の名称またはURL
        /// </summary>
        public string m_TransitionNameOrUrl;

        /// <summary>
        /// This holds the URL that Option opens for web view items.
        /// </summary>
        public string m_TransitionNameOrUrlAndroid;
    }
}
