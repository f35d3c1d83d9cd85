// Stand-in for UnityEngine.PlayerPrefs: kept in PlayerPrefs.json in the stand-in's data folder.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityStandIn;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values = new Dictionary<string, object>();

		static string FilePath { get { return Path.Combine(Engine.DataFolder, "PlayerPrefs.json"); } }

		internal static void Load()
		{
			s_Values = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) { return; }
			var saved = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath));
			foreach (var pair in saved)
			{
				// whole numbers were ints, as they were set
				s_Values[pair.Key] = pair.Value is long ? (object)(int)(long)pair.Value : pair.Value;
			}
		}

		public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(s_Values, Formatting.Indented)); }

		public static int GetInt(string key, int defaultValue = 0) { object v; return s_Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }

		/// <summary>
		/// Every set writes the file at once, where Unity keeps changes until Save is called or the
		/// game quits.
		/// </summary>
		public static void SetInt(string key, int value) { s_Values[key] = value; Save(); }

		public static string GetString(string key, string defaultValue = "") { object v; return s_Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }

		public static void SetString(string key, string value) { s_Values[key] = value; Save(); }
	}
}
