/*
 * Shows the player's usable consumable items in a ListView and carries out an item's effect when
 * its row is tapped. The list is a filtered copy of GameManager's itemList, rebuilt on Awake and
 * when the page is returned to, and every tapped row is looked up by index in that copy. Stamina
 * and pet items ask for confirmation, post the item id to item/use.json, then update stamina,
 * reduce the local count and redraw the list. Hiding the page waits for a fresh user-data request
 * to finish first.
 */
namespace Game.Page
{
	using static Game.Network.Apis;
	using GameSystem.Pattern;
	using GameSystem.UI;
	using System;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.UI;

	public class ConsumptionItemList : PageBehaviour, ListView.IItemListView
	{
		[SerializeField]
		private ConsumptionItemListItem		itemListitem		= null;
		[SerializeField]
		private ListView					itemListView		= null;

		[SerializeField]
		private Text m_NothingText = null;

		/// <summary>
		/// Filtered copy that every ListView index refers to; GetItemCount, OnUpdateItem and
		/// OnItemClicked must all read this same array.
		/// </summary>
		private Proto.ItemList.Inventory[]	itemList			= null;

		private void Awake()
		{
			base.Awake();
			itemList				= GameSystem.GameManager.Instance.itemList;
			// Keeps only rows accepted by checkItem, so an item with count 0 is left out of the
			// list rather than shown as "x 0".
			itemList				=	itemList.Where(	i => checkItem(i) ).ToArray();

			itemListView.Init(this, itemListitem.gameObject);

			m_NothingText.text = Texts.get(Texts.Category.ItemList, Texts.Family.Dialog, 4);

			GameSystem.GameManager.Instance.RequestUserData(null);
		}

		/// <summary>
		/// Accepts an item only if its count is above zero and its category is neither Word nor
		/// Gacha; e.g. a Stamina item with count 2 passes, while any item with count 0 fails before
		/// its category is checked.
		/// </summary>
		private bool checkItem(Proto.ItemList.Inventory item)
		{
			var bRes	=	item.count > 0;
			if(bRes)
			{
				switch(((ItemCategory)item.category))
				{
				case	ItemCategory.Word:
				case	ItemCategory.Gacha:
					bRes	=	false;
					break;
				default:
					break;
				}
			}
			return	bRes;
		}
		public override void OnStateBack()
		{
			base.OnStateBack();
			// The filter is applied again because the shared item list may have changed while
			// another page was on top.
			Proto.ItemList.Inventory[]	t_tempList				= GameSystem.GameManager.Instance.itemList;
			itemList				= t_tempList.Where(	i => checkItem(i) ).ToArray();
			itemListView.RefreshContent();
		}
		protected override void Hide()
		{
			// base.Hide runs only inside the callback, so the page stays up until the user-data
			// request answers.
			GameSystem.GameManager.Instance.RequestUserData
			(
				callback: (userdata) =>
				{
					base.Hide();
				}
			);
		}

		#region ListView.IItemListView

		public void OnItemClicked(int index)
		{
			// The index comes from the ListView and is a position in the filtered itemList, not an
			// item id.
			Proto.ItemList.Inventory item = itemList[index];

			switch (((ItemCategory)item.category))
			{
				case ItemCategory.Stamina:
					HealStamina(item);
						break;
				case ItemCategory.Word:
					MoveTalkScene();
						break;
				case ItemCategory.Gacha:
					MoveGachaScene();
						break;
				case ItemCategory.Pet:
					PetBuff(item);
						break;
				case ItemCategory.None:
				default:
					break;
			}

		}

		private void HealStamina(Proto.ItemList.Inventory item)
		{
			var popupMgr = SingletonMonoBehaviour<PopupManager>.Instance;
			var gameMgr = GameSystem.GameManager.Instance;

			// At or above the maximum, the use is refused locally with an OK dialog and no request
			// is sent.
			if((int)gameMgr.userData.userbase.stamina >= (int)gameMgr.eSTAMINA_MAX)
			{
				popupMgr.OpenOKDialogBox(	Texts.format(	Texts.Category.Common, 
															Texts.Family.Dialog, 
															5)
										,	() => 
											{
														
											}
										);
				return;
			}


			popupMgr.OpenYesNoDialogBox
			(
				Texts.format(Texts.Category.ItemList, Texts.Family.Dialog, 0, item.name),
				() =>
				{
					WWWForm param = new WWWForm();
					param.AddField("item_id", (Int32)item.item_id);

					WebRequest<ItemUseData>
					(
						"item/use.json", param,
						(data) =>
						{
							// A negative status means failure; only the error dialog is shown and
							// nothing local changes.
							if (data.status < 0)
							{
								// エラー
								popupMgr.OpenOKDialogBox(Texts.get(Texts.Category.ItemList, Texts.Family.Dialog, 1));
							} 
							else 
							{
								// The message is formatted before SetStamina is called, so its
								// first stamina value is the one held before this use and its
								// second is the server's new value.
								popupMgr.OpenOKDialogBox(Texts.format(Texts.Category.ItemList, Texts.Family.Dialog, 2, gameMgr.userData.userbase.stamina, data.data.stamina));
								gameMgr.SetStamina(data.data.stamina, DateTime.Parse(data.data.max_stamina_date, System.Globalization.CultureInfo.InvariantCulture));
								// Lowers the shared count by one; RefreshContent then redraws from
								// the itemList array this page holds.
								gameMgr.AddItem(item.item_id, -1);
								itemListView.RefreshContent();
								Audios.PlaySe("se_003");
							}
						}
					);
				}
				,
				null
			);
		}

		private void MoveTalkScene()
		{
			SingletonMonoBehaviour<PopupManager>.Instance.OpenYesNoDialogBox
			(
				Texts.get(Texts.Category.ItemList, Texts.Family.Dialog, 10),
				() =>
				{
					GotoNext("Talk", true);
				},
				null
			);
		}

		private void MoveGachaScene()
		{
			SingletonMonoBehaviour<PopupManager>.Instance.OpenYesNoDialogBox
			(
				Texts.get(Texts.Category.ItemList, Texts.Family.Dialog, 20),
				() =>
				{
					GotoNext("Gacha", false);
				},
				null
			);
		}

		private void PetBuff(Proto.ItemList.Inventory item)
		{
			var popupMgr = SingletonMonoBehaviour<PopupManager>.Instance;

			// Uses the same confirmation text as HealStamina, with the item name put into it.
			var message = string.Format(Texts.get(Texts.Category.ItemList, Texts.Family.Dialog, 0), item.name);
			popupMgr.OpenYesNoDialogBox
			(
				message,
				() =>
				{
					WWWForm param = new WWWForm();
					param.AddField("item_id", (Int32)item.item_id);

					WebRequest<ItemUseData>
					(
						"item/use.json", param,
						(data) =>
						{
							if (data.status < 0)
							{
								// エラー
								popupMgr.OpenOKDialogBox(Texts.get(Texts.Category.ItemList, Texts.Family.Dialog, 1));
							} 
							else 
							{
								// 完了
								message = string.Format(Texts.get(Texts.Category.ItemList, Texts.Family.Dialog, 3), item.name);
								var gameMgr = GameSystem.GameManager.Instance;
								// The local changes are made in the OK dialog's callback, so they
								// happen only once the player dismisses the success message.
								popupMgr.OpenOKDialogBox(
									message,
									() =>
									{
										gameMgr.AddItem(item.item_id, -1);
										gameMgr.SetStamina(data.data.stamina, DateTime.Parse(data.data.max_stamina_date, System.Globalization.CultureInfo.InvariantCulture));

										itemListView.RefreshContent();

										var masterData = Singleton<Master.Item.ItemIndexMasterData>.Instance;
										Master.Item.Index.Item tempItem	=	masterData[(int)item.item_id];
										// The sound plays only for items whose master entry has a
										// nonzero recovery_point.
										if(tempItem.recovery_point != 0)
										{
											Audios.PlaySe("se_003");
										}
									});
							}
						}
					);
				},
				null
			);
		}

		public void OnUpdateItem(int index, int itemType, GameObject obj)
		{
			// A null row object is skipped without touching itemList.
			if (obj == null)
			{
				return;
			}
			ConsumptionItemListItem item = obj.GetComponent<ConsumptionItemListItem>();
			Proto.ItemList.Inventory tempItem = itemList[index];
			item.Init((int)tempItem.item_id, tempItem.count , index);
		}

		public int GetItemCount()
		{
			return itemList.Length;
		}

		public int GetItemType(int index)
		{
			// Every row uses the same template, so the type is always 0.
			return 0;
		}

		#endregion

		/// <summary>
		/// Reply from item/use.json as both use paths read it; status comes from the ErrorCode
		/// base, and max_stamina_date is parsed with the invariant culture.
		/// </summary>
		[Serializable]
		private class ItemUseData : ErrorCode
		{
			public Data data;

			[Serializable]
			public class Data
			{
				public int stamina;
				public string max_stamina_date;
			}
		}
	}
}
