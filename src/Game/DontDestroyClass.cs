/*
 * Passes values between scenes through one static dictionary that every caller shares; the owner
 * argument is never read and only lets these be called as extension methods. A value set by key
 * stays until the typed getter reads it.
 */
using System.Collections.Generic;

namespace Game
{
	/// <summary>
	/// シーン間で受け渡すパラメータ表.
	/// </summary>
	public static class DontDestroyClass
	{
		static readonly Dictionary<string, object> s_ParamTable = new Dictionary<string, object>();

		/// <summary>
		/// パラメータ表全体 (戻るときのためにステートが写す).
		/// </summary>
		public static Dictionary<string, object> ParamTable(this object owner)
		{
			return s_ParamTable;
		}

		/// <summary>
		/// パラメータを取得 (なければ既定値).
		/// </summary>
		public static T ParamTable<T>(this object owner, string key)
		{
			object value;
			if (!s_ParamTable.TryGetValue(key, out value))
			{
				return default(T);
			}
			// Removing on read makes each value one-shot: a second read of the same key gets
			// default(T), as does a key that was never set.
			s_ParamTable.Remove(key);
			return (T)value;
		}

		/// <summary>
		/// 次のシーンへパラメータを渡す.
		/// </summary>
		public static void ParamTable(this object owner, string key, object value)
		{
			s_ParamTable[key] = value;
		}
	}
}
