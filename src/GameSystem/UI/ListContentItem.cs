using UnityEngine;

namespace GameSystem.UI
{
	/// <summary>
	/// ListScrollRectの一行.
	/// </summary>
	/// <typeparam name="TData">一行のデータ</typeparam>
	public abstract class ListContentItem<TData> : MonoBehaviour
	{
		/// <summary>
		/// データを表示する
		/// </summary>
		/// <param name="data">この行のデータ</param>
		public abstract void Setup(TData data);
	}
}
