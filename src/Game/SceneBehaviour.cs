/*
 * Base class for scene root behaviours. On Awake it fetches the shared scene state from
 * DontDestroyClass's parameter table, registers itself and its begin, back and end hooks on that
 * state, and collects the scene's root objects for showing and hiding. Subclasses override the
 * hook methods, navigate through the state's GotoNext and GotoBack, and reach the same parameter
 * table through the static ParamTable helpers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// シーンの基底クラス.
	/// </summary>
	public class SceneBehaviour : MonoBehaviour
	{
		/// <summary>
		/// このシーンのステート.
		/// </summary>
		public Game.State.Scene scene { get; private set; }

		/// <summary>
		/// 表示を切り替えるオブジェクト (シーンのルートとページが加えたもの).
		/// </summary>
		public List<GameObject> activeList { get; private set; } = new List<GameObject>();

		#region MonoBehaviour
		protected virtual void Awake()
		{
			scene = DontDestroyClass.ParamTable<Game.State.Scene>(this, Game.State.Scene.STATE_BEHAVIOUR);
			// When no state is stored, the hooks stay unregistered and scene remains null, so
			// GotoNext and GotoBack depend on the state existing.
			if (scene != null)
			{
				scene.sceneBehaviour = this;
				// 読み込み直したページは戻りではなく初めから (OnStateBack は残っていたページだけ)
				scene.isBack = false;
				scene.onStateBegin = OnStateBegin;
				scene.onStateBack = OnStateBack;
				scene.onStateEnd = OnStateEnd;
			}
			// Root objects are captured only once, at Awake; objects created later must go through
			// AddActiveList to be toggled.
			activeList.AddRange(gameObject.scene.GetRootGameObjects());
		}

		/// <summary>
		/// 破棄されても、ステートは前のシーンとしてこのビヘイビアを参照し続ける (Unity と同じく).
		/// </summary>
		protected virtual void OnDestroy()
		{
		}
		#endregion

		#region State
		public virtual void OnStateBegin()
		{
		}

		public virtual void OnStateBack()
		{
		}

		public virtual void OnStateEnd()
		{
		}

		public void GotoNext(string sceneName, bool isAddHistory = false)
		{
			scene.GotoNext(sceneName, isAddHistory);
		}

		public void GotoNext(int index = 0, bool isAddHistory = false)
		{
			scene.GotoNext(index, isAddHistory);
		}

		public void GotoBack()
		{
			scene.GotoBack();
		}
		#endregion

		#region Active
		/// <summary>
		/// シーンの表示を切り替える.
		/// </summary>
		public void SetActive(bool active)
		{
			foreach (var obj in activeList)
			{
				// Unity's null check skips entries that were already destroyed.
				if (obj)
				{
					obj.SetActive(active);
				}
			}
		}

		public void AddActiveList(List<GameObject> list)
		{
			activeList.AddRange(list);
		}

		public void AddActiveList(GameObject obj)
		{
			activeList.Add(obj);
		}
		#endregion

		#region Param
		protected static Dictionary<string, object> ParamTable(object owner)
		{
			return DontDestroyClass.ParamTable(owner);
		}

		protected static T ParamTable<T>(object owner, string key)
		{
			return DontDestroyClass.ParamTable<T>(owner, key);
		}

		protected static void ParamTable(object owner, string key, object value)
		{
			DontDestroyClass.ParamTable(owner, key, value);
		}
		#endregion
	}
}
