/*
 * Caches the player's furniture inventory and room list fetched from the server, and answers
 * queries about the room selected by RoomIndex. OnInitialize requests only the furniture list, and
 * RequestRoomList must be called separately. initedFirst and initedSecond turn true as each
 * response arrives, and Initialized needs both lists to be non-null. Calls that save or remove a
 * furniture code replace the cached room list with the list from the response.
 */
using System.Collections.Generic;
using System.Linq;
using GameSystem.Pattern;
using GameSystem.Debugging;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameSystem;
using Game.Home;
using Game.Room;
using Game.FurnitureShop;
using Master.Room;
using Master.FurnitureShop;
using Master.Common;
using Proto.Room;
using Proto.Room.Common;
using static Game.Network.Apis;
using LibResource.Extensions;
using Inventory = Proto.Room.FurnitureListData.Inventory;

namespace Game.Room
{
	/// <summary>
	/// ユーザー情報管理モデル.
	/// </summary>
	public class RoomServerDataModel : Singleton<RoomServerDataModel>
	{
		internal bool initedFirst = false;

		internal bool initedSecond = false;

		List<Proto.Room.RoomListData.Room> m_roomListData = null;
	
		/// <summary>
		/// Each assignment also clears m_ChangeStock.
		/// </summary>
		List<Proto.Room.RoomListData.Room> roomListData
		{
			get
			{
				return m_roomListData;
			}
			set
			{
				m_roomListData = value;
				m_ChangeStock = null;
			}
		}

		public List<Inventory> furnitureListData { get; set; } = null;
		
		
		FurnitureCodeItem[] m_ChangeStock = null;


		/// <summary> 部屋のインデックス </summary>
		int m_RoomIndex = 0;

		/// <summary>
		/// 部屋インデックスの設定.
		/// </summary>
		public void CreateRoomIndex(int id)
		{
			int i = 0;

			i = 0;

			// Throws if the room list hasn't arrived yet; if no room has the id, m_RoomIndex keeps
			// its previous value.
			for(; i < m_roomListData.Count; ++i)
			{
				if(m_roomListData[i].id == id)
				{
					m_RoomIndex = i;
					break;
				}
			}
		}

		public int RoomIndex
		{
			get{ return m_RoomIndex; }
		}


		public bool Initialized
		{
			get { return (roomListData != null && furnitureListData != null); }
		}
		
		protected override void OnInitialize()
		{
			initedFirst = false;
			initedSecond = false;
			RequestFurnitureList();
		}

		public List<Inventory> furnitureList
		{
			get
			{
				if (furnitureListData != null && furnitureListData != null)
				{
					return furnitureListData;
				}
				
				return null;
			}
		}
		
		public FurnitureCodeItem[] furnitureCodeList
		{
			get
			{
				// Returns null while the room list is not loaded, or when the first room has no
				// codeBaseList.
				if (roomListData != null && roomListData[0].codeBaseList != null)
				{
					return roomListData[RoomIndex].codeList;
				}
				
				return null;
			}
		}
		
		public Proto.Room.RoomListData.Room GetRoomData()
		{
			return roomListData[RoomIndex];
		}
		
		public FurnitureCodeItem GetRoomPet()
		{
			return roomListData[RoomIndex].petData;
		}

		/// <summary>
		/// A linear search that returns null when no inventory entry has the id, unlike
		/// GetInventory.
		/// </summary>
		public Inventory GetItemData(int id)
		{
			for(int i = 0, max = furnitureList.Count; i < max; i++)
			{
				var structure = furnitureList[i];
				if (structure.id == id)
				{
					return structure;
				}
			}

			return null;
		}

		public void SendFurnitureCodeData(int roomId, int no, int slotId, string name, string furnitureCodeJson, System.Action<bool> action)
		{
			Game.Network.Apis.Room.SetFurnitureCode(roomId, no, slotId, name, furnitureCodeJson, (getData) =>
			{
				// The list is replaced from the response before the status is checked, so a
				// non-zero status still updates the cache.
				roomListData = getData.data.list.ToList();
				action(getData.status == 0);
			});
		}

		public void RemoveFurnitureFavorite(int roomId, int slotId, System.Action<bool> action)
		{
			Game.Network.Apis.Room.RemoveFavoriteFurnitureCode(roomId, slotId, (getData) =>
			{
				roomListData = getData.data.list.ToList();
				action(getData.status == 0);
			});
		}

		public void RequestFurnitureList(System.Action<bool> action = null)
		{
			initedFirst = false;
			Game.Network.Apis.Room.GetFurnitureList((getData) => {
				furnitureListData = getData.data.furniture_inventory.ToList();
				initedFirst = true;
				// Reports true whenever this callback runs.
				action?.Invoke(true);
			});
		}

		public void RequestRoomList(System.Action<bool> action = null)
		{
			initedSecond = false;
			Game.Network.Apis.Room.GetRoomList((getData) => {
				// A null list keeps the previous cache and the caller gets false; initedSecond is
				// set only after the callback has run.
				if (getData.data.list != null)
				{
					roomListData = getData.data.list.ToList();
				}
				action?.Invoke(getData.status == 0 && getData.data.list != null);
				initedSecond = true;
			});
		}

		public void AddInventory(CommonData.BuyIDs[] idlist, int dist_flag, string gacha_name = "")
		{
			foreach(var spec in idlist)
			{
				// Each bought id is looked up in the shop master data, and its description and
				// rarity are copied into a new inventory entry marked new and unused.
				var masterdata = GameSystem.Pattern.Singleton<FurnitureShopIndexMasterData>.Instance[spec.item_id];

				var inventory = new Inventory()
				{ 
					id = spec.id, 
					furniture_id = spec.item_id, 
					room_id = 0, 
					user_id = 0, 
					use_flag = false, 
					new_flag = 1, 
					dist_flag = dist_flag, 
					gacha_name = gacha_name, 
					description = masterdata.description, 
					rare = (int)masterdata.rare
				};
				furnitureListData.Add(inventory);
			}
		}
		
		public Inventory GetInventory(int id)
		{
			// First throws InvalidOperationException when no entry matches.
			return furnitureListData.First(item => item.id == id);
		}

		public FurnitureCodeItem[] ChangeData(int index)
		{
			var slot = GetRoomData().slot[0];
			// -1 selects slot 0; any other index is used as given.
			if (index != -1)
			{
				slot = GetRoomData().slot[index];
			}
			return slot.furniture_code_data.furniture_code;
		}
	}
}
