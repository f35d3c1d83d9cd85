/*
 * Login-bonus response bundling four views: the user's current status row, the per-day master
 * rewards, the distribution history and a distribution check. Rows are keyed by date_id and a byte
 * day. Distribute.status tells which day's reward is still pending, with 0 meaning none.
 */
using System;

[Serializable]
public class LoginBonusData:ErrorCode
{
    public Data data;

    [Serializable]
    public class Data
    {
        /// <summary>
        /// レスポンス：配布ステータス
        /// </summary>
        [Serializable]
        public class Status
        {
            public int      user_id;
            public int		date_id;
            public byte		day;
        }

        /// <summary>
        /// レスポンス・配布履歴取得
        /// </summary>
        [Serializable]
        public class History
        {
            public int      id;
            public int      user_id;
            public int		date_id;
            public byte     day;
            /// <summary>
            /// Distribution time kept as a string, not parsed.
            /// </summary>
            public string   dist_date;
        }

        /// <summary>
        /// レスポンス：マスタ情報
        /// </summary>
        [Serializable]
        public class Master
        {
            /// <summary>
            /// One master row per day of a date_id period, giving the item type, item id and count
            /// handed out that day.
            /// </summary>
            public int      date_id;
            public byte  	day;
            public ItemType item_type;
            public int		item_id;
            public int		count;
            public byte		status;
        }

        /// <summary>
        /// レスポンス・配布状況確認
        /// </summary>
        [Serializable]
        public class Distribute
        {
            /// <summary>
            /// 0:配布の必要はない
            /// 1:初回配布がまだの状態
            /// 2:2日目配布がまだの状態
            /// 3:3日目配布がまだの状態
            /// 4:4日目配布がまだの状態
            /// 5:5日目配布がまだの状態
            /// 6:最終日配布がまだの状態
            /// </summary>
            public int      status;
        }

        public Status status;
        public Master[] mast;
        public History[] dist_hist;
        public Distribute dist_status;
    }
}
