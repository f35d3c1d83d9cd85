// Stand-in for UnityEngine.LayerMask: layer names to numbers, Unity's built-in layers and the project's own from 8 up.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		/// <summary>Unity's built-in layers; a project layer gets the next free number from 8 the first time it is named, as the project's layer list would give it.</summary>
		static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
		};
		static int s_NextLayer = 8;

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) { return -1; }
			lock (s_Layers)
			{
				int layer;
				if (!s_Layers.TryGetValue(layerName, out layer))
				{
					if (s_NextLayer > 31) { return -1; }
					layer = s_NextLayer++;
					s_Layers[layerName] = layer;
				}
				return layer;
			}
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (var name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer >= 0) { mask |= 1 << layer; }
			}
			return mask;
		}
	}
}
