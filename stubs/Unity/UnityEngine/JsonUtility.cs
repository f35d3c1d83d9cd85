// Stand-in for UnityEngine.JsonUtility: Unity's rules (serialized fields of [Serializable] types, enums as numbers, missing keys keep defaults), parsed by Newtonsoft.Json.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityStandIn;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static JObject Parse(string json)
		{
			try
			{
				using (var reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None })
				{
					var token = JToken.ReadFrom(reader);
					var obj = token as JObject;
					if (obj == null) { throw new ArgumentException("JSON must represent an object type."); }
					return obj;
				}
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) { return null; }
			var obj = Parse(json);
			// Only ScriptableObject and MonoBehaviour types are refused here, unlike Unity, which
			// refuses any abstract type or subclass of UnityEngine.Object and throws
			// ArgumentNullException for a null type.
			var instance = typeof(ScriptableObject).IsAssignableFrom(type) || typeof(MonoBehaviour).IsAssignableFrom(type)
				? throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'")
				: Activator.CreateInstance(type, true);
			Serialization.ApplyDefaults(instance, 0);
			Serialization.Populate(instance, obj, null);
			return instance;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json)) { return; }
			Serialization.Populate(objectToOverwrite, Parse(json), null);
		}

		public static string ToJson(object obj) { return ToJson(obj, false); }

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) { return ""; }
			return Serialization.ToJson(obj).ToString(prettyPrint ? Formatting.Indented : Formatting.None);
		}
	}
}
