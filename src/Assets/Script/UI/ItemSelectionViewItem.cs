/*
 * Shows two selectable item slots, top and bottom, and ties each slot's UI references (Item) to
 * its runtime state and data source (ItemStatus holding an IItem). Awake pairs items[0] and
 * items[1] with the two statuses and hides their badges. InitTop and InitBottom then load data
 * through commonInit. Each frame, Update polls icons that are still loading, showing a loading
 * frame chosen by a shared counter, and reapplies the new and rarity badges. Click handlers run
 * the slot's callback and then refresh its selected frame from the data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace GameSystem.UI
{
	using Text = UnityEngine.UI.Text;
	public class ItemSelectionViewItem : MonoBehaviour
	{
		#region ViewItem
		/// <summary>
		/// 選択肢の表示情報
		/// </summary>
		[System.Serializable]
		public class Item
		{
			/// <summary> Item関連のGameObject</summary>
			public GameObject m_obj;
			/// <summary> 装備品のアイコン表示 </summary>
			public RawImage icon;
			/// <summary> 選択されてるかどうかのフレーム的な</summary>
			public Image selected;
			/// <summary>
			/// Frame toggled by SetUsedFrame; serialized but only reachable through that method.
			/// </summary>
			[SerializeField]
			private GameObject used;
			/// <summary>アイテムが新しいかどうか表示</summary>
			public GameObject m_NewIcon;
			/// <summary>アイテムを持ったてるかどうかの表示</summary>
			public GameObject m_PossesseIcon;
			/// <summary>レアリティ表示</summary>
			public List<GameObject> m_RareIcons = new List<GameObject>();
			/// <summary> アイテム色</summary>
			public Image color;
			/// <summary> 表示の数</summary>
			[SerializeField]
			public Text m_Maxnums;
			/// <summary> クリック・長押しのコールバック</summary>
			public System.Action<int, GameObject, Item, bool> calback;
			public bool m_InfoOn;
			/// <summary>
			/// Back-reference assigned by ItemStatus.Init, so the slot can reach its own status.
			/// </summary>
			public ItemStatus m_Status;
			/// <summary>
			/// Assigned by commonInit and handed back as the first callback argument.
			/// </summary>
			public int index { get; set; }
			/// <summary>
			/// コールバックの実行
			/// </summary>
			/// <param name="item">アイテム</param>
			/// <param name="longflag">長押し判定</param>
			public void Click(Item item, bool longflag)
			{
				// The GameObject passed is the parent of the selected frame. calback is assigned
				// only when commonInit receives non-null data.
				calback(index, selected.transform.parent.gameObject, item, longflag);
			}

			public void InfoOn()
			{
				m_InfoOn = true;
			}

			public void SetUsedFrame(bool flag)
			{
				used.SetActive(flag);
			}

			public void SetIconEnable(bool flag)
			{
				icon.gameObject.SetActive(flag);
			}

			public void SetColorEnable(bool flag)
			{
				color.gameObject.SetActive(flag);
			}

			public void SetMaxnums(int max, int nouse)
			{
				m_Maxnums.gameObject.SetActive(true);
				// Writes the nouse value first, then max, separated by a slash.
				m_Maxnums.text = string.Format("{0:d00}/{1:d00}", nouse, max);
			}
			public void SetText(string intext)
			{
				m_Maxnums.gameObject.SetActive(true);
				m_Maxnums.text = intext;
			}
		}

		public interface IItem
		{
			/// <summary> アイテムのアイコン取得</summary>
			Texture2D GetIcon();
			/// <summary> アイテムのテキスト取得</summary>
			string GetText();
			/// <summary> 有効かどうか</summary>
			bool IsEnable { get; }
			/// <summary>
			/// Read into selected.enabled at init and again after each short click.
			/// </summary>
			bool IsSelected { get; }
			int ColorIndex { get; set; }
			string GetInfo();
			bool LoadRequestFlag { get; set; }
		}
		/// <summary>
		/// Runtime state of one slot: which Item it drives, which IItem it shows, and whether its
		/// icon is still loading.
		/// </summary>
		public class ItemStatus
		{
			/// <summary>
			/// Set when the data had no icon at init; while true, Update keeps calling GetIcon
			/// every frame, and only Clear resets it.
			/// </summary>
			public bool loading;
			public IItem itemData;
			public Item item;
			public bool m_First;
			private bool m_NewFlag;
			/// <summary>
			/// -1 means no rarity badge; Clear restores this value.
			/// </summary>
			private int m_RareNum = -1;
			public bool m_New
			{
				get
				{
					return m_NewFlag;
				}
				// Also drives the new icon; the null checks let the setter run before Init has
				// attached an item.
				set
				{
					m_NewFlag = value;
					if (item != null && item.m_NewIcon != null)
					{
						item.m_NewIcon.SetActive(value);
					}
				}
			}

			public int m_Rare
			{
				get
				{
					return m_RareNum;
				}
				// Only activates the icon at the new index and never hides the others, so
				// commonInit hides them all first. For example, with three rarity icons, 2 shows
				// m_RareIcons[2], while 3 or -1 changes nothing.
				set
				{
					m_RareNum = value;
					if (value >= 0 && value < item.m_RareIcons.Count)
					{
						GameObject obj = item.m_RareIcons[m_Rare];
						if (obj != null)
						{
							obj.SetActive(true);
						}
					}
				}
			}
			// ステータス操作系
			public void Init(Item item)
			{
				this.item = item;
				// Links both ways, so Item.m_Status and ItemStatus.item refer to each other.
				item.m_Status = this;
				Clear();
			}

			public void Clear()
			{
				loading = false;
				itemData = null;

				m_New = false;
				m_Rare = -1;
				m_First = true;
			}
		}
		#endregion

		/// <summary>ロード中アイコン</summary>
		[SerializeField]
		private Texture2D[] loadingIcons;
		/// <summary>アイテムの配列を格納</summary>
		[SerializeField]
		public Item[] items;
		[SerializeField]
		private float m_LongClickTimer;
		/// <summary>
		/// Index into loadingIcons, advanced once per Update and wrapped at its length; with four
		/// icons it runs 0,1,2,3,0. Both slots share it, so they show the same loading frame.
		/// </summary>
		private int count;
		/// <summary>表示に関わるStatusを格納する配列</summary>
		private ItemStatus[] itemStatus = new ItemStatus[2];

		private void Awake()
		{
			for (int i = 0; i < 2; ++i)
			{
				itemStatus[i] = new ItemStatus();
				itemStatus[i].Init(items[i]);

				var item = items[i];
				if (item.m_NewIcon != null)
				{
					item.m_NewIcon.SetActive(false);
				}
				if (item.m_PossesseIcon != null)
				{
					item.m_PossesseIcon.SetActive(false);
				}
				foreach (var i_icon in item.m_RareIcons)
				{
					if (i_icon != null)
					{
						i_icon.SetActive(false);
					}
				}
			}
		}

		private void Start()
		{
		}

		private void Update()
		{
			for (int i = 0; i < itemStatus.Length; ++i)
			{
				var status = itemStatus[i];
				if (status != null)
				{
					if (status.loading)
					{
						// Shows the current loading frame until GetIcon returns a texture; after
						// that, the texture is assigned again every frame.
						if (status.itemData.GetIcon() != null)
						{
							status.item.icon.texture = status.itemData.GetIcon();
						}
						else
						{
							status.item.icon.texture = GetLoadingIcon();
						}
					}
					// Copies the tint of the color Image onto the icon every frame.
					status.item.icon.color = status.item.color.color;

					if (status.item.m_NewIcon != null)
					{
						status.item.m_NewIcon.SetActive(status.m_New);
					}
					if (status.m_Rare >= 0 && status.m_Rare < status.item.m_RareIcons.Count)
					{
						GameObject obj = status.item.m_RareIcons[status.m_Rare];
						if (obj != null)
						{
							obj.SetActive(true);
						}
					}
				}
			}
			count++;
			// Keeps count inside loadingIcons, which GetLoadingIcon needs to be non-empty.
			if (count >= loadingIcons.Length)
			{
				count = 0;
			}
		}

		/// <summary>
		/// Unlike InitBottom, this never toggles m_obj, so the top slot stays active even with null
		/// data.
		/// </summary>
		public void InitTop(IItem itemData, int index, System.Action<int, GameObject, Item, bool> calback)
		{
			commonInit(itemStatus[0], itemData, index, calback);
		}
		public void InitBottom(IItem itemData, int index, System.Action<int, GameObject, Item, bool> calback)
		{
			// The bottom slot's root is shown only when there is data for it.
			if(itemData != null)
			{
				items[1].m_obj.SetActive(true);
			}
			else
			{
				items[1].m_obj.SetActive(false);
			}
			commonInit(itemStatus[1], itemData, index, calback);
		}
		/// <summary>
		/// Resets the status and then binds the new data. With a null itemData it only clears the
		/// texture, leaving the earlier callback and index in place.
		/// </summary>
		private void commonInit(ItemStatus status, IItem itemData, int index, System.Action<int, GameObject, Item, bool> calback)
		{
			status.Clear();
			Item item = status.item;
			if (itemData == null)
			{
				item.icon.texture = null;
				return;
			}

			// Hides the count text; SetMaxnums or SetText shows it again when a caller needs it.
			if (item.m_Maxnums != null)
			{
				item.m_Maxnums.gameObject.SetActive(false);
			}

			if (itemData.GetIcon() != null)
			{
				item.icon.texture = itemData.GetIcon();
				status.itemData = itemData;
			}
			else
			{
				// The icon is not ready yet, so the slot shows a loading frame and Update swaps in
				// the real icon once GetIcon returns one.
				status.loading = true;
				item.icon.texture = GetLoadingIcon();
				status.itemData = itemData;
			}

			// Needed because the m_Rare setter never hides badges; Clear has already set m_Rare to
			// -1.
			foreach (var i_icon in item.m_RareIcons)
			{
				if (i_icon != null)
				{
					i_icon.SetActive(false);
				}
			}

			item.selected.enabled = itemData.IsSelected;
			item.calback = calback;
			item.index = index;
		}

		public void OnLongClickTop()
		{
			itemStatus[0].item.Click(itemStatus[0].item,true);
		}

		public void OnClickTop()
		{
			itemStatus[0].item.Click(itemStatus[0].item, false);
			// Reads IsSelected again after the callback, so a selection change made inside the
			// callback shows at once.
			itemStatus[0].item.selected.enabled = itemStatus[0].itemData.IsSelected;
		}

		public void OnLongClickBottom()
		{
			itemStatus[1].item.Click(itemStatus[1].item,true);
		}
		public void OnClickBottom()
		{
			itemStatus[1].item.Click(itemStatus[1].item, false);
			itemStatus[1].item.selected.enabled = itemStatus[1].itemData.IsSelected;
		}

		public Texture2D GetLoadingIcon()
		{
			return loadingIcons[count];
		}
	}
}
