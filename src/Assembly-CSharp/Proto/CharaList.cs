/*
 * Response shape for a character list: error-code result whose data holds an array of character
 * entries.
 */
using System;

[Serializable]
public class CharaList : ErrorCode
{
	[Serializable]
	public class CharaListInfo
	{
		public int		chara_id;
		public string	name;
		public int		status;
		public string	description1;
		public string[] description2;
	}

	[Serializable]
	public class CharaListData
	{
        public CharaListInfo[] list;
	}

	public CharaListData data;
}
