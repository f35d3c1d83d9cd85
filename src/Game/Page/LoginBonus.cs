/*
 * Shows the login bonus calendar that arrives through DontDestroyClass's parameter table. Awake
 * reads the bonus data and an optional MyPageViewModel caller, then sorts the master and history
 * entries by day. Start creates one LoginBonusItem per master day, pairs it with the history entry
 * for the same day, and starts the stamp animation on today's item while it can still be claimed.
 * When that animation ends, OnStampEnd opens a dialog, and the skip button, which is shown only
 * while a stamp is running, is hidden again once the dialog is dismissed. Closing the page
 * notifies the caller before hiding it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Game.Page
{
    /// <summary>
    /// ログインボーナスページ
    /// </summary>
    public class LoginBonus : PageBehaviour
    {
        /// <summary>
        /// 受け取るログインボーナスデータ
        /// </summary>
        public const string DATA = "LOGIN_BONUS_DATA";

        /// <summary>
        /// 背景絵
        /// </summary>
        [SerializeField] private RawImage m_Background;

        /// <summary>
        /// ログインボーナススクロールプレハブ
        /// </summary>
        [SerializeField] private Transform m_Bonus;

        /// <summary>
        /// 日付アイテムプレハブ
        /// </summary>
        [SerializeField] private LoginBonusItem m_DayItem;

        /// <summary>
        /// スキップボタン
        /// </summary>
        [SerializeField] private GameObject m_Skip;

        /// <summary>
        /// ログインボーナスデータ
        /// </summary>
        private LoginBonusData.Data m_Data;

        /// <summary>
        /// 最後に取得できる日付アイテム
        /// </summary>
        private LoginBonusItem m_LastItem;

        /// <summary>
        /// 呼んだスクリプトを入れる
        /// </summary>
        private MyPageViewModel m_callScr;


        #region UnityCallback

        /// <summary>
        /// 起動時処理
        /// </summary>
        private void Awake()
        {
            base.Awake();
            m_Data = DontDestroyClass.ParamTable<LoginBonusData.Data>(this, DATA);

            m_callScr = null;
            // The caller is optional, so the lookup is guarded by ContainsKey. Without a
            // "MyPageScr" entry, m_callScr stays null and OnCloseClicked skips the callback.
            if (DontDestroyClass.ParamTable(this).ContainsKey("MyPageScr"))
            {
                m_callScr = DontDestroyClass.ParamTable<MyPageViewModel >(this, "MyPageScr");
            }
            // マスター配列とヒストリー配列が日付順に並んでない事があるので、ここで整列させておく
            m_Data.mast = m_Data.mast.OrderBy(m => m.day).ToArray();
            m_Data.dist_hist = m_Data.dist_hist.OrderBy(d => d.day).ToArray();
        }

        /// <summary>
        /// 開始処理
        /// </summary>
        private void Start()
        {
            GameSystem.Pattern.Singleton<Asset.IconLoader>.Instance.LoadLoginBonus(m_Background, m_Data.status.date_id);

            // Skip stays hidden unless an item gets the stamp animation in the loop below.
            m_Skip.SetActive(false);

            foreach (var mast in m_Data.mast)
            {
                // FirstOrDefault yields null when no history entry has this day, and Setup then
                // hides that day's stamp. If several history entries share a day, only the first
                // is used.
                var hist = m_Data.dist_hist.FirstOrDefault(h => h.day == mast.day);

                // アイテム表示処理
                var item = Object.Instantiate(m_DayItem, m_Bonus, false);
                item.gameObject.SetActive(true);
                item.Setup(mast, hist);

                // 日付と今日が同じでstatusが0(受け取り可能)であれば
                if (mast.day == m_Data.status.day && m_Data.dist_status.status == 0)
                {
                    // 最後の取得可能なログインボーナスを格納スキップ用にする
                    m_LastItem = item;

                    // Only the item whose day equals status.day, with dist_status.status at 0, is
                    // animated. If several master entries share that day, each one animates and
                    // m_LastItem ends as the last of them.
                    m_LastItem.StampAnimation(OnStampEnd);

                    m_Skip.SetActive(true);
                }
            }

            //  ログインボーナス取得画面起動時のサウンド
            Audios.PlaySe(Audios.Se.OK);
        }

        /// <summary>
        /// スタンプ演出が終わった際の処理
        /// </summary>
        private void OnStampEnd()
        {
            Audios.PlaySe("se_005");

            // ポップアップマネージャーでログインボーナスダイアログ
            GameSystem.Pattern.SingletonMonoBehaviour<GameSystem.UI.PopupManager>.Instance
                .OpenOKDialogBox(Texts.format(Texts.Category.LoginBounus, Texts.Family.Dialog, 0, m_Data.status.day), () =>
                {
                    // Runs after the dialog is dismissed, so skip cannot be pressed once the stamp
                    // has finished.
                    m_Skip.SetActive(false);
                });
        }

        #endregion

        /// <summary>
        /// 閉じるボタンをクリックした際の処理
        /// </summary>
        public void OnCloseClicked()
        {
            if (m_callScr != null)
            {
                // The calling view model is told the bonus page is done before this page hides.
                m_callScr.LoginBonusEnd();
            }
            this.Hide();
        }


        /// <summary>
        /// スキップボタンをクリックした際の処理
        /// </summary>
        public void OnSkipClicked()
        {
            if (null != m_LastItem)
            {
                // StampSkip completes the tween, which runs OnStampEnd, so the dialog still
                // appears after a skip.
                m_LastItem.StampSkip();
            }
        }
    }
}
