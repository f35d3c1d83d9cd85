/*
 * Grid page that lists owned avatar parts or furniture, either for the local player or, when
 * OTHER_USER_ID is passed, for another user. Awake reads the page parameters and, for another
 * user, chains three requests whose completion clears m_StartLock. Start waits on that lock,
 * builds a ListUpControl and waits for its callback, then calls Init, which rebuilds avatarList or
 * furnitureList for the current filter and sorts it by category. The grid callbacks read those
 * lists, or the ListUpControl wish lists under WishList, and a click hands the chosen entry and
 * the ListUpControl to ItemDetail.
 */
using Game.Asset;
using static Game.Network.Apis;
using GameSystem.Pattern;
using GameSystem.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Master.Avatar;
using static Proto.AvatarBag.WishList;
using Proto.Room;
using static Proto.AvatarBag.List;
using Proto.User;
using Game.Room;
using Master.Room;
using System;
using static Master.Item.Index;
using Game.Avatar;
using Game.Avatar.Coorde;
using Game.Common;

namespace Game.Page
{
	public class ItemList : PageBehaviour, GridView.IGridView
	{
		/// <summary>
		/// Key into DontDestroyClass.ParamTable; its int value is the user whose items are shown.
		/// </summary>
		public static readonly string OTHER_USER_ID = "OTHER_USER_ID";
		/// <summary>
		/// Key whose ItemType value fixes the list to avatar or room items and hides the type
		/// toggles.
		/// </summary>
		public static readonly string SELECT_MODE_ID = "SELECT_MODE_ID";

		[SerializeField]
		private Text wearingToggleText;

		[SerializeField]
		private GridView gridView;

		[SerializeField]
		private GameObject[]				m_AvatarSW;

		[SerializeField]
		private GameObject[]				m_RoomSW;
		
		[SerializeField]
		private GameObject					m_ToggleGroup;

		private enum FillterType
		{
			Wearing,
			WishList,
			SameList
		}

		/// <summary>
		/// Starts as Wearing, the enum's first member, because fields default to zero.
		/// </summary>
		private FillterType fillterType;
		/// <summary>
		/// Last filter used for each item type, restored when the type toggle switches back to that
		/// type.
		/// </summary>
		private FillterType m_AvatarOldfillterType;
		private FillterType m_RoomOldfillterType;

		// ソート用
		[SerializeField]
		private	CoordeCategoryData			coordeCategoryData;
		
		[SerializeField]
		private RoomCategoryData			roomCategoryData;
		
		private ItemType m_type = ItemType.Avatar;

		/// <summary>
		/// Filled by Init for the Wearing and SameList filters; under WishList it is not rebuilt,
		/// and the grid reads m_ListUp instead.
		/// </summary>
		private List<AvatarInventory> avatarList = new List<AvatarInventory>();
		private List<Proto.Room.FurnitureListData.Inventory> furnitureList = new List<Proto.Room.FurnitureListData.Inventory>();

		//他人のデータ
		private OtherUserData m_OtherUserData;
		private List<AvatarInventory> otherAvatarList;
		private List<Proto.Room.FurnitureListData.Inventory> otherFurnitureList;
		/// <summary>
		/// Zero means the local player's data; any other value selects the other-user branches
		/// throughout the page.
		/// </summary>
		private int otherUserId = 0;


		/// <summary>
		/// Supplies the wish lists and plural lists; it is created in GetListUp and also handed to
		/// ItemDetail on a click.
		/// </summary>
		private ListUpControl m_ListUp;

		//他人のチェックでサーバーが引っ張ってくるまでストップ
		private	bool m_StartLock = false;
		void Awake()
		{
			base.Awake();

			gridView.gridView = this;

			// The shop button is on by default and is turned off in select mode.
			navigationBar.isEnableShopButton = m_EnableShopButton = true;
			if (DontDestroyClass.ParamTable(this).ContainsKey(SELECT_MODE_ID))
			{
				navigationBar.isEnableShopButton = m_EnableShopButton = false;
				// In select mode the type comes from the parameter, the matching switch objects
				// are shown and the type toggles are hidden; a value other than Avatar or Room
				// leaves the objects as they are.
				m_type = DontDestroyClass.ParamTable<ItemType>(this, SELECT_MODE_ID);
				if (m_type == ItemType.Avatar)
				{
					
					foreach (GameObject sw in m_AvatarSW)
					{
						sw.SetActive(true);
					}
					foreach (GameObject sw in m_RoomSW)
					{
						sw.SetActive(false);
					}
					m_ToggleGroup.SetActive(false);

				}
				else if (m_type == ItemType.Room)
				{
					foreach (GameObject sw in m_AvatarSW)
					{
						sw.SetActive(false);
					}
					foreach (GameObject sw in m_RoomSW)
					{
						sw.SetActive(true);
					}
					m_ToggleGroup.SetActive(false);
				}
			}

			m_StartLock = false;
			//他人のデータを引っ張るか
			if (DontDestroyClass.ParamTable(this).ContainsKey(OTHER_USER_ID))
			{
				// Set before the request so that Start waits. It is cleared either on a non-zero
				// status or after the furniture list arrives, so on success both other-user lists
				// are filled before Init runs.
				m_StartLock = true;
				otherUserId = DontDestroyClass.ParamTable<int>(this, OTHER_USER_ID);
				WWWForm arg = new WWWForm();
				arg.AddField("user_id", otherUserId);

				//他人のデータ引っ張ってくる
				WebRequest<OtherUserData>("user/getotherdata.json",arg,
				(result) =>
				{
					// On any other status m_OtherUserData stays null, and Start treats that as a
					// reason to stop.
					if (result.status == 0)
					{
						//他人のデータ
						m_OtherUserData = result;
						// Once the profile has arrived, the avatar list and then the furniture
						// list are fetched in turn.
						AvatarBag.OtherUserList(1, otherUserId, (data) =>
							{
								otherAvatarList = new List<AvatarInventory>(data.data.avatar_inventory);
								Game.Network.Apis.Room.GetOtherFurnitureList(otherUserId,(furnitureListdata)=>
									{
										otherFurnitureList = new List<Proto.Room.FurnitureListData.Inventory>(furnitureListdata.data.furniture_inventory);
										m_StartLock = false;
									});

							});
					}
					else
					{
						m_StartLock = false;
					}

								
				}
				, true
				, true
				);
			}
		}


		IEnumerator Start()
		{
			GameSystem.UI.Loading.StartLoading();

			yield return new WaitUntil(() => m_StartLock == false);

			// The other user's data failed to load, so the loading indicator is closed and Init
			// never runs, which leaves the grid unfilled.
			if (otherUserId != 0 && m_OtherUserData == null)
			{
				GameSystem.UI.Loading.EndLoading();
				yield break;
			}

			yield return GetListUp();

			// Init is reached only after both waits, so the other-user lists and m_ListUp it reads
			// already exist.
			Init();

			GameSystem.UI.Loading.EndLoading();
		}

		/// <summary>
		/// Builds the ListUpControl for the local or the other user and yields until its callback
		/// sets block. Init must not run before this, because the SameList and WishList filters
		/// read its lists.
		/// </summary>
		private IEnumerator GetListUp()
		{
			var block = false;
			if (otherUserId == 0)
			{
				m_ListUp = new ListUpControl(() =>
				{
					block = true;
				});
			}
			else
			{
				m_ListUp = new ListUpControl(otherUserId, () =>
				{
					block = true;
				});
			}

			yield return new WaitUntil(() => block);
		}

		void Update()
		{

		}

		public override void OnStateBack()
		{
			base.OnStateBack();
		}

		public void OnTypeToggleValueChanged(Toggle toggle)
		{
			if (toggle.isOn)
			{
				// The toggle's GameObject name must be an ItemType member name, or Enum.Parse
				// throws.
				var tempType = (ItemType)Enum.Parse(typeof(ItemType), toggle.name);
				if (tempType != m_type)
				{
					m_type = tempType;

					if (m_type == ItemType.Avatar)
					{
						// Switching type restores the filter last used for that type; e.g. leaving
						// Room on SameList and coming back shows SameList again.
						fillterType = m_AvatarOldfillterType;
					}
					else
					{
						fillterType = m_RoomOldfillterType;
					}

					Init();
				}
			}
		}

		public void OnFillterToggleValueChanged(Toggle toggle)
		{
			if (toggle.isOn)
			{
				// As with the type toggles, the toggle name must match a FillterType member.
				var tempFillterType = (FillterType)Enum.Parse(typeof(FillterType), toggle.name);
				if (tempFillterType != fillterType)
				{
					fillterType = tempFillterType;
					Init();
				}
			}
		}

		// カテゴリーソート
		private void SortCategory(ref List<AvatarInventory> list)
		{
			// Rebuilds the list in the order of m_AvatarCalegorySort, with each category's entries
			// sorted by ascending avatar_id. For example, with order [A, B] and entries 5(B),
			// 3(A), 1(B), the result is 3, 1, 5. Entries whose category is missing from the order
			// are dropped, and a category listed twice appears twice.
			List<AvatarInventory> tempList = new List<AvatarInventory>();

			foreach (Game.Avatar.Category cNo in coordeCategoryData.m_AvatarCalegorySort)
			{
				var slotList = new List<AvatarInventory>();
				foreach (var l in list)
				{
					AvatarIndex.Avatar TempAvatar	=		Singleton<Master.Avatar.AvatarIndexMasterData>.Instance[l.avatar_id];
					if( TempAvatar.category_id == (System.Int32)cNo)
					{
						slotList.Add(l);
					}
				}

				slotList.Sort((a, b) => a.avatar_id - b.avatar_id);
				tempList.AddRange(slotList);
			}

			list = tempList;
		}

		// カテゴリーソート
		private void SortCategory(ref List<FurnitureListData.Inventory> list)
		{
			// Same grouping as the avatar overload, using the furniture master's category and
			// furniture_id.
			List<FurnitureListData.Inventory> tempList = new List<FurnitureListData.Inventory>();

			foreach (Game.FurnitureShop.Category cNo in roomCategoryData.m_FurnitureCategorySort)
			{
				var slotList = new List<FurnitureListData.Inventory>();
				foreach (var l in list)
				{
					FurnitureShopIndexData.Furniture TempAvatar	=		Singleton<Master.Room.FurnitureShopIndexMasterData>.Instance[l.furniture_id];
					if( TempAvatar.category_id == (System.Int32)cNo)
					{
						slotList.Add(l);
					}
				}

				slotList.Sort((a, b) => a.furniture_id - b.furniture_id);
				tempList.AddRange(slotList);
			}

			list = tempList;
		}

		private void Init()
		{
			GameSystem.UI.Loading.StartLoading();
			if (m_type == ItemType.Avatar)
			{

				// The first filter toggle's label changes with the type: here it reads as worn,
				// and in the room branch as placed.
				wearingToggleText.text = "着用中";
				if (fillterType == FillterType.Wearing)
				{
					avatarList.Clear();
					if (otherUserId == 0)
					{
						// The local player's current outfit, with Logo-category parts left out.
						foreach (var item  in Singleton<CoordeModel>.Instance.getNowWearList())
						{
							if (Singleton<AvatarIndexMasterData>.Instance[item.avatar_id].category_id
								!= (int)Avatar.Category.Logo)
							{
								avatarList.Add(item);
							}
						}
					}
					else
					{
						// For another user, the first slot of the main outfit is matched by
						// inventory id against that user's avatar list, keeping the first match
						// that is not a Logo part.
						foreach (var item in m_OtherUserData.data.GetMainIdList().slot[0].avatar_code_data)
						{
							foreach (var oitem in  otherAvatarList)
							{
								if (oitem.id == item.id)
								{
									if (Singleton<AvatarIndexMasterData>.Instance[item.avatar_id].category_id
									!= (int)Avatar.Category.Logo)
									{
										avatarList.Add(oitem);
										break;
									}
								}
							}
						}
					}
				}
				else if (fillterType == FillterType.SameList)
				{
					avatarList.Clear();
					foreach (var item in m_ListUp.m_FashionPluralList)
					{
						avatarList.Add(item);
					}
				}


				SortCategory(ref avatarList);
				m_AvatarOldfillterType = fillterType;
			}
			else
			{
				// Inventory source: the room model for the local player, or the list fetched in
				// Awake for another user.
				var list = otherUserId == 0 ? 
					Singleton<RoomServerDataModel>.Instance.furnitureList : otherFurnitureList;

				wearingToggleText.text = "設置中";
				if (fillterType == FillterType.Wearing)
				{
					furnitureList.Clear();
					var codelist = otherUserId == 0 ? Singleton<RoomServerDataModel>.Instance.furnitureCodeList
					:m_OtherUserData.data.GetMainIdRoomList().codeList;
					// Each placed entry takes the first inventory row with the same furniture_id;
					// e.g. two placed pieces with furniture_id 7 both add that one row.
					foreach (var item in codelist)
					{
						foreach (var oitem in list)
						{
							if (oitem.furniture_id == item.furniture_id)
							{
								furnitureList.Add(oitem);
								break;
							}
						}
					}
				}
				else if (fillterType == FillterType.SameList)
				{
					furnitureList.Clear();
					foreach (var item in m_ListUp.m_InteriorPluralList)
					{
						furnitureList.Add(item);
					}
				}
				m_RoomOldfillterType = fillterType;
				SortCategory(ref furnitureList);
			}
			// Redraws through GetItemCount and OnUpdateItem below.
			gridView.Refresh();

			GameSystem.UI.Loading.EndLoading();
		}

		#region GridView.IGridView

		public int GetItemCount()
		{
			// Both branches count the same way: the wish list under WishList, otherwise the list
			// Init built. This count must agree with the indexing in OnUpdateItem and
			// OnItemClicked.
			if (otherUserId == 0)
			{
				if (m_type == ItemType.Avatar)
				{
					return fillterType == FillterType.WishList 
						? m_ListUp.m_FashionWishList.Count 
						: avatarList.Count;
				}
				else
				{
					return fillterType == FillterType.WishList 
						? m_ListUp.m_InteriorWishList.Count 
						: furnitureList.Count;
				}
			} else {
				if (m_type == ItemType.Avatar)
				{
					return fillterType == FillterType.WishList
						? m_ListUp.m_FashionWishList.Count
						: avatarList.Count;
				}
				else
				{
					return fillterType == FillterType.WishList 
						? m_ListUp.m_InteriorWishList.Count 
						: furnitureList.Count;
				}
			}
		}

		public void OnUpdateItem(int index, GridViewItem item)
		{
			int rare = 0;
			if (otherUserId == 0)
			{
				if (m_type == ItemType.Avatar)
				{
					// Wish-list rows carry a master item_id and inventory rows carry an avatar_id;
					// either one is used to load the icon and look up the rarity.
					int id = fillterType == FillterType.WishList 
						? m_ListUp.m_FashionWishList[index].item_id 
						: avatarList[index].avatar_id;
					Singleton<IconLoader>.Instance.LoadAvatarPartsIcon(item.image, id);
					rare = (int)Singleton<AvatarIndexMasterData>.Instance[id].rare;
				}
				else
				{
					int id = fillterType == FillterType.WishList 
						? m_ListUp.m_InteriorWishList[index].item_id 
						: furnitureList[index].furniture_id;
					Singleton<IconLoader>.Instance.LoadRoomIcon(item.image, id);
					rare = (int)Singleton<FurnitureShopIndexMasterData>.Instance[id].rare;
				}
			}
			else
			{
				if (m_type == ItemType.Avatar)
				{
					int id = fillterType == FillterType.WishList 
						? m_ListUp.m_FashionWishList[index].item_id 
						: avatarList[index].avatar_id;
					Singleton<IconLoader>.Instance.LoadAvatarPartsIcon(item.image, id);
					rare = (int)Singleton<AvatarIndexMasterData>.Instance[id].rare;
				}
				else
				{
					int id = fillterType == FillterType.WishList 
						? m_ListUp.m_InteriorWishList[index].item_id 
						: furnitureList[index].furniture_id;
					Singleton<IconLoader>.Instance.LoadRoomIcon(item.image, id);
					rare = (int)Singleton<FurnitureShopIndexMasterData>.Instance[id].rare;
				}
			}
			// Only the indicator whose position equals the rarity is shown; e.g. rare 2 turns on
			// rare[2] and hides the rest. A rarity past the array's end shows none, and null slots
			// are skipped.
			for (int i = 0; i < item.rare.Length; i++)
			{
				if (null != item.rare[i])
				{
					item.rare[i].gameObject.SetActive(i == rare);
				}
			}
		}

		public void OnItemClicked(int index, GridViewItem item, bool isLong)
		{
			ItemDetail.ItemInfo param = new ItemDetail.ItemInfo();
			// Marks the detail page as showing another user's item.
			if (otherUserId != 0)
			{
				param.otheruser = true;
			}
			if (m_type == ItemType.Avatar)
			{
				param.type = ItemType.Avatar;

				if (	fillterType == FillterType.WishList)
				{
					Proto.AvatarBag.WishList.WishListItem wishListItem			= m_ListUp.m_FashionWishList[index];
					Master.Avatar.AvatarIndex.Avatar masterData					= Singleton<AvatarIndexMasterData>.Instance[wishListItem.item_id];
					// A wish-list entry has no inventory row, so id is 0 and item_id comes from
					// the master record.
					param.id													= 0;
					param.item_id												= masterData.id;
					param.mItemData												= wishListItem;
					param.dist_flag												= wishListItem.dist_flag;
					param.gacha_name											= wishListItem.gacha_name;
					param.m_lock												= false;
				}
				else if (fillterType == FillterType.SameList)
				{
					Proto.AvatarBag.List.AvatarInventory avatarInventory		= avatarList[index];
					param.id													= avatarInventory.id;
					param.item_id												= avatarInventory.avatar_id;

					param.mItemData												= avatarInventory;
					param.dist_flag												= avatarInventory.dist_flag;
					param.gacha_name											= avatarInventory.gacha_name;

					// For the local player's owned items, the wish action is turned off; under
					// SameList, the same-item action is also turned on.
					if (otherUserId == 0)
					{
						param.wishActive										= false;
						param.sameActive										= true;
					}
				}
				else
				{
					Proto.AvatarBag.List.AvatarInventory avatarInventory		= avatarList[index];
					param.id													= avatarInventory.id;
					param.item_id												= avatarInventory.avatar_id;

					param.mItemData												= avatarInventory;
					param.dist_flag												= avatarInventory.dist_flag;
					param.gacha_name											= avatarInventory.gacha_name;

					if (otherUserId == 0)
					{
						param.wishActive										= false;
					}
				}
			}
			else
			{
				param.type = ItemType.Room;

				if (fillterType == FillterType.WishList)
				{
					Proto.AvatarBag.WishList.WishListItem wishListItem			= m_ListUp.m_InteriorWishList[index];
					Master.Room.FurnitureShopIndexData.Furniture masterData		= Singleton<FurnitureShopIndexMasterData>.Instance[wishListItem.item_id];
					param.id													= 0;
					param.item_id												= masterData.id;
					param.mItemData												= wishListItem;
					param.dist_flag												= wishListItem.dist_flag;
					param.gacha_name											= wishListItem.gacha_name;
					param.m_lock												= false;
				}
				else if (fillterType == FillterType.SameList)
				{
					Proto.Room.FurnitureListData.Inventory furnitureInventory	= furnitureList[index];
					param.id													= furnitureInventory.id;
					param.item_id												= furnitureInventory.furniture_id;
					param.mItemData												= furnitureInventory;
					param.dist_flag												= furnitureInventory.dist_flag;
					param.gacha_name											= furnitureInventory.gacha_name;

					if (otherUserId == 0)
					{
						param.wishActive										= false;
						param.sameActive										= true;
					}
				}
				else
				{
					Proto.Room.FurnitureListData.Inventory furnitureInventory	= furnitureList[index];
					param.id													= furnitureInventory.id;
					param.item_id												= furnitureInventory.furniture_id;
					param.mItemData												= furnitureInventory;
					param.dist_flag												= furnitureInventory.dist_flag;
					param.gacha_name											= furnitureInventory.gacha_name;

					if (otherUserId == 0)
					{
						param.wishActive										= false;
					}
				}
			}
			// Both values are stored before GotoNext so that the ItemDetail page can read them.
			DontDestroyClass.ParamTable(this, "ITEM_INFO", param);
			DontDestroyClass.ParamTable(this, "LISTUP", m_ListUp);
			GotoNext("ItemDetail");
		}

		#endregion

		// ショップ画面に遷移
		public void OnClickShopButton()
		{
			GotoNext("ShopList");
		}
	}
}
