/*
 * Lists the player's gacha tickets in a ListView. Start splits the tickets into usable and expired
 * ones by day, sorts the usable ones by their limit, earliest first, and appends the expired ones
 * in their original order. It then binds the list to the GachaTicketViewItem template. The
 * ListView calls GetItemCount and OnUpdateItem for each row, which fill in the count, a limit
 * label and one of two icons.
 */
using UnityEngine;

using Proto;

using GameSystem;
using GameSystem.UI;
using Game.Command;
using static Proto.ItemList;
using System.Collections.Generic;
using System;
using Game.Archive;

namespace Game.Page
{
	/// <summary>
	/// ガチャチケットの表示.
	/// </summary>
    public class GachaTicket : PageBehaviour , ListView.IItemListView
	{
		[SerializeField]
		GachaTicketViewItem item;

		[SerializeField]
		ListView itemList;

		List<Inventory> m_NowLists = new List<Inventory>();

		void Start ()
		{
			m_NowLists.Clear();
			List<Inventory> tempList = GameManager.Instance.GetGachaTicketList;
			List<Inventory> deadList = new List<Inventory>();
			TimeSpan OneDay = new TimeSpan(1, 0, 0, 0, 0);
			foreach (Proto.ItemList.Inventory ticket in tempList)
			{
				// The limit string is parsed with the invariant culture, so the server format does
				// not depend on the device locale.
				DateTime date = System.DateTime.Parse(ticket.use_limit_datetime, System.Globalization.CultureInfo.InvariantCulture);
				DateTime currentusetime = DateTime.Now;
				currentusetime = new DateTime(currentusetime.Year, currentusetime.Month, currentusetime.Day, 4, 0, 0);
				// Pulling the limit back a day and comparing it with 04:00 today decides
				// usability. For example, a limit of 04:00 tomorrow becomes 04:00 today, a
				// difference of 0 days, so the ticket is usable.
				date = date - OneDay;
				// TimeSpan.Days truncates toward zero, so a difference of -23 hours still gives 0
				// and counts as usable.
				if (date.Subtract(currentusetime).Days >= 0)
				{
					m_NowLists.Add(ticket);
				}
				else
				{
					deadList.Add(ticket);
				}
			}
			m_NowLists.Sort((a, b) => {
				DateTime atime = System.DateTime.Parse(a.use_limit_datetime, System.Globalization.CultureInfo.InvariantCulture);
				DateTime btime = System.DateTime.Parse(b.use_limit_datetime, System.Globalization.CultureInfo.InvariantCulture);
				return atime.CompareTo(btime);
			});
			// Expired tickets always come after the sorted usable ones.
			m_NowLists.AddRange(deadList.ToArray());
			itemList.gameObject.SetActive(true);
			itemList.Init(this, item.gameObject);
			itemList.RefreshContent();
		}

		void Update ()
		{
		
		}

		// 戻るボタン
		public void OnClickBack()
		{
			// 一つ前の画面に戻る
			GotoBack();
		}


		// 動的リストのItemを取得
		public int GetItemCount()
		{
			return m_NowLists.Count;
		}


		// アイテムのタイプを取得.
		public int GetItemType(int index)
		{
			// Every row uses the same template, so there is only type 0.
			return 0;
		}


		// 動的リストのアイテム更新処理
		public void OnUpdateItem(int index, int itemType, GameObject obj)
		{
			var viewItem = obj.GetComponent<GachaTicketViewItem>();

			if (viewItem != null)
			{
				var data = m_NowLists[index];
				viewItem.bodyText.text = data.count.ToString() + "枚";
				DateTime date = System.DateTime.Parse(data.use_limit_datetime, System.Globalization.CultureInfo.InvariantCulture);
				TimeSpan OneDay = new TimeSpan(1, 0, 0, 0, 0);
				DateTime currentusetime = DateTime.Now;
				currentusetime = new DateTime(currentusetime.Year, currentusetime.Month, currentusetime.Day, 4, 0, 0);
				date = date - OneDay;
				TimeSpan subtime = date.Subtract(currentusetime);

				// A difference of 0 to just under 24 hours shows the "today" text. A difference of
				// -23 hours has Days 0 but negative Ticks, so it takes the dated branch below.
				if (subtime.Days == 0 && subtime.Ticks >= 0)
				{
					viewItem.infoText.text = Texts.get(Texts.Category.MainMenu, Texts.Family.UI, (int)MainMenuTextsUI.GachaTicket_Today);
				}
				else if (subtime.Days >= 0)
				{
					// The localized text is used as the DateTime format string, and it is applied
					// to the limit already moved back a day.
					viewItem.infoText.text = date.ToString(Texts.get(Texts.Category.MainMenu, Texts.Family.UI, (int)MainMenuTextsUI.GachaTicket_Normal));
				}
				else
				{
					viewItem.infoText.text = Texts.get(Texts.Category.MainMenu, Texts.Family.UI, (int)MainMenuTextsUI.GachaTicket_Expired);
				}
				// Both icons are hidden first, so a reused row never shows two icons; GachaTicket2
				// shows the second icon and every other item shows the first.
				viewItem.m_Icons[0].gameObject.SetActive(false);
				viewItem.m_Icons[1].gameObject.SetActive(false);
				// 0か1かどっちかしかない
				if (data.item_id == ItemId.GachaTicket2)
				{
					viewItem.m_Icons[1].gameObject.SetActive(true);
				}
				else
				{
					viewItem.m_Icons[0].gameObject.SetActive(true);
				}
			}
		}
	}
}
