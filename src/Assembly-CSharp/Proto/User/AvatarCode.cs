/*
 * Holds one avatar code entry (bag ID, avatar ID, optional color) and parses its dash-separated
 * text form into entries.
 */
using System;
using Bag=Proto.AvatarBag;

namespace Proto.User
{
	/// <summary>
	/// Bodyが所持するAvatarの情報などが入ったコードデータ
	/// </summary>
	[Serializable]
	public class AvatarCode
	{
		/// <summary>
		/// Avatarの BagTableのID
		/// </summary>
		public int id;
		/// <summary>
		/// 何番のAvatarかのID、avatar_master.jsonを参照
		/// </summary>
		public int avatar_id;
		/// <summary>
		/// カラー、このAvatarがどの色IDで染まっているかを表す、avatarpaint.jsonを参照
		/// 無しの時は0
		/// </summary>
		public int color;

		/// <summary>
		/// 文字列で渡された全AvatarCodeをAvatarCode配列にして返す処理
		/// </summary>
		public static AvatarCode[] ConvertAvatarCodeArray(string[] avatarCode)
		{
			// Only the first element is checked: an empty first string yields an empty array,
			// whatever the rest holds.
			if(string.IsNullOrEmpty(avatarCode[0]))
			{
				return new AvatarCode[0];
			}

			AvatarCode[] avatarCodes = new AvatarCode[avatarCode.Length];
			for(int i = 0; i < avatarCode.Length; ++i)
			{
				// "5-12-2" gives id 5, avatar_id 12, color 2, while "7-3" leaves color 0; fewer
				// than two parts or non-numeric text makes parsing throw.
				string[] codeData = avatarCode[i].Split('-');
				AvatarCode code = new AvatarCode();
				code.id = int.Parse(codeData[0]);
				code.avatar_id = int.Parse(codeData[1]);
				if(codeData.Length >= 3)
				{
					code.color = int.Parse(codeData[2]);
				}
				avatarCodes[i] = code;
			}
			return avatarCodes;
		}
	}
}
