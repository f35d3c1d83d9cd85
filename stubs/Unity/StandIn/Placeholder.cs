// Stand-in for the game's art: textures, sprites and audio clips are blank placeholders.
using System;
using UnityEngine;

namespace UnityStandIn
{
	internal static class Placeholder
	{
		public static bool IsArt(Type type)
		{
			return typeof(Texture).IsAssignableFrom(type) || typeof(Sprite).IsAssignableFrom(type) || typeof(AudioClip).IsAssignableFrom(type);
		}

		public static UnityEngine.Object Create(Type type, string name)
		{
			var art = type == typeof(Texture) ? new Texture2D(2, 2) : (UnityEngine.Object)Activator.CreateInstance(type, true);
			art.name = name;
			return art;
		}
	}
}
