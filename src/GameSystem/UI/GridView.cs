/*
 * Keeps a pool of cell instances sized to the data count reported by an IGridView. Refresh trims
 * or grows the pool, reactivates cells, and gives each its index and the shared click handler
 * before the IGridView fills it. Clicks and long presses are forwarded back to the IGridView.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameSystem.UI
{
	/// <summary>
	/// グリッド表示 (データごとにGridViewItemを作る).
	/// </summary>
	public class GridView : MonoBehaviour
	{
		#region Types

		/// <summary>
		/// データとクリックの受け取り
		/// </summary>
		public interface IGridView
		{
			/// <summary>データ数</summary>
			int GetItemCount();
			/// <summary>セルの更新</summary>
			void OnUpdateItem(int index, GridViewItem item);
			/// <summary>セルが押された (isLong: 長押し)</summary>
			void OnItemClicked(int index, GridViewItem item, bool isLong);
		}

		#endregion

		#region SerializeField

		/// <summary>セルのプレハブ</summary>
		[SerializeField]
		private GridViewItem m_ItemPrefab = null;

		/// <summary>セルの親 (未設定ならこのオブジェクト)</summary>
		[SerializeField]
		private RectTransform m_Content = null;

		#endregion

		#region Fields

		private List<GridViewItem> m_Items = new List<GridViewItem>();

		#endregion

		#region Properties

		/// <summary>データとクリックの受け取り</summary>
		public IGridView gridView
		{
			get;
			set;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// セルを更新する (データ数に合わせて増減)
		/// </summary>
		public void Refresh()
		{
			// With no IGridView or no prefab the count is 0, so every existing cell is destroyed.
			int count = (gridView != null && m_ItemPrefab != null) ? gridView.GetItemCount() : 0;

			while (m_Items.Count > count)
			{
				// Cells are removed from the end: when data goes from 5 items to 3, cells 3 and 4
				// are destroyed and cells 0 to 2 are reused.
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
				// Setup runs before OnUpdateItem, so the cell already knows its index when it is
				// filled.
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
