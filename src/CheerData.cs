/*
 * Response shape whose data carries one talk string, on top of ErrorCode's status.
 */
using System;

[Serializable]
public class CheerData : ErrorCode
{
    public Data data;

    [Serializable]
    public struct Data
    {
        public string talk;
    }
}
