/*
 * Returns to scene index 0 from a clean state. It destroys every object tagged StartupDestoroy and
 * the AssetBundleManager object, clears the network retry lock, and then loads the scene.
 */
using UnityEngine;
using GameSystem;
using GameSystem.NetWork;

public class RelayTitle : MonoBehaviour
{
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		// セットアップ削除.
		GameObject[] obj = GameObject.FindGameObjectsWithTag("StartupDestoroy");
		if (obj != null)
		{
			foreach (var o in obj)
			{
				// DestroyImmediate removes the objects at once, before LoadScene runs in this same
				// call.
				DestroyImmediate(o);
			}
		}
		
		GameObject assetBundle = GameObject.Find("AssetBundleManager");
		DestroyImmediate(assetBundle);
		HttpManager.NetworkRetryLockReset();        //通信エラーを起こして全画面破棄⇒更新でここを通るのでリトライフラグを解除しておく.

		UnityEngine.SceneManagement.SceneManager.LoadScene(0);
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
	}
}
