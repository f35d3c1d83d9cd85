using UnityEngine;

namespace GameSystem.UI
{
	/// <summary>
	/// A row of a ListScrollRect made by ListContentFiller: shows one data entry.
	/// </summary>
	/// <typeparam name="TData">Data of one row</typeparam>
	public abstract class ListContentItem<TData> : MonoBehaviour
	{
		/// <summary>
		/// Shows the data in this row
		/// </summary>
		/// <param name="data">Data of this row</param>
		public abstract void Setup(TData data);
	}
}
