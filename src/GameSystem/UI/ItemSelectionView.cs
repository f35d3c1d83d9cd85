using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GameSystem.UI
{
	using Text = UnityEngine.UI.Text;

	/// <summary>
	/// Item picker: category tabs, family tabs, and the items of the selected family shown two to a row
	/// (ItemSelectionViewItem top and bottom), the rows left to right in a scroll view;
	/// a center button and the favourite add/close buttons.
	/// </summary>
	public class ItemSelectionView : MonoBehaviour
	{
		#region Constants

		/// <summary>Items in one row (top and bottom)</summary>
		private const int ITEMS_PER_ROW = 2;

		#endregion

		#region SerializeField

		/// <summary>Category tabs</summary>
		[SerializeField]
		private ItemSelectionTab m_CategoryTab = null;

		/// <summary>Family tabs</summary>
		[SerializeField]
		private ItemSelectionTab m_FamilyTab = null;

		/// <summary>Scroll view of the item rows; the rows are placed under its content</summary>
		[SerializeField]
		private ScrollRect m_ItemScrollRect = null;

		/// <summary>Row prefab</summary>
		[SerializeField]
		private ItemSelectionViewItem m_ItemPrefab = null;

		[SerializeField]
		private Button m_CenterButton = null;

		[SerializeField]
		private Text m_CenterButtonText = null;

		/// <summary>Favourite: add button</summary>
		[SerializeField]
		private Button m_AddButton = null;

		/// <summary>Favourite: close (remove) button</summary>
		[SerializeField]
		private Button m_CloseButton = null;

		#endregion

		#region Fields

		private bool m_Initialized;
		private IEnumerable<ItemSelectionTabItem.IItem> m_CategoryDataSource;
		private IEnumerable<ItemSelectionTabItem.IItem> m_FamilyDataSource;
		private IEnumerable<ItemSelectionViewItem.IItem> m_ItemDataSource;
		private List<ItemSelectionViewItem.IItem> m_Items = new List<ItemSelectionViewItem.IItem>();
		private List<ItemSelectionViewItem> m_Rows = new List<ItemSelectionViewItem>();

		#endregion

		#region Events

		/// <summary>An item was shown in a row: its index, data and row</summary>
		public event Action<int, ItemSelectionViewItem.IItem, ItemSelectionViewItem> onUpdateItem;

		/// <summary>An item was clicked: its index, object, view item and whether it was a long click</summary>
		public event Action<int, GameObject, ItemSelectionViewItem.Item, bool> onClickItem;

		/// <summary>The center button was clicked</summary>
		public event Action<GameObject> onClickCenterButton;

		/// <summary>A category tab was selected: its index and object</summary>
		public event Action<int, GameObject> onClickCategoryTab;

		/// <summary>A family tab was selected: its index and object</summary>
		public event Action<int, GameObject> onClickFamilyTab;

		/// <summary>The favourite add button was clicked</summary>
		public event Action onAddButton;

		/// <summary>The favourite close button was clicked</summary>
		public event Action onCloseButton;

		#endregion

		#region Properties

		/// <summary>
		/// Categories shown as the category tabs; setting it selects the first category
		/// </summary>
		public IEnumerable<ItemSelectionTabItem.IItem> CategoryDataSource
		{
			get { return m_CategoryDataSource; }
			set
			{
				Initialize();
				m_CategoryDataSource = value;
				if (m_CategoryTab != null)
				{
					m_CategoryTab.DataSource = value;
				}
			}
		}

		/// <summary>
		/// Families shown as the family tabs; setting it selects the first family
		/// </summary>
		public IEnumerable<ItemSelectionTabItem.IItem> FamilyDataSource
		{
			get { return m_FamilyDataSource; }
			set
			{
				Initialize();
				m_FamilyDataSource = value;
				if (m_FamilyTab != null)
				{
					m_FamilyTab.DataSource = value;
				}
			}
		}

		/// <summary>
		/// Items shown in the rows (null: none)
		/// </summary>
		public IEnumerable<ItemSelectionViewItem.IItem> ItemDataSource
		{
			get { return m_ItemDataSource; }
			set
			{
				Initialize();
				m_ItemDataSource = value;
				FillItems();
			}
		}

		/// <summary>Text of the center button</summary>
		public string centerButtonTextString
		{
			get { return m_CenterButtonText != null ? m_CenterButtonText.text : null; }
			set
			{
				if (m_CenterButtonText != null)
				{
					m_CenterButtonText.text = value;
				}
			}
		}

		#endregion

		#region Unity lifecycle

		private void Awake()
		{
			Initialize();
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Fills the rows again from the item data source (after the items' state changed)
		/// </summary>
		public void ItemRefreshContent()
		{
			FillItems();
		}

		/// <summary>
		/// Scrolls the rows so that the row at rowIndex is at the start
		/// </summary>
		public void ItemPosition(int rowIndex)
		{
			if (m_ItemScrollRect == null)
			{
				return;
			}
			int rowCount = m_Rows.Count;
			float position = (rowCount > 1) ? Mathf.Clamp01((float)rowIndex / (rowCount - 1)) : 0f;
			m_ItemScrollRect.horizontalNormalizedPosition = position;
		}

		/// <summary>
		/// Scrolls the rows back to the start
		/// </summary>
		public void ItemResetScrollPosition()
		{
			if (m_ItemScrollRect != null)
			{
				m_ItemScrollRect.horizontalNormalizedPosition = 0f;
			}
		}

		/// <summary>
		/// Shows the favourite add/close buttons
		/// </summary>
		public void OnFavoBotton()
		{
			SetFavoButtonsActive(true);
		}

		/// <summary>
		/// Hides the favourite add/close buttons
		/// </summary>
		public void OffFavoBotton()
		{
			SetFavoButtonsActive(false);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Listens to the tabs and buttons (once)
		/// </summary>
		private void Initialize()
		{
			if (m_Initialized)
			{
				return;
			}
			m_Initialized = true;

			if (m_CategoryTab != null)
			{
				m_CategoryTab.onClickTab += OnCategoryTabClicked;
			}
			if (m_FamilyTab != null)
			{
				m_FamilyTab.onClickTab += OnFamilyTabClicked;
			}
			if (m_CenterButton != null)
			{
				m_CenterButton.onClick.AddListener(OnCenterButtonClicked);
			}
			if (m_AddButton != null)
			{
				m_AddButton.onClick.AddListener(OnAddButtonClicked);
			}
			if (m_CloseButton != null)
			{
				m_CloseButton.onClick.AddListener(OnCloseButtonClicked);
			}
		}

		private Transform itemParent
		{
			get
			{
				if (m_ItemScrollRect != null && m_ItemScrollRect.content != null)
				{
					return m_ItemScrollRect.content;
				}
				if (m_ItemScrollRect != null)
				{
					return m_ItemScrollRect.transform;
				}
				return transform;
			}
		}

		/// <summary>
		/// Makes one row per two items (adding or removing rows), sets each row's top and bottom item
		/// and raises onUpdateItem for each item shown
		/// </summary>
		private void FillItems()
		{
			m_Items = (m_ItemDataSource != null) ? m_ItemDataSource.ToList() : new List<ItemSelectionViewItem.IItem>();
			int rowCount = (m_ItemPrefab != null) ? (m_Items.Count + ITEMS_PER_ROW - 1) / ITEMS_PER_ROW : 0;

			while (m_Rows.Count > rowCount)
			{
				var last = m_Rows[m_Rows.Count - 1];
				m_Rows.RemoveAt(m_Rows.Count - 1);
				if (last != null)
				{
					last.gameObject.SetActive(false);
					Destroy(last.gameObject);
				}
			}
			while (m_Rows.Count < rowCount)
			{
				m_Rows.Add(Instantiate(m_ItemPrefab, itemParent));
			}

			for (int row = 0; row < rowCount; ++row)
			{
				var rowItem = m_Rows[row];
				if (!rowItem.gameObject.activeSelf)
				{
					rowItem.gameObject.SetActive(true);
				}

				int top = row * ITEMS_PER_ROW;
				int bottom = top + 1;
				var topData = m_Items[top];
				var bottomData = (bottom < m_Items.Count) ? m_Items[bottom] : null;

				rowItem.InitTop(topData, top, OnItemClicked);
				rowItem.InitBottom(bottomData, bottom, OnItemClicked);

				if (topData != null && onUpdateItem != null)
				{
					onUpdateItem(top, topData, rowItem);
				}
				if (bottomData != null && onUpdateItem != null)
				{
					onUpdateItem(bottom, bottomData, rowItem);
				}
			}
		}

		private void SetFavoButtonsActive(bool active)
		{
			if (m_AddButton != null)
			{
				m_AddButton.gameObject.SetActive(active);
			}
			if (m_CloseButton != null)
			{
				m_CloseButton.gameObject.SetActive(active);
			}
		}

		private void OnItemClicked(int index, GameObject obj, ItemSelectionViewItem.Item item, bool longClick)
		{
			if (onClickItem != null)
			{
				onClickItem(index, obj, item, longClick);
			}
		}

		private void OnCategoryTabClicked(int index, GameObject obj)
		{
			if (onClickCategoryTab != null)
			{
				onClickCategoryTab(index, obj);
			}
		}

		private void OnFamilyTabClicked(int index, GameObject obj)
		{
			if (onClickFamilyTab != null)
			{
				onClickFamilyTab(index, obj);
			}
		}

		private void OnCenterButtonClicked()
		{
			if (onClickCenterButton != null)
			{
				onClickCenterButton(m_CenterButton.gameObject);
			}
		}

		private void OnAddButtonClicked()
		{
			if (onAddButton != null)
			{
				onAddButton();
			}
		}

		private void OnCloseButtonClicked()
		{
			if (onCloseButton != null)
			{
				onCloseButton();
			}
		}

		#endregion
	}
}
