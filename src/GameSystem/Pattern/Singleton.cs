/*
 * Lazily created plain-class singleton. The first Instance access builds T through Activator,
 * including non-public constructors, and Initialize runs the subclass's OnInitialize before
 * marking the instance initialized.
 */
using System;

namespace GameSystem.Pattern
{
	/// <summary>
	/// シングルトン.
	/// </summary>
	public class Singleton<T> where T : Singleton<T>
	{
		static T s_Instance;

		bool m_Initialized;

		public static T Instance
		{
			get
			{
				if (s_Instance == null)
				{
					s_Instance = (T)Activator.CreateInstance(typeof(T), true);
				}
				return s_Instance;
			}
		}

		/// <summary>
		/// 初期化済みか.
		/// </summary>
		public virtual bool initialized
		{
			get { return m_Initialized; }
		}

		public void Initialize()
		{
			OnInitialize();
			m_Initialized = true;
		}

		protected virtual void OnInitialize()
		{
		}

		protected virtual void OnDispose()
		{
		}
	}
}
