/*
 * Runs a shop page where the player picks avatar parts or furniture to buy and sees each pick on a
 * live avatar or room preview before the chosen ids go to a purchase page. Awake reads the shop
 * type from the page parameters. Start wires the selection view's events, and Init builds the list
 * of items on sale from master data. A click adds or removes an id in selectDict and m_SelectItem
 * together, then starts a coroutine that changes the preview. Before the page leaves for another
 * page, StockNowItems snapshots what is equipped or placed. OnStateBack then either resets the
 * preview after a purchase or detaches the items that were toggled off, and drops unselected
 * entries. Long taps on placed furniture go through EasyTouch and m_OnLongTapStart, and
 * m_LongTapLock holds until the editor's decide or cancel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GameSystem.Pattern;
using GameSystem.UI;
using GameSystem;
using Game.Avatar;
using Game.Page;
using Game.Room;
using Game.Info;
using Proto.Room;
using HedgehogTeam.EasyTouch;
using Game.Family;

namespace Game.Page
{
	public class ShopItemSelectionViewModel : PageBehaviour
	{
		/// <summary>
		/// Parameter-table keys. Awake reads KEY_SHOP_TYPE as a Type, OnStateBegin runs Init only
		/// when KEY_ITEM_SELECT_RESET is present, and KEY_SHOPCALL is set to true before going to
		/// the Coorde or Room page.
		/// </summary>
		public static string KEY_SHOP_TYPE = "ShopType";
		public static string KEY_ITEM_SELECT_RESET = "ITEM_SELECT_RESET";
		public static string KEY_SHOPCALL = "ShopCall";

		/// <summary>
		/// Avatar_shop and Furniture_shop are entry variants only. Awake turns them into Avatar or
		/// Furniture and hides the navigation bar's shop button, so after Awake the type property
		/// holds Avatar or Furniture and every later branch tests Avatar alone.
		/// </summary>
		public enum Type
		{
			Avatar = 0,
			Furniture,
			Avatar_shop,
			Furniture_shop,
		}

		/// <summary>
		/// Wraps one master record for the list. Only the field that matches type is set by the
		/// constructor and the other stays null, so every accessor must branch on type before it
		/// touches data.
		/// </summary>
		public class ShopItemSelectionViewItem : ItemSelectionViewItem.IItem, Asset.IconLoader.IIconLoaderItem
		{
			public enum Type
			{
				Avatar = 0,
				Furniture,
			}

			public Type type {get; private set;}
			public Master.Avatar.AvatarIndex.Avatar avatarData {get; private set;}
			public Master.Room.FurnitureShopIndexData.Furniture furnitureData {get; private set;}
			/// <summary>
			/// OnUpdateItem sets this after it first asks for the icon, so a row that scrolls back
			/// into view does not ask for the icon again.
			/// </summary>
			public bool LoadRequestFlag { get; set;}
			/// <summary>
			/// True while the item is picked for the preview. It is cleared on deselect, by
			/// OnClickReset and OnClickTakenOff, and when a later avatar pick of the same
			/// category_id replaces it.
			/// </summary>
			public bool m_ViewFlag;

			public ShopItemSelectionViewItem(Master.Avatar.AvatarIndex.Avatar data)
			{
				this.type = Type.Avatar;
				this.avatarData = data;
			}

			public ShopItemSelectionViewItem(Master.Room.FurnitureShopIndexData.Furniture data)
			{
				this.type = Type.Furniture;
				this.furnitureData = data;
			}

			public int id
			{
				get
				{
					if(this.type == Type.Avatar)
					{
						return avatarData.id;
					}
					else
					{
						return(furnitureData.id);
						
					}
				}
			}

			public Texture2D iconTexture
			{
				get
				{
					return icon;
				}
				set
				{
					icon = value;
				}
			}

			public bool IsEnable
			{
				get
				{
					return true;
				}
			}

			public bool IsSelected {get; set;}
			public int ColorIndex { get; set;}

			public Texture2D icon;
			/// <summary>
			/// Furniture code recorded by OnLongTapStart after an edit. AttachRoom passes it, with
			/// its decoId, back to model.AddItem when the item is placed again.
			/// </summary>
			public Proto.Room.FurnitureCodeItem m_code;

			public Texture2D GetIcon()
			{
				if(icon != null)
				{
					return(icon);
				}
				return(null);
			}
			
			/// <summary>
			/// Builds the name, a newline, the price and then the coin string. For example, a price
			/// of 300 gives the name, then "300" followed by Texts.getCoinString().
			/// </summary>
			public string GetText()
			{
				string retstr;
				if(this.type == Type.Avatar)
				{
					retstr = avatarData.name;
				}
				else
				{
					retstr = furnitureData.name;
				}

				var price = (this.type == Type.Avatar ? avatarData.price : furnitureData.price);
				retstr = retstr + "\n" + price.ToString() + Texts.getCoinString();
				return(retstr);
			}

			public string GetInfo()
			{
				var retstr = (this.type == Type.Avatar ? avatarData.description : furnitureData.description);
				
				return(retstr);
			}
		}

		#region Serialize variable

		[SerializeField] Avatar.CoordeCategoryData coordeCategoryData;
		[SerializeField] Room.RoomCategoryData roomCategoryData;
		[SerializeField] ItemSelectionView itemSelectionView;
		[SerializeField] Avatar.AvatarCoordinator coordinator;
		[SerializeField] Room.RoomModel model;
		[SerializeField] GameObject avatarViewRoot;
		[SerializeField] GameObject roomViewRoot;
		[SerializeField] Camera m_TouchUICamera;
		[SerializeField] GameObject mAvatarRoot;
		[SerializeField] GameObject mAvatarImage;
		[SerializeField] GameObject mRoomImage;
		[SerializeField] EditorView m_Editor;
		[SerializeField] RoomItemView mRoomItemVew;
		[SerializeField] DecoItemView mDecoItemVew;
		[SerializeField] Text m_RegistCount;
		[SerializeField] GameObject m_CoordeButtons;
		[SerializeField] GameObject m_RoomButtons;
		[SerializeField] Button m_CoordeCall;
		[SerializeField] Button m_RoomCall;
		[SerializeField] GameObject m_TouchMask;

		#endregion Serialize variable

		#region Public property

		public Type type{get; private set;}

		#endregion Public property

		#region Private variable

		/// <summary>
		/// Avatar coordinate shown in the preview. It stays null until ResetAvatar first builds it
		/// from the current slot, and AttachAvatar and DetouchAvatar assume it is set.
		/// </summary>
		Avatar.CoordeData coordeData = null;
		/// <summary>
		/// Index of the current category tab. Family tab clicks filter within this category.
		/// </summary>
		int categoryIndex = 0;

		/// <summary>
		/// Item from the latest plain click that added a selection. OnClickCancelButton undoes it,
		/// and a deselect clears it.
		/// </summary>
		ShopItemSelectionViewItem m_RemoveItem = null;
		Proto.Room.FurnitureCodeItem[] m_RoomFirstList = null;
		/// <summary>
		/// Set by OnInit when the model raises RecreateItem and cleared by ResetRoom. AttachRoom
		/// waits until it is true before it edits the model.
		/// </summary>
		bool m_ModelInit = false;
		/// <summary>
		/// Multicast delegate that OnEnable builds from the room and deco item views. It is invoked
		/// with ref m_Retdata so a handler can hand back the furniture code it picked.
		/// </summary>
		private RoomItemSelectionViewModel.TapFunc m_OnLongTapStart;
		/// <summary>
		/// True when the page was opened from the coordinate or room page. Awake then disables the
		/// button that leads back to that page.
		/// </summary>
		bool m_callCoordeRoom = false;

		/// <summary>
		/// Snapshots taken by StockNowItems before the page leaves. On return, ReattachItems
		/// matches them against items that were toggled off.
		/// </summary>
		Dictionary<Game.Avatar.Category, Game.Avatar.CoordeData.Info> m_Stock_Coordinates = new Dictionary<Game.Avatar.Category, Game.Avatar.CoordeData.Info>();
		List<Proto.Room.FurnitureCodeItem> m_Stock_FurnitureCode = new List<Proto.Room.FurnitureCodeItem>();

		/// <summary>
		/// itemList holds every item on sale for the current type. displayItemList is the filtered
		/// subset shown in the view, and the view's click indexes refer to it.
		/// </summary>
		List<ShopItemSelectionViewItem> itemList = new List<ShopItemSelectionViewItem>();
		List<ShopItemSelectionViewItem> displayItemList = new List<ShopItemSelectionViewItem>();
		List<Avatar.CoordeCategoryData.CoordeCategory> coordeCategoryList = new List<Avatar.CoordeCategoryData.CoordeCategory>();
		List<Room.RoomCategoryData.RoomCategory> roomCategoryList = new List<Room.RoomCategoryData.RoomCategory>();

		/// <summary>
		/// selectDict and m_SelectItem are kept in step, with one entry per selected id. The
		/// dictionary's count drives the selection cap and the keys are what the purchase page
		/// receives.
		/// </summary>
		Dictionary<int, string> selectDict = new Dictionary<int, string>();
		List<ShopItemSelectionViewItem> m_SelectItem = new List<ShopItemSelectionViewItem>();

		/// <summary>
		/// Set when the purchase page opens. OnStateBack uses it to choose a full preview reset
		/// over ReattachItems, then clears it.
		/// </summary>
		bool m_Purchase = false;

		/// <summary>
		/// Held from a long tap that picks a selected furniture item until the editor's decide or
		/// cancel. While it is held, new long taps and the center button do nothing.
		/// </summary>
		private bool m_LongTapLock = false;
		private Proto.Room.FurnitureCodeItem m_Retdata;
		private ShopItemSelectionViewItem mTouchSelectItem;

		#endregion Private variable

		/// <summary>
		/// For Avatar it copies each category-to-info pair of the preview coordinate, and for
		/// Furniture it copies the model's latest furniture list. Both targets are cleared first,
		/// so Add cannot meet a duplicate key.
		/// </summary>
		void StockNowItems()
		{
			if(type == Type.Avatar)
			{
				m_Stock_Coordinates.Clear();
				foreach(var x in coordeData.coordinates)
				{
					m_Stock_Coordinates.Add(x.Key, x.Value);
				}
			}
			else
			{
				m_Stock_FurnitureCode.Clear();
				m_Stock_FurnitureCode.AddRange(model.GetLatestFurniture());
			}
		}

		#region Unity lifecycle

		void Awake()
		{
			base.Awake();

			// The type must be read before the checks below, which fold the shop variants.
			type = this.ParamTable<Type>(KEY_SHOP_TYPE);
			m_callCoordeRoom = false;
			m_Purchase = false;
			// The key is optional, and when it is absent m_callCoordeRoom stays false.
			if(this.ParamTable().ContainsKey(ShopList.KEY_COORDEROOMCALL) == true)
			{
				m_callCoordeRoom = this.ParamTable<bool>(ShopList.KEY_COORDEROOMCALL);
			}

			if(type == Type.Avatar_shop)
			{
				m_EnableShopButton = false;
				navigationBar.isEnableShopButton = m_EnableShopButton;
				type = Type.Avatar;
				if(m_callCoordeRoom == true)
				{
					m_CoordeCall.interactable = false;
				}
				else
				{
					m_CoordeCall.interactable = true;
				}
			}
			else if(type == Type.Furniture_shop)
			{
				m_EnableShopButton = false;
				navigationBar.isEnableShopButton = m_EnableShopButton;
				type = Type.Furniture;
				if(m_callCoordeRoom == true)
				{
					m_RoomCall.interactable = false;
				}
				else
				{
					m_RoomCall.interactable = true;
				}
			}

			// Clears any touch mask so the page starts accepting input.
			TouchMask(false);
		}

		public override void OnStateBegin()
		{
			base.OnStateBegin();

			// Re-running Init reloads the items on sale and empties the current selection.
			if(this.ParamTable().ContainsKey(KEY_ITEM_SELECT_RESET))
			{
				Init();
			}
		}

		void Start()
		{
			// Handlers are attached once here, before Init fills the view, and Start never
			// detaches them.
			itemSelectionView.onClickItem += OnClickItem;
			itemSelectionView.onUpdateItem += OnUpdateItem;
			itemSelectionView.onClickCenterButton += OnClickCenterButton;
			itemSelectionView.onClickFamilyTab += OnClickFamilyTab;
			itemSelectionView.onClickCategoryTab += OnClickCategoryTab;

			itemSelectionView.centerButtonTextString = "購入";

			Init();
		}

		/// <summary>
		/// Each subscription here is undone in OnDisable. The editor's cancel button gets two
		/// handlers: one undoes the last selection and the other releases the long-tap lock.
		/// </summary>
		void OnEnable()
		{
			EasyTouch.instance.enableUIMode = false;
			m_Editor.onClickCancelButton += OnClickCancelButton;
			// ロングタップするのに必要だからタッチ受け付けさせる設定にする
			EasyTouch.AddCamera(m_TouchUICamera, false);
			EasyTouch.On_LongTapStart += OnLongTapStart;
			m_Editor.OnClickDecisionButtonCallback += OnLongTapEndDecide;
			m_Editor.onClickCancelButton += OnLongTapEndCancel;
			m_OnLongTapStart += mRoomItemVew.OnLongTapStart;
			m_OnLongTapStart += mDecoItemVew.OnLongTapStart;
		}

		void OnDisable()
		{
			m_Editor.onClickCancelButton -= OnClickCancelButton;
			EasyTouch.RemoveCamera(m_TouchUICamera);
			EasyTouch.On_LongTapStart -= OnLongTapStart;
			m_Editor.OnClickDecisionButtonCallback -= OnLongTapEndDecide;
			m_Editor.onClickCancelButton -= OnLongTapEndCancel;
			m_OnLongTapStart -= mRoomItemVew.OnLongTapStart;
			m_OnLongTapStart -= mDecoItemVew.OnLongTapStart;
			EasyTouch.instance.enableUIMode = true;
		}

		/// <summary>
		/// OnStateEnd removed the touch camera and restored UI mode, so both are set again on
		/// return. After a purchase the preview is rebuilt from saved data. Otherwise only items
		/// the other page toggled off are detached, and RemoveUnselectItem then drops them from the
		/// selection.
		/// </summary>
		public override void OnStateBack()
		{
			// ロングタップしているかもしれないから設定する
			EasyTouch.instance.enableUIMode = false;
			EasyTouch.AddCamera(m_TouchUICamera, false);
			if((m_Purchase == true))
			{
				if(type == Type.Avatar)
				{
					ResetAvatar();
				}
				else
				{
					ResetRoom();
				}
			}
			else
			{
				ReattachItems();
			}
			RemoveUnselectItem();

			m_RegistCount.text = m_SelectItem.Count.ToString();
			m_Purchase = false;
		}

		/// <summary>
		/// Undoes the touch settings from OnEnable and OnStateBack while another page is active.
		/// </summary>
		public override void OnStateEnd()
		{
			EasyTouch.instance.enableUIMode = true;
			EasyTouch.RemoveCamera(m_TouchUICamera);
		}

		protected override void Hide()
		{
			if(mAvatarRoot != null)
			{
				mAvatarRoot.SetActive(false);
			}
			base.Hide();
		}

		void Update()
		{
			// 購入画面ではタッチ受け付けないようにしておく
			EasyTouch.instance.enableUIMode = false;
		}
		
		#endregion	// Unity lifecycle
		
		#region Private method

		/// <summary>
		/// Keeps items whose category_id appears in the chosen family's category list. For example,
		/// if the family lists categories 3 and 5, an item with category_id 5 is shown and one with
		/// 4 is not. IsSelected is then restored from selectDict, so a pick survives tab switches.
		/// An index outside the lists throws.
		/// </summary>
		void UpdateItemSelectionView(int categoryIndex, int famiryIndex)
		{
			if(type == Type.Avatar)
			{
				displayItemList = itemList
					.Where(item => 
				       coordeCategoryList[categoryIndex].family[famiryIndex].categorys.Any(category => (int)category == item.avatarData.category_id))
						.ToList()
						;
			}
			else
			{
				displayItemList = itemList
					.Where (item =>
				    	roomCategoryList[categoryIndex].family[famiryIndex].category.Any(category => (int)category == item.furnitureData.category_id))
							.ToList();
			}

			for(int i = 0; i < displayItemList.Count; i++)
			{
				ShopItemSelectionViewItem item = displayItemList[i];
				item.IsSelected = selectDict.ContainsKey(item.id);
			}

			itemSelectionView.ItemDataSource = displayItemList;

		}

		/// <summary>
		/// Only the family tabs change here. The item list is not filtered again until a family tab
		/// is clicked.
		/// </summary>
		void UpdateFamilyTab(int categoryIndex)
		{
			if(type == Type.Avatar)
			{
				itemSelectionView.FamilyDataSource = coordeCategoryList[categoryIndex].family;
			}	
			else
			{
				itemSelectionView.FamilyDataSource = roomCategoryList[categoryIndex].family;
			}

		}
	
		#endregion	// Private method

		#region Public method

		/// <summary>
		/// Empties the selection, then builds the list for the current type. An item is on sale
		/// only when shop_flag is 1 and the current time lies strictly between publish_start and
		/// publish_end. It then shows the current category with family 0 and resets the preview.
		/// </summary>
		public void Init()
		{
			selectDict.Clear();
			m_SelectItem.Clear();

			if(type == Type.Avatar)
			{
				m_CoordeButtons.SetActive(true);
				m_RoomButtons.SetActive(false);
				coordeCategoryList = coordeCategoryData.categoryList;
				
				itemSelectionView.CategoryDataSource = coordeCategoryList;

				itemList = Singleton<Master.Avatar.AvatarIndexMasterData>.Instance.avatarArray
					.Where(item => item.shop_flag == 1
					       && item.publish_start < DateTime.Now
					       && DateTime.Now < item.publish_end
					)
					.Select(item => new ShopItemSelectionViewItem(item))
							.ToList()
							;
			}
			else
			{
				m_CoordeButtons.SetActive(false);
				m_RoomButtons.SetActive(true);
				roomCategoryList = roomCategoryData.categoryList;

				itemSelectionView.CategoryDataSource = roomCategoryList;

				// OnInit sets m_ModelInit once the room model has rebuilt its items. Each Init
				// call adds the handler once more.
				model.RecreateItem += OnInit;

				itemList = Singleton<Master.Room.FurnitureShopIndexMasterData>.Instance.furnitureArray
					.Where(item => item.shop_flag == 1
					       && item.publish_start < DateTime.Now
					       && DateTime.Now < item.publish_end
					)
						.Select (item => new ShopItemSelectionViewItem (item))
							.ToList();
			}

			UpdateItemSelectionView(categoryIndex, 0);		
			m_RegistCount.text = m_SelectItem.Count.ToString();
			ViewReset();
		}

		/// <summary>
		/// Sets the title, switches the view roots and images to the current type, and rebuilds the
		/// preview from the player's current avatar slot or room data.
		/// </summary>
		void ViewReset()
		{
			if(type == Type.Avatar)
			{
				this.navigationBar.NewSetTitle(Texts.get(Texts.Category.SceneTitle, Texts.Family.Scene, 4), 4);

				ResetAvatar();

				this.avatarViewRoot.gameObject.SetActive(true);
				this.roomViewRoot.gameObject.SetActive(false);
				if(mAvatarImage != null)
				{
					mAvatarImage.SetActive(true);
				}
				if(mRoomImage != null)
				{
					mRoomImage.SetActive(false);
				}
			}
			else
			{
				this.navigationBar.NewSetTitle(Texts.get(Texts.Category.SceneTitle, Texts.Family.Scene, 5), 5);
				this.avatarViewRoot.gameObject.SetActive(false);
				this.roomViewRoot.gameObject.SetActive(true);
				if(mAvatarImage != null)
				{
					mAvatarImage.SetActive(false);
				}
				if(mRoomImage != null)
				{
					mRoomImage.SetActive(true);
				}

				m_RoomFirstList = Game.Room.RoomServerDataModel.Instance.furnitureCodeList;

				ResetRoom();
			}
		}

		void OnInit()
		{
			m_ModelInit = true;
		}
		
		/// <summary>
		/// Called as rows are refreshed. It finds the UI slot whose index matches, requests the
		/// icon once, writes rarity and price, and toggles the owned icon. The "#######" format
		/// prints no digits for a price of 0, while 1500 prints "1500". The slot lookup may find
		/// nothing, so every write to the slot is guarded.
		/// </summary>
		void OnUpdateItem(int index, ItemSelectionViewItem.IItem item, ItemSelectionViewItem inthis)
		{
			if(item == null)
			{
				return;
			}

			var shopItem = item as ShopItemSelectionViewItem;

			ItemSelectionViewItem.Item uitem = null;

			foreach(var r in inthis.items)
			{
				if(r.index == index)
				{
					uitem = r;
					break;
				}
			}

			bool possesseflag = false;

			if(type == Type.Avatar)
			{
				if(item.LoadRequestFlag == false)
				{
					Singleton<Game.Asset.IconLoader>.Instance.LoadAvatarPartsIcon(shopItem, shopItem.id);
					item.LoadRequestFlag = true;
				}
				if(uitem != null)
				{
					uitem.m_Status.m_Rare = (int)shopItem.avatarData.rare;
					uitem.SetText(shopItem.avatarData.price.ToString("#######"));
				}
				possesseflag = CheckPossesseAvatar(shopItem.avatarData.id);
			}
			else
			{
				if(item.LoadRequestFlag == false)
				{
					Singleton<Game.Asset.IconLoader>.Instance.LoadRoomIcon(shopItem, shopItem.id);
					item.LoadRequestFlag = true;
				}
				if(uitem != null)
				{
					uitem.m_Status.m_Rare = (int)shopItem.furnitureData.rare;
					uitem.SetText(shopItem.furnitureData.price.ToString("#######"));
				}
				possesseflag = CheckPossessefurniture(shopItem.furnitureData.id);
			}

			if(possesseflag == true)
			{
				if(uitem != null)
				{
					uitem.m_PossesseIcon.SetActive(true);
				}
			}
			else
			{
				if(uitem != null)
				{
					uitem.m_PossesseIcon.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Linear scan of the player's avatar list, which returns true at the first matching
		/// avatar_id.
		/// </summary>
		bool CheckPossesseAvatar(int id)
		{
			foreach(var item in Game.Avatar.Coorde.CoordeModel.Instance.avatarList)
			{
				if(item.avatar_id == id)
				{
					return(true);
				}
			}
			return(false);
		}

		/// <summary>
		/// Same scan over the server's furniture list, matched on furniture_id.
		/// </summary>
		bool CheckPossessefurniture(int id)
		{
			foreach(var item in Game.Room.RoomServerDataModel.Instance.furnitureList)
			{
				if(item.furniture_id == id)
				{
					return(true);
				}
			}
			return(false);
		}

		void OnClickItem(int index, GameObject obj, ItemSelectionViewItem.Item uiitem, bool lf)
		{
			// A long click opens the detail page and does not toggle the item.
			if(lf == true)
			{
				OnLongClickItem(index, obj, uiitem);
				return;
			}
			// Once 21 ids are selected, picking a new id opens a dialog. An already selected id
			// can still be toggled off.
			if(this.selectDict.Count >= 21 && this.selectDict.ContainsKey(displayItemList[index].id) == false)
			{
				SingletonMonoBehaviour<GameSystem.UI.PopupManager>.Instance.OpenOKDialogBox(Texts.get(Texts.Category.Shop, Texts.Family.Dialog, 8), null);
				return;
			}

			var item =  displayItemList[index];
 			this.m_RemoveItem = item;

			uiitem.m_InfoOn = true;

			if(this.selectDict.ContainsKey(item.id) == false)
			{
				this.selectDict.Add(item.id, item.id.ToString());
				item.IsSelected = true;
				item.m_ViewFlag = true;

				// A new avatar pick replaces earlier picks in the same category on the preview, so
				// their view flags are cleared. The earlier picks stay in the selection.
				if(type == Type.Avatar)
				{
					foreach(var avatar in this.m_SelectItem)
					{
						if(avatar.avatarData.category_id == item.avatarData.category_id)
						{
							avatar.m_ViewFlag = false;
						}
					}
					this.m_SelectItem.Add(item);
					UpdateAvatar(item.avatarData, true);
				}
				else
				{
					this.m_SelectItem.Add(item);
					// A new furniture pick is added with editflag false.
					UpdateRoom(item, true, false);
				}
			}
			else
			{
				this.RemoveSelectItem(item);
				this.m_RemoveItem = null;
				if(type == Type.Avatar)
				{
					UpdateAvatar(item.avatarData, false);
				}
				else
				{
					UpdateRoom(item, false, true);
				}
				item.IsSelected = false;
				item.m_ViewFlag = false;
				uiitem.m_InfoOn = false;
			}

			this.m_RegistCount.text = m_SelectItem.Count.ToString();
		}

		void OnClickCategoryTab(int index, GameObject obj)
		{
			this.categoryIndex = index;
			UpdateFamilyTab(this.categoryIndex);
		}

		void OnClickFamilyTab(int index, GameObject obj)
		{
			UpdateItemSelectionView(this.categoryIndex, index);
		}

		/// <summary>
		/// Does nothing during a long-tap edit. The purchase page receives the type as a bool (true
		/// for avatar), the selected ids and this instance. The snapshot and m_Purchase set here
		/// are what let OnStateBack restore the preview.
		/// </summary>
		public void OnClickCenterButton(GameObject obj)
		{
			if(m_LongTapLock == true)
			{
				return;
			}
			if(this.selectDict.Keys.Count > 0)
			{
				this.ParamTable(ShopPurchaseList.KEY_SHOP_TYPE, this.type == Type.Avatar);
				this.ParamTable(ShopPurchaseList.KEY_SELECT_LIST, this.selectDict.Keys.ToList());
				this.ParamTable(ShopPurchaseList.KEY_SELECT_LIST_DATA, this);
				StockNowItems();
				m_Purchase = true;
				GotoNext("ShopPurchaseList", false);
			}
			else
			{
				SingletonMonoBehaviour<GameSystem.UI.PopupManager>.Instance.OpenOKDialogBox(Texts.get(Texts.Category.Shop, Texts.Family.Dialog, 4), null);
			}
		}

		/// <summary>
		/// Undoes the most recent plain-click pick by removing it from the selection and from the
		/// room preview, then refreshes the list and count.
		/// </summary>
		void OnClickCancelButton(GameObject gameobject)
		{
			if(this.m_RemoveItem != null)
			{
				RemoveSelectItem(this.m_RemoveItem);
				UpdateRoom(this.m_RemoveItem, false, true);
				this.m_RemoveItem = null;
				this.itemSelectionView.ItemRefreshContent();

				m_RegistCount.text = m_SelectItem.Count.ToString();
			}	
		}

		/// <summary>
		/// Detaches every part of the current coordinate. With reattach, it rebuilds the coordinate
		/// from the current avatar slot and clears the touch mask when the attach finishes. Without
		/// reattach, it clears the mask at once and the caller supplies the new coordinate.
		/// </summary>
		void ResetAvatar(bool reattach = true)
		{
			if(coordeData != null)
			{
				foreach(var pair in coordeData.coordinates)
				{
					Game.Avatar.CoordeData.Info info = pair.Value;
					coordinator.DetouchAvatarItem(info.data);
				}
			}
			
			if(reattach == true)
			{
				var avatarcode = GameSystem.Pattern.Singleton<Game.Avatar.Coorde.CoordeModel>.Instance.GetNowSlot.avatar_code_data;

				coordeData = Game.Avatar.CoordeData.Create(avatarcode);

				coordinator.AttachCoorde(coordeData, ()=>
				                         {
					TouchMask(false);
				});
			}
			else
			{
				TouchMask(false);
			}
		}

		void UpdateAvatar(Master.Avatar.AvatarIndex.Avatar avatar, bool isAttach)
		{
			StartCoroutine(AttachAvatar(avatar, isAttach));
		}

		/// <summary>
		/// Asks coordeData which parts clash with this avatar's category and prefab, waits for the
		/// answer, then detaches those parts from the preview.
		/// </summary>
		IEnumerator DetouchAvatar(Master.Avatar.AvatarIndex.Avatar avatar)
		{
			List<Game.Avatar.CoordeData.Info> detouchlist = null;
			bool block = false;

			coordeData.GetDetouchAvatarList(avatar.category_id, avatar.prefab_name, (list)=>
			                                {
				detouchlist = list;
				block = true;
			});

			yield return new WaitUntil(()=>
			                           {
				return(block);
			});

			foreach(var  info in detouchlist)
			{
				coordinator.DetouchAvatarItem(info.data);
			}
		}
		
		/// <summary>
		/// Waits for the clash list, then the attach callback detaches the clashing parts and
		/// attaches the new one, resetting hair and eyebrow color to index 0. Setting detouchlist
		/// to null inside the callback is what ends the final WaitWhile. When isAttach is false,
		/// the list is dropped and the coroutine ends without changing the preview.
		/// </summary>
		IEnumerator AttachAvatar(Master.Avatar.AvatarIndex.Avatar avatar, bool isAttach)
		{
			List<Game.Avatar.CoordeData.Info> detouchlist = null;
			bool block = false;

			coordeData.GetDetouchAvatarList(avatar.category_id, avatar.prefab_name, (list)=>
			                                {
				detouchlist = list;
				block = true;
			});

			yield return new WaitUntil(()=>
			                           {
				return(block);
			});

			if(isAttach == true)
			{
				coordeData.AttachAvatarItem(avatar.category_id, 0, avatar.id, avatar.prefab_name, 0,(data)=>
				                            {
					foreach(var  info in detouchlist)
					{
						coordinator.DetouchAvatarItem(info.data);
					}
					detouchlist = null;
					coordinator.AttachAvatarItem(data, true);

					Avatar.Category category = (Avatar.Category)avatar.category_id;

					if(category == Avatar.Category._15_hair || category == Avatar.Category._14_eyebrow)
					{
						coordinator.ChangeColor(0, category);
					}
				});
			}
			else
			{
				detouchlist = null;
			}

			yield return new WaitWhile(()=>
			                           {
				return(detouchlist != null);
			});
		}

		/// <summary>
		/// RecreateCallback unsubscribes itself and clears the touch mask once the model rebuilds
		/// from data set 0.
		/// </summary>
		void ResetRoom()
		{
			model.RecreateItem += RecreateCallback;
			model.ChangeData(0);
			m_ModelInit = false;
		}

		void UpdateRoom(ShopItemSelectionViewItem item, bool isAttach, bool editflag = true)
		{
			StartCoroutine(AttachRoom(item, isAttach, editflag));
		}

		/// <summary>
		/// Waits until the room model reports it has rebuilt, then either adds the furniture and
		/// waits for AddItem's callback or removes it at once. decoid is 0 unless an earlier edit
		/// left a code.
		/// </summary>
		IEnumerator AttachRoom(ShopItemSelectionViewItem item, bool isAttach, bool editflag = true)
		{
			yield return new WaitWhile(()=>{ return(!m_ModelInit); });

			bool retnext = false;

			var furniture = item.furnitureData;
			var oldcode = item.m_code;

			int decoid = 0;
			if(oldcode != null)
			{
				decoid = oldcode.decoId;
			}
			if(isAttach == true)
			{
				model.AddItem (furniture.id, furniture, (code)=>
				               {
					retnext = true;
				}, false, editflag, oldcode, decoid);
			
				yield return new WaitWhile(()=>
				                           {
					return(retnext != true);
				});
			}
			else
			{
				model.RemoveItem ( furniture.id, furniture);
			}
			this.mRoomItemVew.AllResetUseFlag();

		}

		void RemoveSelectItem(ShopItemSelectionViewItem item)
		{
			// First throws if the id is not in m_SelectItem, so callers must pass a selected item.
			var old = this.m_SelectItem.First(s => s.id == item.id);
			old.IsSelected = false;
			this.m_SelectItem.Remove(old);
			this.selectDict.Remove (item.id);
		}

		/// <summary>
		/// Only flips the flag. The entry is removed later by RemoveUnselectItem, which OnStateBack
		/// runs on return.
		/// </summary>
		public void ToggleItem(int id, bool toggle)
		{
			var old = this.m_SelectItem.First(item => item.id == id);
			old.IsSelected = toggle;
		}

		/// <summary>
		/// Marks every pick as unselected but keeps the entries, so RemoveUnselectItem can find
		/// them later.
		/// </summary>
		public void RemoveAllSelectItem()
		{
			foreach(var item in this.m_SelectItem)
			{
				item.IsSelected = false;
			}
		}

		/// <summary>
		/// Detaches from the preview each snapshot item that matches a selection entry now marked
		/// unselected. Avatar entries match on avatar id, and furniture entries match on the code
		/// item's id.
		/// </summary>
		public void ReattachItems()
		{
			if(type == Type.Avatar)
			{
				// 装着していたアイテムで購入してないものをDetouchする
				foreach(var item in this.m_Stock_Coordinates)
				{
					var avatarmaster = Singleton<Master.Avatar.AvatarIndexMasterData>.Instance[item.Value.avatarId];
					var orgavatar = new ShopItemSelectionViewItem(avatarmaster);

					foreach(var purchaselist in this.m_SelectItem)
					{
						if(purchaselist.IsSelected == false && purchaselist.id == avatarmaster.id)
						{
							StartCoroutine(DetouchAvatar(avatarmaster));
							break;
						}
					}
				}

			}
			else
			{
				foreach(var item in this.m_Stock_FurnitureCode)
				{
					var furniturehaster = Singleton<Master.Room.FurnitureShopIndexMasterData>.Instance[item.furniture_id];
					foreach(var purchaselist in this.m_SelectItem)
					{
						if(purchaselist.IsSelected == false && purchaselist.id == item.id)
						{
							model.RemoveItem(item.furniture_id, furniturehaster);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Collects first and removes afterwards, because removing from m_SelectItem during its own
		/// foreach would throw.
		/// </summary>
		public void RemoveUnselectItem(bool reattach = true)
		{
			List<ShopItemSelectionViewItem> removeitems = new List<ShopItemSelectionViewItem>();
			foreach(var p in this.m_SelectItem)
			{
				if(p.IsSelected != true)
				{
					removeitems.Add(p);
					continue;
				}
			}

			foreach(var p in removeitems)
			{
				this.m_SelectItem.Remove(p);
				this.selectDict.Remove (p.id);
			}
			itemSelectionView.ItemRefreshContent();
		}

		/// <summary>
		/// Unselects and removes every pick, then rebuilds the preview from saved data.
		/// </summary>
		public void ResetSelectItems()
		{
			foreach(var p in this.m_SelectItem)
			{
				p.IsSelected = false;
			}
			this.RemoveUnselectItem();

			if(this.type == Type.Avatar)
			{
				ResetAvatar();
			}
			else
			{
				ResetRoom ();
			}
			itemSelectionView.ItemRefreshContent();

		}

		public void Back()
		{
			GotoBack ();
		}

		/// <summary>
		/// Only furniture already in the model whose id matches a selected item takes part. When a
		/// handler returns such a code, it takes the stored item and, for deco, its position, scale
		/// and inverse, then replaces it in the model and records the code on the shop item. It
		/// returns with the lock held. In every other case the lock is released at the end.
		/// </summary>
		private void OnLongTapStart(Gesture gesture)
		{
			if(m_LongTapLock == true)
			{
				return;
			}
			this.m_LongTapLock = true;
			m_Retdata = null;
			mTouchSelectItem = null;
			var old = model.GetLatestFurniture();
			List<Proto.Room.FurnitureCodeItem> newlist = new List<FurnitureCodeItem>();
			foreach(var x in m_SelectItem)
			{
				foreach(var y in old)
				{
					if((x.id == y.id))
					{
						newlist.Add(y);
						break;
					}
				}
			}

			old = newlist.ToArray();

			m_OnLongTapStart(gesture, model, ref m_Retdata);

			if(m_Retdata != null)
			{
				for(int i = 0; i < old.Length; i++)
				{
					if(old[i].id == m_Retdata.id)
					{
						m_Retdata.m_Item = old[i].m_Item;
						m_Retdata.m_Item.code.StockOld();
						if(old[i].m_Item.kind == Game.FurnitureShop.Kind.Deco)
						{
							m_Retdata.x = old[i].x;
							m_Retdata.y = old[i].y;
							m_Retdata.scale = old[i].scale;
							m_Retdata.inverse = old[i].inverse;
						}
						model.RemoveAndAddItem(m_Retdata);
						foreach (var x in m_SelectItem)
						{
							if(m_Retdata.id == x.id)
							{
								mTouchSelectItem = x;
								x.m_code = m_Retdata.m_Item.code;
								break;
							}
						}
						return;
					}
				}
			}
			m_LongTapLock = false;
		}

		/// <summary>
		/// The lock is released only when retcode is true, so a refused decision keeps the edit
		/// open.
		/// </summary>
		private void OnLongTapEndDecide(GameObject inobj, ref bool retcode)
		{
			if(retcode == true)
			{
				m_LongTapLock = false;
				mRoomItemVew.AllResetUseFlag();
			}
		}

		private void OnLongTapEndCancel(GameObject inobj)
		{
			m_LongTapLock = false;
			mRoomItemVew.AllResetUseFlag();
		}
		
		/// <summary>
		/// While a long-tap edit is open, a tap acts as the editor's decision button.
		/// </summary>
		private void OnTapEditEnd(Gesture gesture)
		{
			if(this.m_LongTapLock == true)
			{
				m_Editor.OnClickDecisionButton();
			}
		}

		/// <summary>
		/// Opens the item list in avatar or room mode, after snapshotting the preview so
		/// OnStateBack can compare against it.
		/// </summary>
		public void OnClickItemList()
		{
			if(this.type == Type.Avatar)
			{
				this.ParamTable(ItemList.SELECT_MODE_ID, ItemType.Avatar);
			}
			else
			{
				this.ParamTable(ItemList.SELECT_MODE_ID, ItemType.Room);
			}
			StockNowItems();
			GotoNext("ItemList", false);
		}

		/// <summary>
		/// When TouchMask(true) returns true, nothing else happens. Otherwise the mask stays on
		/// until the reset's completion callback turns it off.
		/// </summary>
		public void OnClickReset()
		{
			if(TouchMask(true) == true)
			{
				return;
			}
			foreach(var x in m_SelectItem)
			{
				x.m_ViewFlag = false;
			}

			if(this.type == Type.Avatar)
			{
				ResetAvatar();
			}
			else
			{
				ResetRoom ();
			}
		}

		/// <summary>
		/// For avatars, it detaches everything and keeps only the slot parts whose master category
		/// is in m_AvatarTakenOffCalegory. For example, a slot with five parts, two of them in
		/// listed categories, becomes a two-part coordinate. The array grows by one for each kept
		/// part. For rooms, TakenOffData(0) runs and RecreateCallback clears the mask.
		/// </summary>
		public void OnClickTakenOff()
		{
			if(TouchMask(true) == true)
			{
				return;
			}
			
			foreach(var x in m_SelectItem)
			{
				x.m_ViewFlag = false;
			}

			if(type == Type.Avatar)
			{
				ResetAvatar(false);

				coordeData.coordinates.Clear();

				var old = GameSystem.Pattern.Singleton<Game.Avatar.Coorde.CoordeModel>.Instance.GetNowSlot.avatar_code_data;
				var newlist = new Proto.User.AvatarCode[0];
				foreach(var item in old)
				{
					var master = GameSystem.Pattern.Singleton<Master.Avatar.AvatarIndexMasterData>.Instance[item.avatar_id];
					foreach(var c in this.coordeCategoryData.m_AvatarTakenOffCalegory)
					{
						if((int)c == master.category_id)
						{
							System.Array.Resize(ref newlist, newlist.Length + 1);
							newlist[newlist.Length - 1] = item;
						}
					}
				}
				coordeData = Game.Avatar.CoordeData.Create(newlist);

				coordinator.AttachCoorde(coordeData, ()=>
				                         {
					TouchMask(false);
				});
			}
			else
			{
				this.model.RecreateItem += RecreateCallback;
				model.TakenOffData(0);
			}
		}

		/// <summary>
		/// One-shot handler that unsubscribes itself so later model rebuilds do not touch the mask.
		/// </summary>
		private void RecreateCallback()
		{
			this.model.RecreateItem -= RecreateCallback;

			TouchMask(false);
		}

		/// <summary>
		/// Builds the detail-page info. id is the item id for avatars and stays -1 for furniture,
		/// and the shop item itself is passed along. The preview is snapshotted before the page
		/// leaves.
		/// </summary>
		void OnLongClickItem(int index, GameObject obj, ItemSelectionViewItem.Item uiitem)
		{
			var item =  displayItemList[index];
			ItemDetail.ItemInfo iteminfo = new ItemDetail.ItemInfo();
			iteminfo.id = -1;
			if(type == Type.Avatar)
			{
				iteminfo.type = ItemType.Avatar;
				iteminfo.item_id = item.avatarData.id;
				iteminfo.id = item.id;
			}
			else
			{
				iteminfo.type = ItemType.Room;
				iteminfo.item_id = item.furnitureData.id;
			}

			iteminfo.wishActive = true;
			iteminfo.sameActive = false;
			iteminfo.m_lock = false;
			iteminfo.mItemData = null;
			iteminfo.m_ShopItem = item;
			
			iteminfo.dist_flag = 1;

			this.ParamTable("ITEM_INFO", iteminfo);

			StockNowItems();

			GotoNext("ItemDetail", false);
	   }

		/// <summary>
		/// Unselects every pick without removing it and rebuilds the preview from saved data.
		/// </summary>
		public void OnClickCartReset()
		{
			RemoveAllSelectItem();
			if(this.type == Type.Avatar)
			{
				ResetAvatar();
			}
			else
			{
				ResetRoom ();
			}
		}

		/// <summary>
		/// Marks the call as coming from the shop and snapshots the preview before opening the
		/// coordinate page.
		/// </summary>
		public void OnClickCoorde()
		{
			this.ParamTable(KEY_SHOPCALL, true);
			StockNowItems();
			GotoNext("Coorde", false);
		}

		public void OnClickRoom()
		{
			this.ParamTable(KEY_SHOPCALL, true);
			StockNowItems();
			GotoNext("Room", false);
		}

		/// <summary>
		/// Passes the flag to GameManager and returns its result unchanged. OnClickReset and
		/// OnClickTakenOff stop when it returns true.
		/// </summary>
		public bool TouchMask(bool onoffflag)
		{
			return(GameManager.Instance.TouchMask(onoffflag));
		}


		#endregion	// Public method
	}
}
