/*
 * Loads wish-list and owned-count lists either for the current user or for another user identified
 * by an id. It uses three chained network requests: the wish list, then the fashion counts, then
 * the furniture counts. Each request is issued only inside the previous one's callback. Each
 * response clears and refills the public lists, which are then regrouped by the category enums'
 * order. isBusy is raised at the start and cleared just before the caller's callback runs. Reload
 * repeats whichever mode was loaded last.
 */
using System;
using System.Collections.Generic;
using Game.Avatar;
using static Game.Network.Apis;
using static Proto.AvatarBag.List;
using UnityEngine;
using Master.Avatar;
using Game.FurnitureShop;
using Proto.Room;
using Master.Room;

namespace Game.Common
{
    public class ListUpControl
    {
		/// <summary>
		/// Wish-list entries whose item_type is Avatar, grouped by avatar category.
		/// </summary>
		public List<Proto.AvatarBag.WishList.WishListItem> 	m_FashionWishList	= new List<Proto.AvatarBag.WishList.WishListItem>();
		/// <summary>
		/// Wish-list entries whose item_type is Room, grouped by furniture category.
		/// </summary>
		public List<Proto.AvatarBag.WishList.WishListItem> 	m_InteriorWishList	= new List<Proto.AvatarBag.WishList.WishListItem>();
		public List<Proto.AvatarBag.WishList.WishListItem> 	m_TotalWishList		= new List<Proto.AvatarBag.WishList.WishListItem>();			// 和え文リスト
		/// <summary>
		/// Owned fashion items with counts, grouped by avatar category.
		/// </summary>
		public List<Proto.AvatarBag.List.AvatarInventory> 	m_FashionPluralList = new List<Proto.AvatarBag.List.AvatarInventory>();
		/// <summary>
		/// Owned furniture with counts, grouped by furniture category.
		/// </summary>
		public List<Proto.Room.FurnitureListData.Inventory>	m_InteriorPluralList= new List<Proto.Room.FurnitureListData.Inventory>();

		/// <summary>
		/// True from the start of a load until the last of the three responses has been processed;
		/// readers should not rely on the lists while it is set.
		/// </summary>
		public bool isBusy { get; set; }

		/// <summary>
		/// False after a load of the current user's data, true after a load of another user's data;
		/// Reload uses it to pick the same source again.
		/// </summary>
		bool	m_ReloadMode = false;
		int		m_OtherId = 0;

		public ListUpControl(System.Action callback = null)
		{
			ListUpControlMine(callback);
		}
		/// <summary>
		/// The id is stored before loading starts because ListUpControlOther reads m_OtherId for
		/// all three requests.
		/// </summary>
		public ListUpControl(int otherid, System.Action callback = null)
		{
			m_OtherId = otherid;
			ListUpControlOther(callback);
		}

		public void Reload(System.Action callback)
		{
			if (!m_ReloadMode)
			{
				ListUpControlMine(callback);
			}
			else
			{
				ListUpControlOther(callback);
			}
		}

		/// <summary>マイページから情報を取ってくる内容</summary>
		void ListUpControlMine(System.Action callback)
		{
			m_ReloadMode = false;

			isBusy = true;

			// The plural-list requests start only from this callback, so the callback passed in
			// runs after all three lists are refilled.
			AvatarBag.WishList(1, (data) =>
			{
				m_FashionWishList.Clear ();
				m_InteriorWishList.Clear ();
				m_TotalWishList.Clear ();

				// With a null list, all three wish lists stay empty, but the count lists are still
				// fetched.
				if (data.data.list != null)
				{
					foreach (var _item in data.data.list)
					{
						m_TotalWishList.Add (_item);

						if (_item.item_type == ItemType.Avatar)
						{
							m_FashionWishList.Add (_item);
						}
						else if (_item.item_type == ItemType.Room)
						{
							m_InteriorWishList.Add (_item);
						}
					}
					// Sorting by id first and then regrouping keeps the id order within each
					// category. For example, ids 7 (category A), 3 (B) and 5 (A), with enum order
					// A then B, sort to 3, 5, 7 and regroup to 5, 7, 3.
					m_FashionWishList.Sort ((a, b) => a.item_id - b.item_id);
					m_InteriorWishList.Sort ((a, b) => a.item_id - b.item_id);

					SortCategory (ref m_FashionWishList);
					SortCategoryWishRoom (ref m_InteriorWishList);
				}

				AvatarBag.PluralList (1, (data2) =>
				{
					m_FashionPluralList.Clear ();

					if (data2.data.avatar_inventory != null)
					{
						foreach (var _item in data2.data.avatar_inventory)
						{
							m_FashionPluralList.Add (_item);
						}
						m_FashionPluralList.Sort ((a, b) => a.avatar_id - b.avatar_id);

						SortCategory (ref m_FashionPluralList);
					}

					Game.Network.Apis.Room.GetFurniturePluralList (data3 =>
						{
							m_InteriorPluralList.Clear ();

							if (data3.data.furniture_inventory != null)
							{
								foreach (var _item in data3.data.furniture_inventory)
								{
									m_InteriorPluralList.Add (_item);
								}
								m_InteriorPluralList.Sort ((a, b) => a.furniture_id - b.furniture_id);

								SortCategory (ref m_InteriorPluralList);
							}

							isBusy = false;

							if (callback != null)
								callback ();
						});
				});
			});
		}

		/// <summary>ファッションウィッシュリストのカテゴリソート</summary>
		void SortCategory(ref List<Proto.AvatarBag.WishList.WishListItem> list)
		{
			List<Proto.AvatarBag.WishList.WishListItem> _newlist = new List<Proto.AvatarBag.WishList.WishListItem>();
			// For each enum value in declaration order, the pass appends the matching items in
			// their current order. Items whose master category_id matches no enum value are left
			// out of the result. The master record is looked up once per item per category.
			foreach (var _category in Enum.GetValues(typeof(Game.Avatar.Category)))
			{
				foreach (var _item in list)
				{
					Master.Avatar.AvatarIndex.Avatar _avatar = Master.Avatar.AvatarIndexMasterData.Instance[_item.item_id];
					if (_avatar.category_id == (int)_category)
					{
						_newlist.Add (_item);
					}
				}
			}

			// The list is refilled in place, so the same list object that the field refers to
			// keeps the new order.
			list.Clear();
			list.AddRange (_newlist);
		}

		/// <summary>インテリアウィッシュリストのカテゴリソート</summary>
		void SortCategoryWishRoom(ref List<Proto.AvatarBag.WishList.WishListItem> list)
		{
			List<Proto.AvatarBag.WishList.WishListItem> _newlist = new List<Proto.AvatarBag.WishList.WishListItem>();
			foreach (var _category in Enum.GetValues(typeof(Game.FurnitureShop.Category)))
			{
				foreach (var _item in list)
				{
					// The category comes from the furniture shop master data, keyed by the
					// wish-list item_id.
					var furniture = Master.Room.FurnitureShopIndexMasterData.Instance[_item.item_id];
					if (furniture.category_id == (int)_category)
					{
						_newlist.Add (_item);
					}
				}
			}

			list.Clear();
			list.AddRange (_newlist);
		}

		/// <summary>ファッション個数リストのカテゴリソート</summary>
		void SortCategory(ref List<Proto.AvatarBag.List.AvatarInventory> list)
		{
			List<Proto.AvatarBag.List.AvatarInventory> _newlist = new List<Proto.AvatarBag.List.AvatarInventory>();
			foreach (var _category in Enum.GetValues(typeof(Game.Avatar.Category)))
			{
				foreach (var _item in list)
				{
					Master.Avatar.AvatarIndex.Avatar _avatar = Master.Avatar.AvatarIndexMasterData.Instance[_item.avatar_id];
					if (_avatar.category_id == (int)_category)
					{
						_newlist.Add (_item);
					}
				}
			}

			list.Clear();
			list.AddRange (_newlist);
		}

		/// <summary>インテリア個数リストのカテゴリソート</summary>
		void SortCategory(ref List<Proto.Room.FurnitureListData.Inventory> list)
		{
			List<Proto.Room.FurnitureListData.Inventory> _newlist = new List<Proto.Room.FurnitureListData.Inventory>();
			foreach (var _category in Enum.GetValues(typeof(Game.FurnitureShop.Category)))
			{
				foreach (var _item in list)
				{
					// Furniture counts are keyed by furniture_id in the furniture shop master
					// data.
					var furniture = Master.Room.FurnitureShopIndexMasterData.Instance[_item.furniture_id];
					if (furniture.category_id == (int)_category)
					{
						_newlist.Add (_item);
					}
				}
			}

			list.Clear();
			list.AddRange (_newlist);
		}

		/// <summary>おともだちの情報を取ってくる内容</summary>
		void ListUpControlOther(System.Action callback)
		{
			// Sets the mode that Reload will repeat, then issues the friend-side versions of the
			// same three requests, passing m_OtherId to each.
			m_ReloadMode = true;

			isBusy = true;

			AvatarBag.OtherUserWishList (1, m_OtherId, (data) =>
				{
					m_FashionWishList.Clear ();
					m_InteriorWishList.Clear ();
					m_TotalWishList.Clear ();

					if (data.data.list != null)
					{
						foreach (var _item in data.data.list)
						{
							m_TotalWishList.Add (_item);

							if (_item.item_type == ItemType.Avatar)
							{
								m_FashionWishList.Add (_item);
							}
							else if (_item.item_type == ItemType.Room)
							{
								m_InteriorWishList.Add (_item);
							}

							m_FashionWishList.Sort ((a, b) => a.item_id - b.item_id);
							m_InteriorWishList.Sort ((a, b) => a.item_id - b.item_id);

							SortCategory (ref m_FashionWishList);
							SortCategoryWishRoom (ref m_InteriorWishList);
						}
					}

					AvatarBag.OtherUserPluralList (1, m_OtherId, (data2) =>
						{
							m_FashionPluralList.Clear ();
							if (data2.data.avatar_inventory != null)
							{
								foreach (var _item in data2.data.avatar_inventory)
								{
									m_FashionPluralList.Add (_item);
								}
							}

							// In this mode the count list is not sorted by id first, so items
							// within a category keep the order the server returned.
							SortCategory (ref m_FashionPluralList);

							Game.Network.Apis.Room.GetOtherFurniturePluralList(m_OtherId, data3 =>
								{
									m_InteriorPluralList.Clear ();
									if (data3.data.furniture_inventory != null)
									{
										foreach (var _item in data3.data.furniture_inventory)
										{
											m_InteriorPluralList.Add (_item);
										}
									}

									SortCategory (ref m_InteriorPluralList);

									// isBusy is cleared only here, after the furniture response,
									// matching the order used for the current user.
									isBusy = false;

									if (callback != null)
										callback ();
								});
						});
				});
		}
	}
}
