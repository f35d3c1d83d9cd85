// Stand-in for UnityEngine.SceneManagement: scenes are built from the scene table at the end of the frame that asks for them.
using System.Linq;
using UnityEngine.Events;
using UnityStandIn;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1,
	}

	public struct Scene
	{
		readonly SceneData m_Data;

		internal Scene(SceneData data) { m_Data = data; }

		public string name { get { return m_Data?.name; } }

		public bool isLoaded { get { return m_Data != null && m_Data.isLoaded; } }

		public int handle { get { return m_Data?.handle ?? 0; } }

		/// <summary>
		/// A Scene that holds no scene gives an empty array here; Unity throws an ArgumentException
		/// for an invalid scene.
		/// </summary>
		public GameObject[] GetRootGameObjects() { return m_Data == null ? new GameObject[0] : m_Data.roots.ToArray(); }

		internal SceneData data { get { return m_Data; } }

		public static bool operator ==(Scene a, Scene b) { return a.m_Data == b.m_Data; }

		public static bool operator !=(Scene a, Scene b) { return a.m_Data != b.m_Data; }

		public override bool Equals(object other) { return other is Scene && ((Scene)other).m_Data == m_Data; }

		public override int GetHashCode() { return handle; }
	}

	public static class SceneManager
	{
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		internal static void Reset() { sceneLoaded = null; }

		internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode) { sceneLoaded?.Invoke(scene, mode); }

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

		public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.LoadScene(sceneName, mode, null); }

		public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Engine.LoadScene(Engine.Table.SceneName(sceneBuildIndex), mode, null); }

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			var operation = new AsyncOperation();
			Engine.LoadScene(sceneName, mode, operation);
			return operation;
		}

		public static Scene GetSceneByName(string name) { return new Scene(Engine.Scenes.FirstOrDefault(s => s.isLoaded && s.name == name)); }

		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			var operation = new AsyncOperation();
			if (scene.data == null || !scene.data.isLoaded) { return null; }
			Engine.UnloadScene(scene.data, operation);
			return operation;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			var data = Engine.Scenes.FirstOrDefault(s => s.isLoaded && s.name == sceneName);
			return data == null ? null : UnloadSceneAsync(new Scene(data));
		}
	}
}
