/*
 * Response listing bodies with a name, user id, main body id, friend and fine flags, and an icon.
 */
using System;

[Serializable]
public class TownRocket : ErrorCode
{
	[Serializable]
	public class Body
	{
		public string name;
		public int user_id;
		public int main_body_id;
		public bool friend_flag;
		public bool fine_flag;
		public string iconimage;
	}

	[Serializable]
	public class Data
	{
		public Body[] body_list;
	}

	public Data data;
}
