/*
 * Renders one day of the login bonus calendar and runs its stamp effect. Setup fills in the day
 * number, item count and icon from the master entry, and shows the stamp only when a history entry
 * exists. StampAnimation shrinks the stamp from five times its size to normal size over three
 * seconds with a bouncing ease, then calls the given callback. StampSkip jumps that tween to its
 * end.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace Game.Page
{
    /// <summary>
    /// 日付データ表示クラス
    /// </summary>
    public class LoginBonusItem : MonoBehaviour
    {
        /// <summary>
        /// 日付
        /// </summary>
        [SerializeField] private Text m_Day;

        /// <summary>
        /// アイコン
        /// </summary>
        [SerializeField] private RawImage m_Icon;

        /// <summary>
        /// はんこ
        /// </summary>
        [SerializeField] private Image m_Stamp;

        /// <summary>
        /// アイテム数
        /// </summary>
        [SerializeField] private Text m_Count;

        /// <summary>
        /// 背景パネル
        /// </summary>
        [SerializeField] private RectTransform m_Panel;

        /// <summary>
        /// ログボーマスターデータ
        /// </summary>
        private LoginBonusData.Data.Master m_Master;

        /// <summary>
        /// ログボー履歴データ
        /// </summary>
        private LoginBonusData.Data.History m_History;

        /// <summary>
        /// トゥイーン
        /// </summary>
        private TweenerCore<Vector3, Vector3, VectorOptions> m_Tween;

        #region Method

        /// <summary>
        /// 表示処理
        /// </summary>
        public void Setup(LoginBonusData.Data.Master mast, LoginBonusData.Data.History hist)
        {
            m_Master = mast;
            m_History = hist;

            m_Day.text = m_Master.day.ToString();
            // Example: a count of 3 displays as "x 3".
            m_Count.text = "x " + m_Master.count.ToString();

            // ヒストリーが入っていなかったら、はんこを非表示
            m_Stamp.gameObject.SetActive(null != m_History);

            try
            {
                // If icon loading throws, only the icon is hidden and the rest of the item still
                // displays.
                GameSystem.Pattern.Singleton<Asset.IconLoader>.Instance.LoadIcon(m_Icon, m_Master.item_type, m_Master.item_id);
            }
            catch (Exception)
            {
                m_Icon.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// はんこアニメーション
        /// </summary>
        public void StampAnimation(TweenCallback end)
        {
            // worldPositionStays true keeps the stamp where it is on screen while moving it under
            // the panel.
            m_Stamp.rectTransform.SetParent(m_Panel, true);
            // The stamp is shown here regardless of whether Setup hid it.
            m_Stamp.gameObject.SetActive(true);

            //  スタンプがめり込むくらいの大きさからめり込まないサイズにイージングをかけつつ縮小する
            m_Stamp.rectTransform.localScale = new Vector3(5, 5, 1);

            // Scale runs from (5,5,1) to Vector3.one. Each update also pins the stamp's position
            // to this item's position, so the stamp stays on this day cell while it shrinks.
            m_Tween = DOTween.To(
                () => m_Stamp.rectTransform.localScale,
                (scale) =>
                {
                    m_Stamp.rectTransform.localScale = scale;
                    m_Stamp.rectTransform.position = transform.position;
                },
                Vector3.one, 3.0f)
                .SetEase(Ease.OutBounce)
                .OnComplete(end);
        }

        /// <summary>
        /// アニメーションをスキップする
        /// </summary>
        public void StampSkip()
        {
            // Nothing to skip until StampAnimation has run.
            if (null == m_Tween)
            {
                return;
            }
            if (m_Tween.IsPlaying())
            {
                // スキップで演出終了を一気に行く
                m_Stamp.rectTransform.localScale = Vector3.one;
                // Kill(true) completes the tween before killing it, so the OnComplete callback
                // still fires. If the tween has already finished, IsPlaying is false and nothing
                // happens.
                m_Tween.Kill(true);
            }
        }

        #endregion
    }
}
