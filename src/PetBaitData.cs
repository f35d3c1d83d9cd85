/*
 * Response for giving bait to a pet, as the field comments describe. Data reports level changes,
 * stamina and its max date, coins gained, pet bonus counters and flags, and the bonus item won. On
 * quest clear it also returns the cleared quest. Quest wraps QuestListData.Quest, so that class's
 * deserialize hook sets the quest's dates and bonus order.
 */
using System;

[System.Serializable]
public class PetBaitData : ErrorCode
{
    public Data data;
    /// <summary>
    /// ペット報酬
    /// </summary>
    [System.Serializable]
    public class Pet_bonus_item_info
    {
        public int                      item_id;
        public int                      category;
        public string                   name;
        public int                      status;
        public string                   prefab_name;
        public int                      point;
        public int                      count;      //!<  報酬の数
        /// <summary>
        /// Nested inventory row of the bonus item; same shape as CommonData.InventoryInfo but a
        /// separate type.
        /// </summary>
        public Inventory_info			inventory_info;
        /// <summary>
        /// Level info can arrive both here and on data.level_info.
        /// </summary>
        public LevelInfo                level_info;

        [System.Serializable]
        public class Inventory_info
        {
            public int id;
            public int count;
        }
    }

    /// <summary>
    /// クエスト情報の定義
    /// </summary>
    [Serializable]
    public class Quest
    {
        public QuestListData.Quest quest_info;
    }

    [Serializable]
    public class Data
    {
        public int                      status;                 // ボーナスリセットフラグ
        public LevelInfo                level_info;             // レベル情報
        public int                      stamina;                // スタミナ
        public string					max_stamina_date;       //!< 最大スタミナ値になる予定日時
        public int                      add_coin;               // エサをげっとしてコインが入ったとき。
        public int                      pet_bonus_count;        // get時に変化なし
        public bool                     pet_bonus_receive_flag; // 報酬獲得フラグ(本日初のペットボーナスの獲得の場合true)←Lv情報
        public bool                     pet_bonus_active_flag;  // 報酬取得中に他のペットが撫でてくれたときのみ使用
        public Pet_bonus_item_info      pet_bonus_item_info;    // アイテム情報
        public Quest                    quest;                  // クエストクリア時にクエスト情報が返ってくる
    }
}
