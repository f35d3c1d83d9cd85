/*
 * Response type that adds to ErrorCode's fields a data block holding one Date string.
 */
using System;

namespace Game
{
    [Serializable]
    public class SessionCheck : ErrorCode
    {
        [Serializable]
        public struct Data
        {
            public string Date;
        }

        public Data data;
    }
}
