/*
 * Quest list response. Each Quest carries its clerk, kind and type, a requirement and current
 * score, start and end date strings, bonuses and a sort order. After deserializing, it parses the
 * dates into DateTime fields and sorts its bonuses by item_type, highest first. QuestListManager
 * holds the list and sorts it by sort_num.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// クエスト一覧情報の定義
/// </summary>
public class QuestListData : ErrorCode
{
    public Data data;

    /// <summary>
    /// 依頼者情報
    /// </summary>
    [Serializable]
    public class Clerk
    {
        public Master.Clerk.ClerkID clerk_id;
        public string name;
    }

    /// <summary>
    /// クエスト情報
    /// </summary>
    [Serializable]
    public class Quest : ISerializationCallbackReceiver
    {
        public int id;
        public string title;
        public string description;
        public QuestKind kind;
        public QuestType type;
        public Clerk clerk;
        public int requirements;
        public string start_date;
        public string end_date;
        public DateTime start_datetime;
        public DateTime end_datetime;
        public int score;
        public int status;
        public CommonData.BonusInfo[] bonus_info;
        public int sort_num;
        public int tutorial_flag;

        /// <summary>
        /// 達成済みかどうか
        /// </summary>
        public bool isClear
        {
            // Cleared once score reaches requirements: with requirements 3, a score of 3 or 4 is
            // clear and 2 is not.
            get { return score >= requirements; }
        }

        /// <summary>
        /// デシリアライズ時に呼び出されます。
        /// </summary>
        public void OnAfterDeserialize()
        {
            // TryParseExact never throws; for null or text in another format, the DateTime field
            // gets DateTime.MinValue.
            DateTime.TryParseExact(start_date, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out start_datetime);
            DateTime.TryParseExact(end_date, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out end_datetime);
            if (bonus_info != null)
            {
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

    [Serializable]
    public class Data
    {
        public List<Quest> list;
    }
}
