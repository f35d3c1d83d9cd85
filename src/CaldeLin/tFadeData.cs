/*
 * Holds one sprite's fade: its renderer, sort layer and order, and the colours it starts from, now
 * has and heads to over a set time. It is data only, with no logic.
 */
using UnityEngine;

namespace CaldeLin
{
    /// <summary>
    /// フェード一枚分のデータ：スプライトと、今の色からターゲット色へ時間で変わる状態
    /// </summary>
    public class tFadeData
    {
        public string name;
        public string mSortLayer;
        public int mOrder;

        // フェード中か
        public bool mFadeActive;
        // 経過時間とフェードにかける時間(秒)
        public float mFadeCounter;
        public float mFadeTargetCounter;

        // 今の色、ターゲット色、フェード開始時の色
        public Color mFadeNowColor;
        public Color mFadeTargetColor;
        public Color mFadeStockColor;

        public SpriteRenderer mSprRen;
    }
}
