/*
 * Response whose bonus entries sit at the top level rather than under data.
 */
using System;

[Serializable]
public class GetBonusData:ErrorCode
{
    public Bonus_info [] bonus_info;

    [System.Serializable]
    public class Bonus_info
    {
        public int user_id;
        public int bonus_id;
        public int item_id;
        public int category;
        public string name;
        public int status;
        public string prefab_name;
        public int point;
        public int bonus_count;
        public int bonus_time;
        public int description;

        /// <summary>
        /// The two limit fields start at -1 instead of 0, unlike the other fields.
        /// </summary>
        public int bonus_limit_count = -1;
        public int bonus_limit_time = -1;
        public DateTime latestTime;
    }
}
