/*
 * Shows a loading overlay while at least one load is under way, counting nested StartLoading and
 * EndLoading calls. The overlay object is made on first use, survives scene loads, and is active
 * exactly while the count is above zero.
 */
using UnityEngine;

namespace GameSystem.UI
{
	/// <summary>
	/// 通信中・読み込み中の表示.
	/// </summary>
	public static class Loading
	{
		static int s_Count;
		static GameObject s_Overlay;

		public static void StartLoading()
		{
			s_Count++;
			Refresh();
		}

		public static void EndLoading()
		{
			// Extra EndLoading calls leave the count at zero instead of making it negative.
			if (s_Count > 0)
			{
				s_Count--;
			}
			Refresh();
		}

		/// <summary>
		/// 表示を消す (カウントが残っていても).
		/// </summary>
		public static void DestroyLoading()
		{
			s_Count = 0;
			Refresh();
		}

		static void Refresh()
		{
			// Also makes the overlay again if it has been destroyed.
			if (s_Overlay == null)
			{
				s_Overlay = new GameObject("Loading");
				Object.DontDestroyOnLoad(s_Overlay);
			}
			s_Overlay.SetActive(s_Count > 0);
		}
	}
}
