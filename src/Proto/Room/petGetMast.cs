using System;

/// <summary>
/// ペットステータス格納庫
/// </summary>
[System.Serializable]
public class petGetMast : ErrorCode
{
    public Data data;

    [Serializable]
    public class Data
    {
        /// <summary>
        /// ペット
        /// </summary>
        [Serializable]
        public class Pet_mast
        {
            public int							id;             //!<  ID
            public int							furniture_id;   //!< 家具ID
            public string						kind_name;      //!< kind name
            public int							status;         //!< ステータス
            /// <summary>
            /// The same field names furniture_id, status and bonus_id appear in PetGetInfo.PetInfo
            /// and FineStatusData.pet_list.
            /// </summary>
            public int							bonus_id;       //!< ボーナスID
        }

        //プロパティ
        public Pet_mast[] pet_mast; //!< ペット一覧
    }
}
