using System.Collections.Generic;

namespace Game
{
	/// <summary>
	/// シーン間で受け渡すパラメータ表.
	/// The parameters a page hands on to the next scene: the next scene takes each one it reads.
	/// </summary>
	public static class DontDestroyClass
	{
		static readonly Dictionary<string, object> s_ParamTable = new Dictionary<string, object>();

		/// <summary>
		/// The whole table (the scene state copies it, to hand it on again on the way back).
		/// </summary>
		public static Dictionary<string, object> ParamTable(this object owner)
		{
			return s_ParamTable;
		}

		/// <summary>
		/// Takes a parameter: its value, or the default when no page handed it on.
		/// </summary>
		public static T ParamTable<T>(this object owner, string key)
		{
			object value;
			if (!s_ParamTable.TryGetValue(key, out value))
			{
				return default(T);
			}
			s_ParamTable.Remove(key);
			return (T)value;
		}

		/// <summary>
		/// Hands a parameter on to the next scene.
		/// </summary>
		public static void ParamTable(this object owner, string key, object value)
		{
			s_ParamTable[key] = value;
		}
	}
}
