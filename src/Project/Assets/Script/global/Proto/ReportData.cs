/*
 * Report response holding report_id. Kind numbers from 1, so Profile is 4.
 */
using System;
using UnityEngine;

[Serializable]
public class ReportData : ErrorCode
{
    public enum Kind : byte
    {
        Talk = 1,
        BBS,
        Mail,
        Profile,
    }

    public Data data;

    [Serializable]
	public class Data
    {
        public int report_id;
    }
}
