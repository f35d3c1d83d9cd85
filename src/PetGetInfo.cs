using System;

/// <summary>
/// ペットステータス格納庫
/// </summary>
[System.Serializable]
public class PetGetInfo : ErrorCode
{
    public Data data;

    /// <summary>
    /// ペットステータス
    /// </summary>
    [System.Serializable]
    public class PetInfo
    {
        /// <summary>
        /// Three separate ids live here: inventory_id, pet_id and id. Keep them apart when matching
        /// entries.
        /// </summary>
        public int              inventory_id;   //!< id
        public int              user_id;        //!< ユーザ
        public int              pet_id;         //!< ペットID
        public int              bonus_count;      //!< 湧き出す回数
        public int              status;         //!< ステータス
        public int              use_flag;         //!< ステータス
        public int              id;             //!< ステータス
        public int              furniture_id;   //!< 家具ID
        public string           name;           //!< 家具名
        public int              bonus_id;       //!< ボーナスID
    }

    /// <summary>
    /// ペットステータス
    /// </summary>
    [System.Serializable]
    public class Data
    {
        /// <summary>
        /// Entries keep the order the server sent.
        /// </summary>
        public PetInfo[] pet_info;   //!< ペットステータスList
    }
}
