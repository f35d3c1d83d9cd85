/*
 * Builds a row of single-choice tabs from a list of items and reports which tab is chosen. Setting
 * DataSource destroys the old tabs, makes one tab from the prefab for each item, and selects the
 * first. Select turns the other tabs off before turning the chosen one on, then raises onClickTab
 * itself. User taps arrive through OnTabToggled, and m_Selecting stops the toggle callbacks fired
 * during Select from raising the event a second time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameSystem.UI
{
	/// <summary>
	/// ItemSelectionViewのタブ (一つだけ選択).
	/// </summary>
	public class ItemSelectionTab : MonoBehaviour
	{
		#region SerializeField

		/// <summary>タブのプレハブ</summary>
		[SerializeField]
		private ItemSelectionTabItem m_TabPrefab = null;

		/// <summary>タブの親 (未設定ならこのオブジェクト)</summary>
		[SerializeField]
		private RectTransform m_Content = null;

		/// <summary>一つだけオンにする</summary>
		[SerializeField]
		private ToggleGroup m_ToggleGroup = null;

		#endregion

		#region Fields

		private IEnumerable<ItemSelectionTabItem.IItem> m_DataSource;
		private List<ItemSelectionTabItem> m_Tabs = new List<ItemSelectionTabItem>();
		/// <summary>
		/// True only while Select is changing toggle states, so OnTabToggled ignores the callbacks
		/// this causes.
		/// </summary>
		private bool m_Selecting;

		#endregion

		#region Events

		/// <summary>タブが選ばれた (番号とオブジェクト)</summary>
		public event Action<int, GameObject> onClickTab;

		#endregion

		#region Properties

		/// <summary>
		/// タブの項目 (設定すると作り直して先頭を選ぶ)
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
					// With a null or empty source no tab exists, so nothing is selected or raised.
					Select(0);
				}
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// タブを選んでonClickTabを出す
		/// </summary>
		private void Select(int index)
		{
			if (index < 0 || index >= m_Tabs.Count)
			{
				// Out-of-range indexes are ignored without raising the event.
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

			// Raised here because callbacks were suppressed during the loop, so a selection made
			// in code raises onClickTab exactly once.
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
					// Destroy takes effect at the end of the frame; deactivating first hides the
					// old tab at once, so it is not shown beside the new ones.
					tab.gameObject.SetActive(false);
					Destroy(tab.gameObject);
				}
			}
			m_Tabs.Clear();

			// The old tabs are already removed even when no new ones can be built.
			if (m_DataSource == null || m_TabPrefab == null)
			{
				return;
			}

			int index = 0;
			foreach (var item in m_DataSource)
			{
				var tab = Instantiate(m_TabPrefab, tabParent);
				tab.gameObject.SetActive(true);
				// The index is the position in the enumeration, so the third item gets 2, and that
				// is the number onClickTab reports.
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
