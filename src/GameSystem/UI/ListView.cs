/*
 * Keeps one object per data entry, each created from a prefab under a parent, and lets a data
 * provider fill it. Init changes the provider and prefab, and clears all objects first if the
 * prefab changed. RefreshContent asks the provider for the count, destroys surplus objects from
 * the end and creates the missing ones. It then calls OnUpdateItem for each index together with
 * that index's type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameSystem.UI
{
	/// <summary>
	/// リスト表示 (データごとにプレハブから作る).
	/// </summary>
	public class ListView : MonoBehaviour
	{
		#region Types

		/// <summary>
		/// データの受け渡し
		/// </summary>
		public interface IItemListView
		{
			/// <summary>アイテムの更新</summary>
			void OnUpdateItem(int index, int itemType, GameObject obj);
			/// <summary>データ数</summary>
			int GetItemCount();
			/// <summary>データの種類</summary>
			int GetItemType(int index);
		}

		/// <summary>
		/// アイテムの種類
		/// </summary>
		public enum ListViewType
		{
			Text,
		}

		#endregion

		#region SerializeField

		/// <summary>アイテムの親 (未設定ならこのオブジェクト)</summary>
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
		/// データとプレハブを設定して表示する
		/// </summary>
		/// <param name="itemListView">データ</param>
		/// <param name="prefab">アイテムのプレハブ</param>
		public void Init(IItemListView itemListView, GameObject prefab)
		{
			// Objects made from another prefab cannot be reused, so a new prefab clears them all;
			// with the same prefab they are kept and reused.
			if (m_Prefab != prefab)
			{
				Clear();
			}
			m_ItemListView = itemListView;
			m_Prefab = prefab;

			RefreshContent();
		}

		/// <summary>
		/// アイテムを更新する (データ数に合わせて増減)
		/// </summary>
		public void RefreshContent()
		{
			// With no provider or no prefab the count is zero, which removes every object.
			int count = (m_ItemListView != null && m_Prefab != null) ? m_ItemListView.GetItemCount() : 0;

			while (m_Items.Count > count)
			{
				RemoveItem(m_Items.Count - 1);
			}
			while (m_Items.Count < count)
			{
				// Created under the content; an inactive prefab instance is activated by the loop
				// below.
				m_Items.Add(Instantiate(m_Prefab, itemParent));
			}

			for (int i = 0; i < count; ++i)
			{
				var obj = m_Items[i];
				if (!obj.activeSelf)
				{
					obj.SetActive(true);
				}
				// GetItemType is asked for every index on each refresh; the type is only passed on
				// and does not choose the prefab.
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
			// Taken out of the list before destroying, so an entry whose object is already
			// destroyed is still dropped.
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
