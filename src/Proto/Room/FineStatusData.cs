/*
 * Fine status response gathering several things in one payload: the bonus reset flag, a byte flag
 * for the footstamp icon, today's pet bonus count, the pet boards chosen on the profile board, and
 * footstamp entries. Footstamps reuse FootstampData.Footstamp. Each pet_list row combines pet,
 * furniture, inventory and bonus ids.
 */
using System;

/// <summary>
/// ファインステータス格納庫
/// </summary>
[System.Serializable]
public class FineStatusData : ErrorCode
{
    public Data data;

    /// <summary>
    /// プロフィールボードから選択されているファインボード情報
    /// </summary>
    [System.Serializable]
    public class pet_list
    {
        public int      id;
        public int      furniture_id;
        public int      status;
        public int      bonus_id;
        public int      bonus_count;
        public int      inventory_id;
        public int      user_id;
        public int      pet_id;
        public int      use_flag;
        /// <summary>
        /// pet_bonus_count appears both on each pet row and on data.
        /// </summary>
        public int      pet_bonus_count;
        public int      pet_bonus_dataid;
    }

    /// <summary>
    /// ファインステータス情報
    /// </summary>
    [System.Serializable]
    public class Data
    {
        public int                                  status;                 // ボーナスリセットフラグ
        public byte                                 fine;                   //< 足跡アイコン表示フラグ 表示: 1/ 非表示: ０
        public int                                  pet_bonus_count;        //!  今日のペット報酬取得回数
        public pet_list[]                           pet_list;               // プロフィールボードから選択されているファインボード情報
        public FootstampData.Footstamp[]            footstamp;              // 足跡情報
    }
}
