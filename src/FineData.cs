/*
 * Response carrying level info, stamina and the max-stamina date string.
 */
using System;

[Serializable]
public class FineData : ErrorCode
{
    public Data data;

    [Serializable]
    public class Data
    {
        public LevelInfo    level_info;
        public int          stamina;
        public string       max_stamina_date;
    }
}
