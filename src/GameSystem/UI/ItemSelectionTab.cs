using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameSystem.UI
{
	/// <summary>
	/// Row of tabs (categories or families) of an ItemSelectionView: one ItemSelectionTabItem per entry, one selected at a time.
	/// </summary>
	public class ItemSelectionTab : MonoBehaviour
	{
		#region SerializeField

		/// <summary>Tab prefab</summary>
		[SerializeField]
		private ItemSelectionTabItem m_TabPrefab = null;

		/// <summary>Where the tabs are placed (this object when not set)</summary>
		[SerializeField]
		private RectTransform m_Content = null;

		/// <summary>Keeps one tab on</summary>
		[SerializeField]
		private ToggleGroup m_ToggleGroup = null;

		#endregion

		#region Fields

		private IEnumerable<ItemSelectionTabItem.IItem> m_DataSource;
		private List<ItemSelectionTabItem> m_Tabs = new List<ItemSelectionTabItem>();
		private bool m_Selecting;

		#endregion

		#region Events

		/// <summary>A tab was selected: its index and object</summary>
		public event Action<int, GameObject> onClickTab;

		#endregion

		#region Properties

		/// <summary>
		/// The entries shown as tabs; setting it makes the tabs again and selects the first
		/// </summary>
		public IEnumerable<ItemSelectionTabItem.IItem> DataSource
		{
			get { return m_DataSource; }
			set
			{
				m_DataSource = value;
				CreateTabs();
				if (m_Tabs.Count > 0)
				{
					Select(0);
				}
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Turns the tab at index on (the others off) and raises onClickTab for it
		/// </summary>
		private void Select(int index)
		{
			if (index < 0 || index >= m_Tabs.Count)
			{
				return;
			}
			m_Selecting = true;
			for (int i = 0; i < m_Tabs.Count; ++i)
			{
				if (i != index)
				{
					m_Tabs[i].isOn = false;
				}
			}
			m_Tabs[index].isOn = true;
			m_Selecting = false;

			OnTabSelected(m_Tabs[index]);
		}

		private Transform tabParent
		{
			get
			{
				if (m_Content != null)
				{
					return m_Content;
				}
				return transform;
			}
		}

		private void CreateTabs()
		{
			foreach (var tab in m_Tabs)
			{
				if (tab != null)
				{
					tab.gameObject.SetActive(false);
					Destroy(tab.gameObject);
				}
			}
			m_Tabs.Clear();

			if (m_DataSource == null || m_TabPrefab == null)
			{
				return;
			}

			int index = 0;
			foreach (var item in m_DataSource)
			{
				var tab = Instantiate(m_TabPrefab, tabParent);
				tab.gameObject.SetActive(true);
				tab.Setup(item, index, m_ToggleGroup, OnTabToggled);
				m_Tabs.Add(tab);
				++index;
			}
		}

		private void OnTabToggled(ItemSelectionTabItem tab)
		{
			if (m_Selecting)
			{
				return;
			}
			OnTabSelected(tab);
		}

		private void OnTabSelected(ItemSelectionTabItem tab)
		{
			if (onClickTab != null)
			{
				onClickTab(tab.index, tab.gameObject);
			}
		}

		#endregion
	}
}
