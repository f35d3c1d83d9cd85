/*
 * Holds what the room shows, sorted by kind: lists for furniture, deco and frames, one house item
 * per category, and one pet. Build copies a furniture code array, drops unknown furniture and
 * walls, creates each item through a callback, and fills the collections only once every callback
 * has come back. A counter makes a newer build win over a slower, older one. Place, Remove and
 * UpdateUseFlag keep the events and the inventory's use flags in step with the collections.
 * GetSaveCode turns the current items into JSON for SaveFurnitureCode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Game.FurnitureShop;
using Master.FurnitureShop;
using Master.Room;
using Proto.Room;

namespace Game.Room
{
	/// <summary>
	/// 部屋のモデル.
	/// </summary>
	public class RoomModel : MonoBehaviour
	{
		#region Events

		/// <summary>部屋ができた (Initialize, OpeningRecreate)</summary>
		public event Action OnInit;
		/// <summary>アイテムを置いた</summary>
		public event Action<Kind, IItem> OnAddItem;
		/// <summary>アイテムを外した</summary>
		public event Action<Kind, IItem> OnRemoveItem;
		/// <summary>アイテムの編集を始めた (オブジェクトがあれば editObject)</summary>
		public event Action<Kind, IItem> OnAddEdittingItem;
		/// <summary>全アイテムを外した (作り直す前と編集の終わり)</summary>
		public event Action RemoveAllItem;
		/// <summary>部屋を作り直した (ChangeData, TakenOffData)</summary>
		public event Action RecreateItem;

		#endregion

		#region Fields

		private List<IItem> m_RoomItemList = new List<IItem>();
		private List<IItem> m_DecoItemList = new List<IItem>();
		private List<IItem> m_FrameItemList = new List<IItem>();
		/// <summary>
		/// One item per house category; Add overwrites the key, so a second house of a category
		/// replaces the first.
		/// </summary>
		private Dictionary<Category, IItem> m_HouseItemDict = new Dictionary<Category, IItem>();
		/// <summary>
		/// Null when the room has no pet.
		/// </summary>
		private IItem m_Pet;
		/// <summary>
		/// False from the start of Build until all of its items are added, so it reads false while
		/// a build is loading.
		/// </summary>
		private bool m_Initialized;
		/// <summary>作った回数 (古い読み込みは捨てる)</summary>
		private int m_BuildCount;

		#endregion

		#region Properties

		/// <summary>編集中のアイテムのオブジェクト</summary>
		public GameObject editObject { get; set; }

		/// <summary>
		/// The live list, not a copy: a caller that changes it changes the model without any event.
		/// </summary>
		public List<IItem> roomItemList
		{
			get { return m_RoomItemList; }
		}

		public List<IItem> decoItemList
		{
			get { return m_DecoItemList; }
		}

		public List<IItem> frameItemList
		{
			get { return m_FrameItemList; }
		}

		public Dictionary<Category, IItem> houseItemDict
		{
			get { return m_HouseItemDict; }
		}

		public IItem pet
		{
			get { return m_Pet; }
		}

		public bool initialized
		{
			get { return m_Initialized; }
		}

		public RoomServerDataModel roomServerData
		{
			get { return RoomServerDataModel.Instance; }
		}

		#endregion

		#region Build

		/// <summary>
		/// 部屋を作る. 読み込んだらOnInit.
		/// </summary>
		public void Initialize(FurnitureCodeItem[] furnitureCodeList)
		{
			OpeningRecreate(furnitureCodeList, null);
		}

		/// <summary>
		/// 部屋を作る. 読み込んだらOnInitとonEnd.
		/// </summary>
		public void OpeningRecreate(FurnitureCodeItem[] furnitureCodeList, Action onEnd)
		{
			Build(furnitureCodeList, () =>
			{
				// OnInit fires before onEnd, after the collections are filled and initialized is
				// true.
				if (OnInit != null) { OnInit(); }
				if (onEnd != null) { onEnd(); }
			});
		}

		/// <summary>
		/// 部屋を作り直す (指定の配置、なければサーバーの部屋). 読み込んだらonInit.
		/// </summary>
		public void RecreateData(Action onInit, FurnitureCodeItem[] furnitureCodeList = null)
		{
			// Fires before Build clears the collections, so listeners still see the old items.
			if (RemoveAllItem != null) { RemoveAllItem(); }
			Build(furnitureCodeList ?? roomServerData.furnitureCodeList, onInit);
		}

		/// <summary>
		/// 部屋のスロットの配置に戻す (0: 保存した部屋, 1以降: お気に入り). 読み込んだらRecreateItem.
		/// </summary>
		public void ChangeData(int index)
		{
			Rebuild(roomServerData.ChangeData(index));
		}

		/// <summary>
		/// 全部外す (家とペットだけ残す). 読み込んだらRecreateItem.
		/// </summary>
		public void TakenOffData(int index)
		{
			// The null check comes before KindOf because KindOf reads category_id from the master
			// entry and would fail on unknown furniture.
			Rebuild(roomServerData.ChangeData(index).Where(code => FurnitureShopIndexMasterData.Instance[code.furniture_id] != null && (KindOf(code.furniture_id) == Kind.House || KindOf(code.furniture_id) == Kind.Pet)).ToArray());
		}

		void Rebuild(FurnitureCodeItem[] furnitureCodeList)
		{
			// Order matters: clear the edit, tell listeners, then build; after loading, the use
			// flags are updated before RecreateItem fires.
			editObject = null;
			if (RemoveAllItem != null) { RemoveAllItem(); }
			Build(furnitureCodeList, () =>
			{
				UpdateUseFlag();
				if (RecreateItem != null) { RecreateItem(); }
			});
		}

		/// <summary>
		/// コードのアイテムを読み込む (コピーを編集する). 不明な家具と壁は除く.
		/// </summary>
		void Build(FurnitureCodeItem[] furnitureCodeList, Action onBuilt)
		{
			// Each creation callback compares its captured build with the current count. For
			// example, build 1 is still loading when build 2 starts: build 1's callbacks see 1 !=
			// 2 and return, so its items never enter the lists.
			var build = ++m_BuildCount;
			m_Initialized = false;
			// Clear runs at once, so the collections stay empty while the items load.
			Clear();

			// A null list counts as empty. Each kept code is copied, so editing an item's code
			// never touches the caller's array.
			var codes = (furnitureCodeList ?? new FurnitureCodeItem[0])
				.Where(code => FurnitureShopIndexMasterData.Instance[code.furniture_id] != null && KindOf(code.furniture_id) != Kind.Wall)
				.Select(Copy).ToArray();
			// Results are stored by position, so items are added in code order whatever order the
			// callbacks arrive in.
			var items = new IItem[codes.Length];
			int rest = codes.Length;
			Action built = () =>
			{
				// Add, not Place, so no OnAddItem fires during a build; for two houses of one
				// category the later code wins.
				foreach (var item in items)
				{
					Add(item);
				}
				m_Initialized = true;
				if (onBuilt != null) { onBuilt(); }
			};

			// With no codes no callback would ever run, so completion has to be called here
			// directly.
			if (rest == 0)
			{
				built();
				return;
			}
			for (int i = 0; i < codes.Length; ++i)
			{
				// Each callback needs its own copy of the loop index.
				int index = i;
				CreateItem(codes[i], -1, (item) =>
				{
					if (build != m_BuildCount)
					{
						return;
					}
					items[index] = item;
					// Counts down to the last result: with 3 codes, built runs on the third
					// callback. If a callback never comes, initialized stays false.
					if (--rest == 0)
					{
						built();
					}
				});
			}
		}

		/// <summary>
		/// A FurnitureCodeItem field missing from this list is lost on every build.
		/// </summary>
		static FurnitureCodeItem Copy(FurnitureCodeItem code)
		{
			return new FurnitureCodeItem
			{
				decoId = code.decoId,
				id = code.id,
				furniture_id = code.furniture_id,
				inverse = code.inverse,
				layer = code.layer,
				x = code.x,
				y = code.y,
				scale = code.scale,
				rotate = code.rotate,
			};
		}

		/// <summary>
		/// Build passes -1 as decoId; AddItem passes its own.
		/// </summary>
		void CreateItem(FurnitureCodeItem code, int decoId, Action<IItem> onCreated)
		{
			var furniture = FurnitureShopIndexMasterData.Instance[code.furniture_id];
			var category = FurnitureShopSubCategorysMasterData.ConvertCategory(furniture.category_id);
			Utility.CreateItem(furniture.prefab_name, code, KindOf(code.furniture_id), category, false, decoId, (item, itemCode, nocheckattach) =>
			{
				// Links the code back to its item; RemoveAndAddItem reads it through code.m_Item.
				itemCode.m_Item = item;
				onCreated(item);
			});
		}

		/// <summary>
		/// Expects known furniture: for an unknown id the master entry is null and reading
		/// category_id throws.
		/// </summary>
		static Kind KindOf(int furnitureId)
		{
			return FurnitureShopSubCategorysMasterData.ConvertKind(FurnitureShopIndexMasterData.Instance[furnitureId].category_id);
		}

		#endregion

		#region Items

		/// <summary>
		/// 置いてある全アイテム (家、家具、デコ、フレーム、ペット).
		/// </summary>
		public List<IItem> GetLatestFurnitureIItems()
		{
			// Order is houses, furniture, deco, frames, pet; GetLatestFurniture and GetSaveCode
			// produce it in this order too.
			var items = new List<IItem>(m_HouseItemDict.Values);
			items.AddRange(m_RoomItemList);
			items.AddRange(m_DecoItemList);
			items.AddRange(m_FrameItemList);
			if (m_Pet != null)
			{
				items.Add(m_Pet);
			}
			return items;
		}

		/// <summary>
		/// 置いてある全アイテムのコード.
		/// </summary>
		public FurnitureCodeItem[] GetLatestFurniture()
		{
			return GetLatestFurnitureIItems().Select(item => item.code).ToArray();
		}

		public int NowAllItemSize()
		{
			return GetLatestFurnitureIItems().Count;
		}

		/// <summary>
		/// 保存する家具コード (FurnitureCodeのJSON).
		/// </summary>
		public string GetSaveCode()
		{
			return FurnitureCode.ToJson(Utility.ToFurnitureCode(GetLatestFurnitureIItems()));
		}

		/// <summary>
		/// アイテムを追加する. editなら家具・デコの編集を始め、それ以外は部屋に置く.
		/// </summary>
		public void AddItem(int id, FurnitureShopIndexData.Furniture furniture, Action<FurnitureCodeItem> callback, bool allclear, bool edit, FurnitureCodeItem oldcode, int decoId)
		{
			// allclear only drops the edited object; the placed items stay.
			if (allclear)
			{
				editObject = null;
			}

			// 新しいデコは3段階の真ん中の大きさ (Utility.GetDecoScale)
			var code = oldcode ?? new FurnitureCodeItem { id = id, furniture_id = furniture.id, scale = 2 };
			CreateItem(code, decoId, (item) =>
			{
				// Only furniture and deco can be edited; every other kind is placed right away
				// even when edit is true.
				if (edit && (item.kind == Kind.Room || item.kind == Kind.Deco))
				{
					AddEdittingItem(item.kind, item, null);
				}
				else
				{
					Place(item);
					UpdateUseFlag();
				}
				// The callback gets oldcode when one was given, else the new code.
				if (callback != null) { callback(code); }
			});
		}

		/// <summary>
		/// アイテムを外す.
		/// </summary>
		public void RemoveItem(int id, FurnitureShopIndexData.Furniture furniture)
		{
			// Matches both the inventory id and the furniture id; only the first match is removed.
			var item = GetLatestFurnitureIItems().FirstOrDefault(target => target.id == id && target.furnitureId == furniture.id);
			if (item != null)
			{
				Remove(item);
				UpdateUseFlag();
			}
		}

		/// <summary>
		/// 置いてあるアイテムを外して編集する (家具・デコ以外は外すだけ).
		/// </summary>
		public void RemoveAndAddItem(FurnitureCodeItem code)
		{
			// The code must have come from CreateItem, which sets m_Item.
			var item = code.m_Item;
			// OnRemoveItem fires before OnAddEdittingItem.
			Remove(item);
			UpdateUseFlag();
			if (item.kind == Kind.Room || item.kind == Kind.Deco)
			{
				AddEdittingItem(item.kind, item, null);
			}
		}

		/// <summary>
		/// 全アイテムを外す.
		/// </summary>
		public void RemoveAllItems()
		{
			editObject = null;
			if (RemoveAllItem != null) { RemoveAllItem(); }
			// Listeners are told before the collections empty.
			Clear();
		}

		#endregion

		#region Edit

		/// <summary>
		/// 編集を始める (objは既にあるアイテムのオブジェクト).
		/// </summary>
		public void AddEdittingItem(Kind kind, IItem item, GameObject obj)
		{
			// Null for a new item that has no object yet.
			editObject = obj;
			if (OnAddEdittingItem != null) { OnAddEdittingItem(kind, item); }
		}

		/// <summary>
		/// 編集した家具を置く (editObjectをそのまま使う).
		/// </summary>
		public void AddRoomItem(RoomItem item)
		{
			// Place first removes an item already in the same place.
			Place(item);
			editObject = null;
			UpdateUseFlag();
		}

		/// <summary>
		/// 編集したデコを置く (オブジェクトは表示側が作る).
		/// </summary>
		public void AddDecoItem(DecoItem item)
		{
			Place(item);
			editObject = null;
			UpdateUseFlag();
		}

		/// <summary>
		/// 編集中のアイテムが消された (DeleteJob). 部屋には戻さない.
		/// </summary>
		public void DeleteJob(IItem item, bool decided)
		{
			// The item is not put back in any collection; only the edited object is cleared.
			editObject = null;
		}

		#endregion

		#region Save

		/// <summary>
		/// 部屋を保存する (0: 部屋, 最後の次: 新しいお気に入り).
		/// </summary>
		public void SaveFurnitureCode(int slot, string name, byte[] png, Action<bool> callback)
		{
			var room = roomServerData.GetRoomData();
			// A slot in range keeps its own slot_id; otherwise a new id one above the highest is
			// used. With slot ids 10, 11 and 14 and slot 3, the new id is 15.
			int slotId = (slot < room.slot.Length) ? room.slot[slot].slot_id : room.slot.Max(item => item.slot_id) + 1;

			roomServerData.SendFurnitureCodeData(room.id, room.no, slotId, name, GetSaveCode(), (result) =>
			{
				// The image is sent only after a successful save that has a picture; the save's
				// result goes to the callback after the upload returns.
				if (result && png != null)
				{
					SendSlotImage(room.id, slotId, png, () => callback(result));
				}
				else
				{
					callback(result);
				}
			});
		}

		void SendSlotImage(int roomId, int slotId, byte[] png, Action callback)
		{
			WWWForm sendForm = new WWWForm();
			sendForm.AddField("id", roomId);
			sendForm.AddField("slot", slotId);
			sendForm.AddField("category", 2);
			sendForm.AddBinaryData("upfile", png);

			Network.Apis.WebRequest<StatusCode>("slotimage/save.json", sendForm, (data) =>
			{
				callback();
			}, true, true);
		}

		/// <summary>
		/// お気に入りを削除する.
		/// </summary>
		public void RemoveFurnitureFavorite(int slot, Action<bool> callback)
		{
			var room = roomServerData.GetRoomData();
			// slot indexes room.slot, so it must be in range.
			roomServerData.RemoveFurnitureFavorite(room.id, room.slot[slot].slot_id, callback);
		}

		#endregion

		#region Private

		void Clear()
		{
			m_RoomItemList.Clear();
			m_DecoItemList.Clear();
			m_FrameItemList.Clear();
			m_HouseItemDict.Clear();
			m_Pet = null;
		}

		/// <summary>
		/// 同じ場所のアイテム (同じカテゴリの家・フレーム、ペット).
		/// </summary>
		IItem SamePlaceItem(IItem item)
		{
			// Furniture and deco have no fixed place, so they return null and any number can be
			// placed.
			switch (item.kind)
			{
				case Kind.House:
					IItem house;
					m_HouseItemDict.TryGetValue(((HouseItem)item).category, out house);
					return house;
				case Kind.Frame:
					// The first frame of the same category.
					return m_FrameItemList.Find(frame => ((FrameItem)frame).category == ((FrameItem)item).category);
				case Kind.Pet:
					return m_Pet;
			}
			return null;
		}

		void Add(IItem item)
		{
			switch (item.kind)
			{
				case Kind.Room:
					m_RoomItemList.Add(item);
					break;
				case Kind.Deco:
					m_DecoItemList.Add(item);
					break;
				case Kind.House:
					m_HouseItemDict[((HouseItem)item).category] = item;
					break;
				case Kind.Frame:
					// When no frame of this category is placed, SamePlaceItem returns null and
					// List.Remove finds nothing to remove.
					m_FrameItemList.Remove(SamePlaceItem(item));
					m_FrameItemList.Add(item);
					break;
				case Kind.Pet:
					m_Pet = item;
					break;
			}
		}

		/// <summary>
		/// アイテムを置く (同じ場所のものは外す).
		/// </summary>
		void Place(IItem item)
		{
			// Unlike Add, this goes through Remove, so listeners get OnRemoveItem for the old item
			// before OnAddItem.
			var old = SamePlaceItem(item);
			if (old != null)
			{
				Remove(old);
			}
			Add(item);
			if (OnAddItem != null) { OnAddItem(item.kind, item); }
		}

		void Remove(IItem item)
		{
			switch (item.kind)
			{
				case Kind.Room:
					m_RoomItemList.Remove(item);
					break;
				case Kind.Deco:
					m_DecoItemList.Remove(item);
					break;
				case Kind.House:
					m_HouseItemDict.Remove(((HouseItem)item).category);
					break;
				case Kind.Frame:
					m_FrameItemList.Remove(item);
					break;
				case Kind.Pet:
					m_Pet = null;
					break;
			}
			// Fires even when the item was not in any collection.
			if (OnRemoveItem != null) { OnRemoveItem(item.kind, item); }
		}

		/// <summary>
		/// 所持家具の使用フラグを部屋に合わせる.
		/// </summary>
		void UpdateUseFlag()
		{
			// Null when the owned furniture has not been loaded; no flags change then.
			var inventories = roomServerData.furnitureList;
			if (inventories == null)
			{
				return;
			}
			var items = GetLatestFurnitureIItems();
			foreach (var inventory in inventories)
			{
				// True when any placed item has this inventory id.
				inventory.use_flag = items.Any(item => item.id == inventory.id);
				if (KindOf(inventory.furniture_id) != Kind.Deco)
				{
					continue;
				}
				// For deco, each index up to the master Count is flagged separately: with Count 3,
				// indexes 0 to 2 are each true only if a placed item has this id and that decoId.
				for (int i = 0, max = FurnitureShopIndexMasterData.Instance[inventory.furniture_id].Count; i < max; ++i)
				{
					inventory.SetDecoUse(i, items.Any(item => item.id == inventory.id && item.decoId == i));
				}
			}
		}

		#endregion
	}
}
