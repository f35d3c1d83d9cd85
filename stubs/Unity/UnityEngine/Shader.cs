// Stand-in for UnityEngine.Shader: a shader known by its name.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		internal Shader() { }

		/// <summary>The shader of that name; every name is known here.</summary>
		public static Shader Find(string name)
		{
			lock (s_Shaders)
			{
				Shader shader;
				// Any name finds a shader here; Unity returns null for an unknown one.
				if (!s_Shaders.TryGetValue(name, out shader)) { s_Shaders[name] = shader = new Shader { name = name }; }
				return shader;
			}
		}
	}
}
