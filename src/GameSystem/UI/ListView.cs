using System.Collections.Generic;
using UnityEngine;

namespace GameSystem.UI
{
	/// <summary>
	/// List that makes one item per data entry from a prefab and lets its IItemListView fill each item.
	/// </summary>
	public class ListView : MonoBehaviour
	{
		#region Types

		/// <summary>
		/// Gives the list its data
		/// </summary>
		public interface IItemListView
		{
			/// <summary>Fills the item object of the data entry at index</summary>
			void OnUpdateItem(int index, int itemType, GameObject obj);
			/// <summary>Number of data entries</summary>
			int GetItemCount();
			/// <summary>Type of the data entry at index</summary>
			int GetItemType(int index);
		}

		/// <summary>
		/// Item types
		/// </summary>
		public enum ListViewType
		{
			Text,
		}

		#endregion

		#region SerializeField

		/// <summary>Where the items are placed (this object when not set)</summary>
		[SerializeField]
		private RectTransform m_Content = null;

		#endregion

		#region Fields

		private IItemListView m_ItemListView;
		private GameObject m_Prefab;
		private List<GameObject> m_Items = new List<GameObject>();

		#endregion

		#region Public methods

		/// <summary>
		/// Sets the data and the item prefab, and fills the list
		/// </summary>
		/// <param name="itemListView">Gives the data</param>
		/// <param name="prefab">Item prefab</param>
		public void Init(IItemListView itemListView, GameObject prefab)
		{
			if (m_Prefab != prefab)
			{
				Clear();
			}
			m_ItemListView = itemListView;
			m_Prefab = prefab;

			RefreshContent();
		}

		/// <summary>
		/// Fills the items again; items are added or removed to match the data count
		/// </summary>
		public void RefreshContent()
		{
			int count = (m_ItemListView != null && m_Prefab != null) ? m_ItemListView.GetItemCount() : 0;

			while (m_Items.Count > count)
			{
				RemoveItem(m_Items.Count - 1);
			}
			while (m_Items.Count < count)
			{
				m_Items.Add(Instantiate(m_Prefab, itemParent));
			}

			for (int i = 0; i < count; ++i)
			{
				var obj = m_Items[i];
				if (!obj.activeSelf)
				{
					obj.SetActive(true);
				}
				m_ItemListView.OnUpdateItem(i, m_ItemListView.GetItemType(i), obj);
			}
		}

		#endregion

		#region Private methods

		private Transform itemParent
		{
			get { return m_Content != null ? m_Content : transform; }
		}

		private void Clear()
		{
			while (m_Items.Count > 0)
			{
				RemoveItem(m_Items.Count - 1);
			}
		}

		private void RemoveItem(int index)
		{
			var obj = m_Items[index];
			m_Items.RemoveAt(index);
			if (obj != null)
			{
				obj.SetActive(false);
				Destroy(obj);
			}
		}

		#endregion
	}
}
