/*
 * Town gacha response holding item info and a top-level limit time.
 */
using System;

[Serializable]
public class TownGacha : ErrorCode
{
	[Serializable]
	public class Data
	{
		public CommonData.ItemInfo info;
	}

	public Data data;

	public CheckTownGacha.LimitTime limit_time;
}
