/*
 * Shows the present box. On state begin the list is cleared, the new-mail counts are refetched and
 * presentbox/list.json is requested; each present with expiry text becomes a row, and the
 * bulk-receive button is enabled when m_List holds any present. Clicking a row marks it read and
 * hands the present, plus OnReceived, to the PostPresentDetail page through the parameter table;
 * that page calls OnReceived after a single receive, so the present leaves both m_List and the
 * rows. The bulk button calls presentbox/receiveall.json and, on success, applies every present in
 * m_List locally before clearing the list.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameSystem;
using GameSystem.UI;
using GameSystem.Pattern;
using GameSystem.NetWork;
using GameSystem.Web;
using Game.Avatar.Coorde;
using Game.Asset;
using Arbor;
using Game.Room;
using Game.State;
using Game.Network;

namespace Game.Page
{
	public class PostPresent : StateBehaviour
	{
		[SerializeField]
		PostRoot m_Root;

		[SerializeField]
		private
		GameObject m_NewIcon;

		public
		delegate void ReceiveDelegate(PresentboxData.Present present);

		/// <summary>
		/// Set once in OnStateAwake, so the same delegate instance is passed to each detail page.
		/// </summary>
		private
		ReceiveDelegate m_Received;

		/// <summary>
		/// Presents from the server for the current view; the bulk receive tallies its rewards from
		/// this list rather than from the response.
		/// </summary>
		List<PresentboxData.Present> m_List = new List<PresentboxData.Present>();

		private
		UnityEngine.Coroutine m_Web;

		public override void OnStateAwake()
		{
			m_Received = OnReceived;
		}

		public override void OnStateEnd()
		{
			// Refetches new-mail counts on leaving, so the badges reflect presents read or
			// received here.
			Main.Instance.ReGetNewMails(null);
			Apis.CancelRequest( m_Web );
			m_Web = null;
		}

		#region 状態

		public override void OnStateBegin()
		{
			if(m_NewIcon != null)
			{
			}

			m_List.Clear();
			m_Root.contentFiller.Clear();
			m_Root.contentFiller.RebuildContent();
			Main.Instance.ReGetNewMails(() =>
				{
					GetListItem(0);
				});
		}

		#endregion
		#region プレゼントリスト

		private
		void GetListItem(int index)
		{
			var form = new WWWForm();
			m_Web = Apis.WebRequest<PresentboxData>("presentbox/list.json", form, result =>
				{
					// A null result or a nonzero status leaves the list and the rows unchanged.
					if (result != null && result.status == 0)
					{
						m_List.AddRange(result.data.list);

						List<PostRoot.PostItemData> itemlist = new List<PostRoot.PostItemData>();
						foreach (var i in result.data.list)
						{
							string time = CreateTime(i);
							// A present whose expiry text comes back null or empty gets no row but
							// stays in m_List.
							if (!string.IsNullOrEmpty(time))
							{
								// The name line reads as the item name, then x and the count, then
								// the message on a new line.
								var item = new PostRoot.PostItemData()
								{
									m_itemData = i,
									id = i.id,
									itemtype = i.item_type,
									itemid = i.item_id,
									title = string.Empty,
									name = string.Format("{0} x {1}\n{2}", i.item_info.name, i.count, i.message),
									time = time,
									isnew = false,
									callback = OnPresentClicked
								};
								itemlist.Add(item);
							}
						}

						m_Root.AddItems(itemlist.ToArray());

						// Enabled when m_List has any present, which also counts presents that got
						// no row.
						m_Root.SetButton("一括受取り", m_List.Count > 0, OnReceiveAllClicked);
					}

					m_Web = null;
				}, true, true);
		}

		/// <summary>
		/// Builds the expiry label from limit_date. A missing date gives text 3 and year 9999 gives
		/// text 4; otherwise the limit is moved back one day and compared with today at 04:00.
		/// </summary>
		string CreateTime(PresentboxData.Present item)
		{
			string ret = null;
			string format = Texts.get(Texts.Category.PresentBox, Texts.Family.Etc, 0);
			if (string.IsNullOrEmpty(item.limit_date) == false)
			{
				DateTime limitTime = DateTime.Parse(item.limit_date, System.Globalization.CultureInfo.InvariantCulture);

				if (limitTime.Year == 9999)
				{
					// 無期限
					ret = Texts.get(Texts.Category.PresentBox, Texts.Family.Etc, 4);
				}
				else
				{
					TimeSpan span = new TimeSpan( 1, 0, 0, 0, 0 );
					DateTime nowTime =  DateTime.Now;
					// Today at 04:00 is the reference point for counting days.
					nowTime = new DateTime( nowTime.Year, nowTime.Month, nowTime.Day, 4, 0, 0 );	
					limitTime -= span;
					TimeSpan diff = limitTime.Subtract(nowTime);

					// Example: a limit of tomorrow at 04:00, moved back one day, is today at
					// 04:00, so diff is zero and the same-day text 2 is used. A limit four days
					// out at 04:00 gives a diff of 3 days, so text 1 is used with the limit date.
					if (diff.Days == 0 && diff.Ticks >= 0)
					{
						ret = Texts.get(Texts.Category.PresentBox, Texts.Family.Etc, 2);
					}
					else if (diff.Days >= 0)
					{
						// Reparsed because limitTime was shifted back a day; the label shows the
						// server's own date.
						limitTime = DateTime.Parse(item.limit_date, System.Globalization.CultureInfo.InvariantCulture);
						format = Texts.get(Texts.Category.PresentBox, Texts.Family.Etc, 1);
						ret = string.Format(format, limitTime.ToString("yyyy/MM/dd"));
					}
					else
					{
						// A limit that has already passed, such as today at 04:00 with a diff of
						// minus one day, uses text 0.
						ret = Texts.get(Texts.Category.PresentBox, Texts.Family.Etc, 0);
					}
				}
			}
			else
			{
				ret = Texts.get(Texts.Category.PresentBox, Texts.Family.Etc, 3);
			}

			return ret;
		}

		#endregion
		#region 受取り

		public void OnReceiveAllClicked()
		{
			var form = new WWWForm();
			Apis.WebRequest<PresentboxReceiveData>("presentbox/receiveall.json", form, result =>
				{
					if (result != null && result.status == 0)
					{
						// Coins are summed across all presents, so two coin presents of 100 and 50
						// give a single AddCoin of 150.
						var coin = 0;
						var itemDic = new Dictionary<ItemId, int>();
						List<CommonData.BuyIDs> avatarsids = new List<CommonData.BuyIDs>();
						List<CommonData.BuyIDs> roomsids = new List<CommonData.BuyIDs>();

						string buffer = string.Empty;
						foreach (var i in m_List)
						{
							switch (i.item_type)
							{
								case ItemType.Avatar:
									avatarsids.Add(new CommonData.BuyIDs(){
											id = i.id,
											item_id = i.item_id
										});	
									break;
								case ItemType.Room:
									roomsids.Add(new CommonData.BuyIDs(){
											id = i.id,
											item_id = i.item_id
										});	
									break;

								case ItemType.Coin:
									coin += i.count;
									break;

								// Consume and unlisted types get nothing applied locally but still
								// appear in the summary text.
								case ItemType.Consume:
									break;

								default:
									break;
							}

							buffer += string.Format( "{0} x {1}\n", i.item_info.name, i.count ); 
						}

						// Called even when the coin total is 0.
						GameManager.Instance.AddCoin(coin, true);
						if (avatarsids.Count > 0)
						{
							CoordeModel.Instance.AddInventory(avatarsids.ToArray(), 5, string.Empty);  // 受け取りました
						}

						if (roomsids.Count > 0)
						{
							RoomServerDataModel.Instance.AddInventory (roomsids.ToArray(), 5, string.Empty ) ;  // 受け取りました
						}

						if (result.data.level_info != null)
						{
							GameManager.Instance.AddLevel (result.data.level_info);
						}

						// Disabled right away so the button cannot be pressed again while the
						// dialog is open.
						m_Root.SetButton("一括受取り", false, OnReceiveAllClicked);
						PopupManager.Instance.OpenOKDialogBox(string.Format("{0}\n受取りました。", buffer), () =>
							{
								// The list and rows are cleared only after the player closes the
								// dialog.
								Main.Instance.ReadNewMail(MailType.Present, null);
								m_List.Clear();
								m_Root.contentFiller.Clear();
								m_Root.contentFiller.RebuildContent();
							});
					}
				}, true, true);
		}

		public void OnReceived(PresentboxData.Present received)
		{
			// First throws when no id matches, so the received present must still be in both the
			// list and the rows.
			m_List.Remove(m_List.First((p) => p.id == received.id));
			m_Root.RemoveItem(m_Root.contentFiller.itemList.First((i) => i.id == received.id));
		}
		#endregion

		public void OnPresentClicked(object itemData, PostItem postitem)
		{
			PresentboxData.Present item = (PresentboxData.Present)itemData;

			// Looks up the entry in m_List by id; this entry is the object passed on to the detail
			// page.
			var present = m_List.First((p) => p.id == item.id);

			// 既読にする
			var indexes = new List<int>();
			indexes.Add(item.id);
			Main.Instance.ReadNewMail(MailType.Present, indexes);
			m_Root.BadgeSetup();
			// Both values must be in the parameter table before GotoNext, because
			// PostPresentDetail reads them in Awake.
			DontDestroyClass.ParamTable(this, PostPresentDetail.PRESENT_DATA, present);
			DontDestroyClass.ParamTable(this, PostPresentDetail.RECEIVE_CALLBACK, m_Received);
			m_Root.GotoNext("PostPresentDetail", false);
		}
	}
}
