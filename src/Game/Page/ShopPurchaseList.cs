/*
 * Lists the items picked in the shop as rows with a toggle, name, price and icon, keeps a total of
 * the rows toggled on, and buys those rows one at a time. Awake reads the shop kind, the picked
 * ids and the shop's model from DontDestroyClass, and every toggle change is passed back to that
 * model. Buying chains server calls: each success takes the coins, unpicks the item and drops its
 * row, then starts the next call. The first failure stops the chain with a dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Asset;
using Game.Avatar.Coorde;
using Game.Network;
using Game.Room;
using GameSystem;
using GameSystem.UI;
using Proto.AvatarShop;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Page
{
	/// <summary>
	/// ショップの購入確認.
	/// 残したアイテムを一つずつ購入して所持品に入れる. コインが足りなければコイン購入へ.
	/// </summary>
	public class ShopPurchaseList : PageBehaviour
	{
		public static string KEY_SHOP_TYPE = "ShopType";
		public static string KEY_SELECT_LIST = "SelectList";
		public static string KEY_SELECT_LIST_DATA = "SelectListData";

		// ショップで買ったアイテムの配布フラグ
		const int DIST_FLAG = 1;

		/// <summary>
		/// カートのアイテム.
		/// </summary>
		class Item
		{
			public int id;
			public int price;
			public GameObject row;
			public Toggle toggle;
		}

		[SerializeField]
		private Transform m_Content;
		[SerializeField]
		private GameObject m_Item;
		[SerializeField]
		private Text m_Total;

		private bool m_IsAvatar;
		private ShopItemSelectionViewModel m_Shop;
		private List<Item> m_Items = new List<Item>();

		private void Awake()
		{
			base.Awake();

			// Each read removes its key from the shared table, so the shop has to set all three
			// values before this page wakes.
			m_IsAvatar = this.ParamTable<bool>(KEY_SHOP_TYPE);
			var ids = this.ParamTable<List<int>>(KEY_SELECT_LIST);
			m_Shop = this.ParamTable<ShopItemSelectionViewModel>(KEY_SELECT_LIST_DATA);

			foreach (var id in ids)
			{
				var row = Instantiate(m_Item, m_Content);
				row.SetActive(true);
				// Each row is a copy of the hidden template, with children named Toggle, Name,
				// Price and Icon; its price and name come from the avatar or furniture master data
				// for the id.
				var item = new Item() { id = id, row = row, toggle = row.transform.Find("Toggle").GetComponent<Toggle>() };
				var name = row.transform.Find("Name").GetComponent<Text>();
				if (m_IsAvatar)
				{
					var avatar = Master.Avatar.AvatarIndexMasterData.Instance[id];
					item.price = avatar.price;
					name.text = avatar.name;
				}
				else
				{
					var furniture = Master.Room.FurnitureShopIndexMasterData.Instance[id];
					item.price = furniture.price;
					name.text = furniture.name;
				}
				row.transform.Find("Price").GetComponent<Text>().text = item.price.ToString();
				IconLoader.Instance.LoadIcon(row.transform.Find("Icon").GetComponent<RawImage>(), m_IsAvatar ? ItemType.Avatar : ItemType.Room, id);
				// Rows start toggled on; the listener is added after this line, so this first
				// setting does not reach the shop model.
				item.toggle.isOn = true;
				item.toggle.onValueChanged.AddListener((isOn) =>
				{
					m_Shop.ToggleItem(item.id, isOn);
					UpdateTotal();
				});
				m_Items.Add(item);
			}
			UpdateTotal();
		}

		void UpdateTotal()
		{
			m_Total.text = TotalPrice().ToString();
		}

		int TotalPrice()
		{
			// Sums only the rows toggled on: for rows at 100, 250 and 50 with the 250 row off, the
			// total is 150.
			return m_Items.Where(item => item.toggle.isOn).Sum(item => item.price);
		}

		/// <summary>
		/// 購入ボタン.
		/// </summary>
		public void OnBuyClicked()
		{
			var items = m_Items.Where(item => item.toggle.isOn).ToList();
			if (items.Count == 0)
			{
				PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.Shop, Texts.Family.Dialog, 4), null);
				return;
			}
			// Checks the whole total against the user's coins before any request, so buying never
			// starts without enough coins; choosing Yes opens the coin shop.
			if (TotalPrice() > GameManager.Instance.userData.coindata.coin)
			{
				PopupManager.Instance.OpenYesNoDialogBox(Texts.get(Texts.Category.Common, Texts.Family.Etc, 3),
				() => { DontDestroyClass.ParamTable(this, ShopCoin.SHOP_COIN_TYPE, ShopCoin.eShopCoinType.eShopCoinApplo); GotoNext("ShopCoin"); },
				() => { });
				return;
			}
			Buy(items, 0);
		}

		/// <summary>
		/// 閉じるボタン.
		/// </summary>
		public void OnCloseClicked()
		{
			Hide();
		}

		/// <summary>
		/// items[index] から順に購入する. 断られたらダイアログを出して止める.
		/// </summary>
		void Buy(List<Item> items, int index)
		{
			// Reaching the end means every item in the list was bought; closing the success dialog
			// hides the page.
			if (index == items.Count)
			{
				PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.Shop, Texts.Family.Dialog, 111), Hide);
				return;
			}

			var item = items[index];
			if (m_IsAvatar)
			{
				var form = new WWWForm();
				form.AddField("avatar_id", item.id);
				// Each request gets a new order id.
				form.AddField("order_id", Guid.NewGuid().ToString());
				Apis.WebRequest<AvatarShopBuyData>("avatarshop/buy.json", form, (result) =>
				{
					if (result != null && result.status == 0)
					{
						CoordeModel.Instance.AddInventory(result.data.idlist, DIST_FLAG);
					}
					Bought(items, index, result);
				});
			}
			else
			{
				Apis.FurnitureShop.Buy(item.id, (result) =>
				{
					if (result != null && result.status == 0)
					{
						RoomServerDataModel.Instance.AddInventory(result.data.idlist, DIST_FLAG);
					}
					Bought(items, index, result);
				});
			}
		}

		void Bought(List<Item> items, int index, ErrorCode result)
		{
			// A missing or failed reply stops the chain: items already bought stay bought and
			// their rows are gone, while the rest stay in the list.
			if (result == null || result.status != 0)
			{
				PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.Shop, Texts.Family.Dialog, 112), null);
				return;
			}

			var item = items[index];
			// Coins are taken off locally, by the item's price, only after the server has accepted
			// the purchase.
			GameManager.Instance.AddCoin(-item.price, true);
			m_Shop.ToggleItem(item.id, false);
			m_Items.Remove(item);
			Destroy(item.row);
			UpdateTotal();

			// The index still moves on after the row is removed from m_Items, because items is a
			// separate list that keeps every entry.
			Buy(items, index + 1);
		}
	}
}
