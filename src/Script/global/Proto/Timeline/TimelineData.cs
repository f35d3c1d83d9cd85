/*
 * Timeline response: a page of talk entries, along with the next talk time, a next-page byte and
 * level info.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Proto.Interface;

[Serializable]
public class TimelineData : ErrorCode
{
	[Serializable]
	public class NextTalkTime
	{
	    public string date;
		public int timezone_type;
		public string timezone;
	}

	[Serializable]
	public class Timeline : ISerializationCallbackReceiver
	{
		public int id;
		public int user_id;
		public int body_id;
		public byte status;
		public string regist_date;
		public string talk_date;
		public int template_id;
		public string word_list;
		public byte fine;
		public string talk;
		public string iconimage;
		public byte noread_flag;

		public DateTime talk_datetime;

		public void OnAfterDeserialize()
		{
			// Parses talk_date with the invariant culture. If parsing fails, TryParse leaves
			// talk_datetime at DateTime.MinValue, and the original string stays as received.
			DateTime.TryParse(talk_date, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out talk_datetime);
		}

		public void OnBeforeSerialize() { }
	}

	[Serializable]
	public class Data
	{
		public NextTalkTime next_talk_time;
		public List<Timeline> timeline;
		public byte next_page;
		public LevelInfo level_info;
	}

	public Data data;
}
