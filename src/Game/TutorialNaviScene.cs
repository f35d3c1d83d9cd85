/*
 * Base for additively loaded tutorial navigation scenes. Awake loads a prefab named after the
 * derived type, places it under this object and passes it this object's TutorialNaviParam, and
 * OnEnd unloads the scene.
 */
using GameSystem.Pattern;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game
{
	/// <summary>
	/// 他のページが加算ロードするチュートリアルナビのシーン.
	/// ナビのプレハブを表示し、ナビが終わったらシーンを閉じる.
	/// </summary>
	public class TutorialNaviScene<T> : SingletonMonoBehaviour<T> where T : MonoBehaviour
	{
		protected override void Awake()
		{
			base.Awake();

			var prefab = Resources.Load(string.Format("Prefab/Tutorial/{0}", typeof(T).Name)) as GameObject;
			var obj = Instantiate(prefab, transform);
			obj.GetComponent<TutorialNaviInit>().SetParam(GetComponent<TutorialNaviParam>());
		}

		public virtual void OnEnd()
		{
			SceneManager.UnloadSceneAsync(gameObject.scene);
		}
	}
}
