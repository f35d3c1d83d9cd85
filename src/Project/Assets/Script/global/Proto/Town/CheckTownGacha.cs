/*
 * Response for a town gacha check, carrying slot bytes and a LimitTime whose parts become a
 * TimeSpan after deserialization.
 */
using System;
using UnityEngine;

[Serializable]
public class CheckTownGacha : ErrorCode
{
	[Serializable]
    public class LimitTime : ISerializationCallbackReceiver
	{
		public int y;
		public int m;
		public int d;
		public int h;
		public int i;
		public int s;
		public byte weekday;
		public byte weelkday_behabiour;
		public int first_last_day_of;
		public int invert;
		public int days;
		public int special_type;
		public int special_amount;
		public byte have_weekday_relative;
		public byte have_special_relative;

		public TimeSpan time;

		public void OnAfterDeserialize()
		{
			// Uses only d, h, i and s, as days, hours, minutes and seconds. For example, d=1, h=2,
			// i=30, s=0 gives 1.02:30:00, and out-of-range parts carry over, so h=25 adds a day.
			time = new TimeSpan(d, h, i, s);
		}

		public void OnBeforeSerialize() { }
	}

	[Serializable]
	public class Data
	{
		public int user_id;
		public string execute_date;
		public byte slot1;
		public byte slot2;
		public byte slot3;
		public byte slot4;
		public byte slot5;
		public LimitTime limit_time;
	}


	public Data data;
}
