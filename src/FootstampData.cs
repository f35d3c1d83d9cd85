/*
 * Response listing footstamps, or visit records. Each entry pairs a user with a visitor and has
 * byte stamp flags for both sides, a registration date string and display fields. FineStatusData
 * reuses the Footstamp class.
 */
using UnityEngine;

/// <summary>
/// 足跡のデータ
/// </summary>
[System.Serializable]
public class FootstampData : ErrorCode
{
    public Data data;

    /// <summary>
    /// 足跡情報
    /// </summary>
    [System.Serializable]
    public class Footstamp
    {
        public int      id;
        public int      user_id;                // ＩＤ
        public int      visit_user_id;          // 訪問者ユーザーＩＤ
        public byte     fine_stamp;
        public byte     pet_stamp;
        public byte     visit_fine_stamp;
        public byte     visit_pet_stamp;
        public string   regist_date;            // 登録日
        public int      date_id;                // 判定に使用するid

        // 表示用
        public string   name;
        public string   iconimage;              // アイコンのpath
        public bool     friend_flag;            // フレンド関係
    }

    [System.Serializable]
    public class Data
    {
        public Footstamp[] footstamp;      // 足跡リスト
    }
}
