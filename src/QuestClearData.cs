/*
 * Quest report response carrying level info and reward bonuses. After deserializing, the bonuses
 * are reordered by item_type, highest value first.
 */
using System;
using Game.Common;
using System.Linq;
using UnityEngine;

/// <summary>
/// クエストを報告し、報酬を受け取る情報の定義
/// </summary>
public class QuestClearData : ErrorCode
{
    public Data data;

    /// <summary>
    /// クエスト報酬情報の定義
    /// </summary>
    [Serializable]
    public class Data : ISerializationCallbackReceiver
    {
        public LevelInfo level_info; // Lv情報
        public CommonData.BonusInfo[] bonus_info;

        /// <summary>
        /// デシリアライズ時に呼び出されます。
        /// </summary>
        public void OnAfterDeserialize()
        {
            if (bonus_info != null)
            {
                // OrderByDescending is stable, so bonuses with the same item_type keep the
                // server's order; a null array is left as is.
                bonus_info = bonus_info.OrderByDescending(b => b.item_type).ToArray();
            }        
        }

        /// <summary>
        /// シリアライズ時に呼び出されます。
        /// </summary>
        public void OnBeforeSerialize()
        {
        }
    }
}
