// Stand-in for UnityEngine.ScriptableObject and TextAsset: data assets.
using System;
using UnityStandIn;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var asset = (ScriptableObject)Activator.CreateInstance(type, true);
			Serialization.ApplyDefaults(asset, 0);
			return asset;
		}

		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }

		public string text { get; }
	}
}
