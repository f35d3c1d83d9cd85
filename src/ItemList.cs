/*
 * Response listing a user's item inventory rows under data.item_inventory. Each row carries
 * item_id and category enums, name, status, price, count and an image path. Its use-limit date and
 * latest_time are kept as plain strings from the JSON.
 */
using System;

namespace Proto
{
    public class ItemList : ErrorCode
    {
        public Data data;
        /// <summary>
        /// メール/在庫情報
        /// </summary>
        [System.Serializable]
        public class Inventory
        {
            public ItemId       item_id;    // アイテムタイプ
            public ItemCategory category;   // カテゴリ
            public string       name;       // アイテム名
            public int          status;     //<ステータス ( 1:有効 2:無効 )	
            public int          price;      // 価格
            public int          id;         // 在庫番号/添付の場合差出人ユーザーＩＤ
            public int          user_id;    // 在庫保持のユーザーＩＤ
            public byte         dist_flag;  // アイテムが配布されたかどうかのフラグ
            public int          count;      // 所持数
            public string       shopimage;  // 画像パス
            public string       use_limit_datetime;  // アイテムの使用期限
            public string       latest_time;//新着ボーナスの場合、その更新時間（取得可能かどうかを判定するため）
            private DateTime    m_LatestTime;
        }

        [System.Serializable]
        public class Data
        {
            public Inventory[]  item_inventory; //アイテム情報
        }
    }
}
