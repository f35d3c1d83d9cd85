/*
 * Item picker made of two tab strips, for category and family, and a horizontal scroll of rows
 * that each hold a top item and a bottom item. Setting ItemDataSource copies the items into a list
 * and resizes a pool of rows to half the item count, rounded up. Surplus rows are destroyed and
 * existing rows are reused. Each row is then filled and onUpdateItem is raised for each item
 * shown. Tab choices, item clicks and the centre, add and close buttons are forwarded as events,
 * and Initialize wires them once, from Awake or from whichever data setter runs first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GameSystem.UI
{
	using Text = UnityEngine.UI.Text;

	/// <summary>
	/// アイテムの選択 (カテゴリ・ファミリーのタブと、上下2段のアイテム).
	/// </summary>
	public class ItemSelectionView : MonoBehaviour
	{
		#region Constants

		/// <summary>一列のアイテム数 (上と下)</summary>
		private const int ITEMS_PER_ROW = 2;

		#endregion

		#region SerializeField

		/// <summary>カテゴリのタブ</summary>
		[SerializeField]
		private ItemSelectionTab m_CategoryTab = null;

		/// <summary>ファミリーのタブ</summary>
		[SerializeField]
		private ItemSelectionTab m_FamilyTab = null;

		/// <summary>アイテムの列のスクロール</summary>
		[SerializeField]
		private ScrollRect m_ItemScrollRect = null;

		/// <summary>列のプレハブ</summary>
		[SerializeField]
		private ItemSelectionViewItem m_ItemPrefab = null;

		[SerializeField]
		private Button m_CenterButton = null;

		[SerializeField]
		private Text m_CenterButtonText = null;

		/// <summary>お気に入りの追加ボタン</summary>
		[SerializeField]
		private Button m_AddButton = null;

		/// <summary>お気に入りの閉じるボタン</summary>
		[SerializeField]
		private Button m_CloseButton = null;

		#endregion

		#region Fields

		/// <summary>
		/// Makes Initialize add its handlers only once, even though Awake and each data setter call
		/// it.
		/// </summary>
		private bool m_Initialized;
		private IEnumerable<ItemSelectionTabItem.IItem> m_CategoryDataSource;
		private IEnumerable<ItemSelectionTabItem.IItem> m_FamilyDataSource;
		private IEnumerable<ItemSelectionViewItem.IItem> m_ItemDataSource;
		/// <summary>
		/// Snapshot of ItemDataSource taken on each fill; the indexes given to rows and events
		/// refer to this list.
		/// </summary>
		private List<ItemSelectionViewItem.IItem> m_Items = new List<ItemSelectionViewItem.IItem>();
		/// <summary>
		/// Row pool kept between fills; a row's position in this list is its row number.
		/// </summary>
		private List<ItemSelectionViewItem> m_Rows = new List<ItemSelectionViewItem>();

		#endregion

		#region Events

		/// <summary>アイテムを表示した (番号、データ、列)</summary>
		public event Action<int, ItemSelectionViewItem.IItem, ItemSelectionViewItem> onUpdateItem;

		/// <summary>アイテムが押された (番号、オブジェクト、アイテム、長押しか)</summary>
		public event Action<int, GameObject, ItemSelectionViewItem.Item, bool> onClickItem;

		/// <summary>中央ボタンが押された</summary>
		public event Action<GameObject> onClickCenterButton;

		/// <summary>カテゴリのタブが選ばれた</summary>
		public event Action<int, GameObject> onClickCategoryTab;

		/// <summary>ファミリーのタブが選ばれた</summary>
		public event Action<int, GameObject> onClickFamilyTab;

		/// <summary>お気に入りの追加ボタンが押された</summary>
		public event Action onAddButton;

		/// <summary>お気に入りの閉じるボタンが押された</summary>
		public event Action onCloseButton;

		#endregion

		#region Properties

		/// <summary>
		/// カテゴリのタブの項目 (設定すると先頭を選ぶ)
		/// </summary>
		public IEnumerable<ItemSelectionTabItem.IItem> CategoryDataSource
		{
			get { return m_CategoryDataSource; }
			set
			{
				// Must run before the data reaches the tab, because the tab's setter selects the
				// first tab and raises onClickTab at once; without the subscription, that first
				// selection would not reach onClickCategoryTab.
				Initialize();
				m_CategoryDataSource = value;
				if (m_CategoryTab != null)
				{
					m_CategoryTab.DataSource = value;
				}
			}
		}

		/// <summary>
		/// ファミリーのタブの項目 (設定すると先頭を選ぶ)
		/// </summary>
		public IEnumerable<ItemSelectionTabItem.IItem> FamilyDataSource
		{
			get { return m_FamilyDataSource; }
			set
			{
				// Done first for the same reason as the category setter, so the family tab's first
				// automatic selection is forwarded.
				Initialize();
				m_FamilyDataSource = value;
				if (m_FamilyTab != null)
				{
					m_FamilyTab.DataSource = value;
				}
			}
		}

		/// <summary>
		/// 列に並べるアイテム (null: なし)
		/// </summary>
		public IEnumerable<ItemSelectionViewItem.IItem> ItemDataSource
		{
			get { return m_ItemDataSource; }
			set
			{
				Initialize();
				m_ItemDataSource = value;
				// Enumerates the new source at once; null gives zero rows and destroys the
				// existing ones.
				FillItems();
			}
		}

		/// <summary>中央ボタンのテキスト</summary>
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
		/// アイテムの表示を更新する
		/// </summary>
		public void ItemRefreshContent()
		{
			// Enumerates ItemDataSource again, so changes to a live collection appear and
			// onUpdateItem fires again for each item.
			FillItems();
		}

		/// <summary>
		/// rowIndexの列を先頭にスクロール
		/// </summary>
		public void ItemPosition(int rowIndex)
		{
			if (m_ItemScrollRect == null)
			{
				return;
			}
			int rowCount = m_Rows.Count;
			// The position is the row divided by the last row: with 5 rows, rowIndex 2 gives 2/4 =
			// 0.5. Out-of-range values are clamped, and with one row or none the position stays 0.
			float position = (rowCount > 1) ? Mathf.Clamp01((float)rowIndex / (rowCount - 1)) : 0f;
			m_ItemScrollRect.horizontalNormalizedPosition = position;
		}

		/// <summary>
		/// スクロールを先頭に戻す
		/// </summary>
		public void ItemResetScrollPosition()
		{
			if (m_ItemScrollRect != null)
			{
				m_ItemScrollRect.horizontalNormalizedPosition = 0f;
			}
		}

		/// <summary>
		/// お気に入りのボタンを表示
		/// </summary>
		public void OnFavoBotton()
		{
			SetFavoButtonsActive(true);
		}

		/// <summary>
		/// お気に入りのボタンを隠す
		/// </summary>
		public void OffFavoBotton()
		{
			SetFavoButtonsActive(false);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// タブとボタンのイベントを登録 (一度だけ)
		/// </summary>
		private void Initialize()
		{
			if (m_Initialized)
			{
				return;
			}
			// Set before wiring, so any later call returns early.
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
				// Rows go under the scroll's content if it has one, else under the scroll object,
				// else under this object.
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
		/// 2つごとに列を作り、表示したアイテムごとにonUpdateItemを出す
		/// </summary>
		private void FillItems()
		{
			m_Items = (m_ItemDataSource != null) ? m_ItemDataSource.ToList() : new List<ItemSelectionViewItem.IItem>();
			// Division rounded up: 5 items give (5+1)/2 = 3 rows, 4 give 2, 0 give 0. Without a
			// prefab there are no rows.
			int rowCount = (m_ItemPrefab != null) ? (m_Items.Count + ITEMS_PER_ROW - 1) / ITEMS_PER_ROW : 0;

			while (m_Rows.Count > rowCount)
			{
				// Extra rows are removed from the end, so the remaining rows keep their positions.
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
				// New rows are made only when the pool is short; existing rows are reused as they
				// are.
				m_Rows.Add(Instantiate(m_ItemPrefab, itemParent));
			}

			for (int row = 0; row < rowCount; ++row)
			{
				var rowItem = m_Rows[row];
				// Reactivates a row that was hidden before filling it.
				if (!rowItem.gameObject.activeSelf)
				{
					rowItem.gameObject.SetActive(true);
				}

				int top = row * ITEMS_PER_ROW;
				// Item i goes in row i/2, with even indexes on top and odd ones at the bottom:
				// with 5 items, row 2 has top 4 and bottom 5.
				int bottom = top + 1;
				var topData = m_Items[top];
				// With an odd count, the last row's bottom slot gets null together with an index
				// past the end.
				var bottomData = (bottom < m_Items.Count) ? m_Items[bottom] : null;

				rowItem.InitTop(topData, top, OnItemClicked);
				rowItem.InitBottom(bottomData, bottom, OnItemClicked);

				// onUpdateItem is skipped for empty slots, including null entries in the source.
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
				// The add and close buttons are always shown and hidden together.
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
				// Listeners receive the centre button's own GameObject.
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
