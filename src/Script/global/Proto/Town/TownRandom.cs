/*
 * Response listing town bodies, whose avatar code strings are converted after deserialization.
 */
using System;
using UnityEngine;

[Serializable]
public class TownRandom : ErrorCode
{
	[Serializable]
	public class Body : ISerializationCallbackReceiver
	{
		public int user_id;
		public int body_id;
		public string name;
		public string[] avatar_code;
		public Proto.User.AvatarCode[] avatar_code_data;
		public bool friend_flag;
		public bool fine_flag;

		public void OnAfterDeserialize()
		{
			// When the avatar_code array is empty, avatar_code_data is left as it is. Otherwise
			// the strings are converted and then dropped.
			if (avatar_code.Length <= 0)
			{
				return;
			}
			avatar_code_data = Proto.User.AvatarCode.ConvertAvatarCodeArray(avatar_code);
			avatar_code = null;
		}

		public void OnBeforeSerialize() { }
	}

	[Serializable]
	public class Data
	{
		public Body[] body_list;
	}

	public Data data;
}
