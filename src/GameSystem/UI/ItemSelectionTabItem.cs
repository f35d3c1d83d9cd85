using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameSystem.UI
{
	/// <summary>
	/// One tab of an ItemSelectionTab: a toggle showing its entry's image and background.
	/// </summary>
	public class ItemSelectionTabItem : MonoBehaviour
	{
		#region Types

		/// <summary>
		/// An entry shown as a tab
		/// </summary>
		public interface IItem
		{
			/// <summary>Tab image</summary>
			Sprite GetImage();
			/// <summary>Tab background image</summary>
			Sprite GetBackGroundImage();
			/// <summary>Prefab for the tab's look, or null</summary>
			GameObject GetTabPrefab();
		}

		#endregion

		#region SerializeField

		[SerializeField]
		private Toggle m_Toggle = null;
		[SerializeField]
		private Image m_Image = null;
		[SerializeField]
		private Image m_BackGround = null;

		#endregion

		#region Fields

		private int m_Index;
		private Action<ItemSelectionTabItem> m_OnSelected;

		#endregion

		#region Properties

		/// <summary>Index of this tab</summary>
		public int index
		{
			get { return m_Index; }
		}

		/// <summary>Whether this tab is the selected one</summary>
		public bool isOn
		{
			get { return m_Toggle != null && m_Toggle.isOn; }
			set
			{
				if (m_Toggle != null)
				{
					m_Toggle.isOn = value;
				}
			}
		}

		#endregion

		#region Unity lifecycle

		private void Awake()
		{
			if (m_Toggle != null)
			{
				m_Toggle.onValueChanged.AddListener(OnValueChanged);
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Shows the entry in this tab
		/// </summary>
		/// <param name="item">Entry</param>
		/// <param name="index">Index of the tab</param>
		/// <param name="group">Group of the tabs, one on at a time</param>
		/// <param name="onSelected">Called when the tab is turned on by a tap</param>
		public void Setup(IItem item, int index, ToggleGroup group, Action<ItemSelectionTabItem> onSelected)
		{
			m_Index = index;
			m_OnSelected = onSelected;

			if (m_Toggle != null)
			{
				m_Toggle.group = group;
			}
			if (item == null)
			{
				return;
			}
			if (m_Image != null && item.GetImage() != null)
			{
				m_Image.sprite = item.GetImage();
			}
			if (m_BackGround != null && item.GetBackGroundImage() != null)
			{
				m_BackGround.sprite = item.GetBackGroundImage();
			}
			var tabPrefab = item.GetTabPrefab();
			if (tabPrefab != null)
			{
				Instantiate(tabPrefab, transform);
			}
		}

		#endregion

		#region Private methods

		private void OnValueChanged(bool value)
		{
			if (value && m_OnSelected != null)
			{
				m_OnSelected(this);
			}
		}

		#endregion
	}
}
