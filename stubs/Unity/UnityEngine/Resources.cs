// Stand-in for UnityEngine.Resources: loads what src/Resources/ holds (prefabs of the scene table, asset values, texts); art is a blank placeholder.
using System;
using UnityStandIn;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance) { return Engine.LoadResource(path, systemTypeInstance); }

		public static AsyncOperation UnloadUnusedAssets()
		{
			var operation = new AsyncOperation();
			operation.Complete();
			return operation;
		}
	}
}
