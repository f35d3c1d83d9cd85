using System.Collections.Generic;
using UnityEngine;

namespace GameSystem.UI
{
	/// <summary>
	/// Grid that makes one GridViewItem per data entry from a prefab, lets its IGridView fill each one and tells it of clicks.
	/// </summary>
	public class GridView : MonoBehaviour
	{
		#region Types

		/// <summary>
		/// Gives the grid its data and takes its clicks
		/// </summary>
		public interface IGridView
		{
			/// <summary>Number of data entries</summary>
			int GetItemCount();
			/// <summary>Fills the cell of the data entry at index</summary>
			void OnUpdateItem(int index, GridViewItem item);
			/// <summary>The cell of the data entry at index was clicked (isLong: long click)</summary>
			void OnItemClicked(int index, GridViewItem item, bool isLong);
		}

		#endregion

		#region SerializeField

		/// <summary>Cell prefab</summary>
		[SerializeField]
		private GridViewItem m_ItemPrefab = null;

		/// <summary>Where the cells are placed (this object when not set)</summary>
		[SerializeField]
		private RectTransform m_Content = null;

		#endregion

		#region Fields

		private List<GridViewItem> m_Items = new List<GridViewItem>();

		#endregion

		#region Properties

		/// <summary>Gives the data and takes the clicks</summary>
		public IGridView gridView
		{
			get;
			set;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Fills the cells again; cells are added or removed to match the data count
		/// </summary>
		public void Refresh()
		{
			int count = (gridView != null && m_ItemPrefab != null) ? gridView.GetItemCount() : 0;

			while (m_Items.Count > count)
			{
				var last = m_Items[m_Items.Count - 1];
				m_Items.RemoveAt(m_Items.Count - 1);
				if (last != null)
				{
					last.gameObject.SetActive(false);
					Destroy(last.gameObject);
				}
			}
			while (m_Items.Count < count)
			{
				m_Items.Add(Instantiate(m_ItemPrefab, itemParent));
			}

			for (int i = 0; i < count; ++i)
			{
				var item = m_Items[i];
				if (!item.gameObject.activeSelf)
				{
					item.gameObject.SetActive(true);
				}
				item.Setup(i, OnItemClicked);
				gridView.OnUpdateItem(i, item);
			}
		}

		#endregion

		#region Private methods

		private Transform itemParent
		{
			get { return m_Content != null ? m_Content : transform; }
		}

		private void OnItemClicked(int index, GridViewItem item, bool isLong)
		{
			if (gridView != null)
			{
				gridView.OnItemClicked(index, item, isLong);
			}
		}

		#endregion
	}
}
