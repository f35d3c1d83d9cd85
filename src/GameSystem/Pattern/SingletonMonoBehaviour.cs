/*
 * Singleton access for MonoBehaviours: the first object of T to Awake registers itself, and
 * Instance falls back to searching the scene when none has. Later objects of T do not replace the
 * registered one.
 */
using UnityEngine;

namespace GameSystem.Pattern
{
	/// <summary>
	/// シングルトンのMonoBehaviour.
	/// </summary>
	public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		public static T instance { get; protected set; }

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<T>();
				}
				return instance;
			}
		}

		public static bool isInstance
		{
			get { return instance != null; }
		}

		protected virtual void Awake()
		{
			if (instance == null)
			{
				instance = this as T;
			}
		}
	}
}
