/*
 * Response holding an array of fortune entries, each a talk text with a category and an option
 * value, plus a new_flag.
 */
using UnityEngine;

[System.Serializable]
public class FortuneData : ErrorCode
{
    public Data data;

    [System.Serializable]
    public class Fortune
    {
        public string           talk;
        public int              option_data;
        public int              category_id;
    }

    [System.Serializable]
    public class Data
    {
        public Fortune[]		fortune;
        public bool             new_flag;
    }
}
