/*
 * One tab: a toggle with an image, a background and an optional extra visual, which tells its
 * owner when it is switched on. Awake hooks the toggle's value change. Setup then stores the index
 * and callback, joins the toggle group and applies the item's sprites.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameSystem.UI
{
	/// <summary>
	/// ItemSelectionTabのタブ.
	/// </summary>
	public class ItemSelectionTabItem : MonoBehaviour
	{
		#region Types

		/// <summary>
		/// タブの項目
		/// </summary>
		public interface IItem
		{
			/// <summary>タブの画像</summary>
			Sprite GetImage();
			/// <summary>タブの背景</summary>
			Sprite GetBackGroundImage();
			/// <summary>タブの見た目のプレハブ (なければnull)</summary>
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

		/// <summary>タブの番号</summary>
		public int index
		{
			get { return m_Index; }
		}

		/// <summary>選択中か</summary>
		public bool isOn
		{
			// Reads false when no toggle is assigned, and setting the value then does nothing.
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
				// Awake runs when the instance first becomes active, which is before the owner
				// calls Setup, so changes before Setup find m_OnSelected null and are ignored.
				m_Toggle.onValueChanged.AddListener(OnValueChanged);
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// 項目を表示する
		/// </summary>
		/// <param name="item">項目</param>
		/// <param name="index">番号</param>
		/// <param name="group">タブのグループ</param>
		/// <param name="onSelected">タップで選ばれたとき</param>
		public void Setup(IItem item, int index, ToggleGroup group, Action<ItemSelectionTabItem> onSelected)
		{
			m_Index = index;
			m_OnSelected = onSelected;

			if (m_Toggle != null)
			{
				// Being in the group lets the ToggleGroup keep only one tab on.
				m_Toggle.group = group;
			}
			if (item == null)
			{
				// A null item still gets its index, callback and group; only the visuals are
				// skipped.
				return;
			}
			// A null sprite leaves whatever the prefab already shows.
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
				// The extra visual becomes a child of this tab, so it is destroyed along with the
				// tab.
				Instantiate(tabPrefab, transform);
			}
		}

		#endregion

		#region Private methods

		private void OnValueChanged(bool value)
		{
			// Only the switch to on is passed on; being turned off, as the group does to the
			// previous tab, stays silent.
			if (value && m_OnSelected != null)
			{
				m_OnSelected(this);
			}
		}

		#endregion
	}
}
