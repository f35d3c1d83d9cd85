/*
 * Shows a paged list of coin or gacha-ticket history entries fetched from the server, one page per
 * request. Start, and every tab or currency switch, calls Init to reset the page counter and clear
 * the filler, then calls GetListItem(0) to fetch page 1. The content filler calls GetListItem back
 * as rows are requested, and a new page is fetched only when the requested index reaches the last
 * loaded row and the server reported more pages. m_IsLoad blocks overlapping requests until the
 * callback clears it. AddHistory stamps each item with the current AGMode before adding it.
 */
using UnityEngine;
using UnityEngine.UI;
using GameSystem;
using Game.UI;
using Game.Network;
using System;

namespace Game.Page
{
	public class PurchaseHistory : PageBehaviour
	{
		[Serializable]
		public class PurchaseHistoryList : ErrorCode
		{
			[Serializable]
			public class Item : ISerializationCallbackReceiver
			{
				public AGMode m_AGMode;
				public int kind;
				public int free_coin_change;
				public int paid_coin_change;
				public string regist_date;
				public DateTime date;
				public string memo;
				public int gacha_id;
				public int gacha_ticket;
				public string name;

				/// <summary>
				/// Apollo mode sums the free and paid changes, so free 5 and paid 10 give 15. Gacha
				/// ticket mode shows gacha_ticket, and any other mode value gives -1.
				/// </summary>
				public int coin
				{
					get
					{
						if (m_AGMode == AGMode.AGMode_Apollo)
						{
							return this.free_coin_change + this.paid_coin_change;
						}
						else if (m_AGMode == AGMode.AGMode_GachaTicket)
						{
							return gacha_ticket;
						}
						else
						{
							return -1;
						}
					}
				}

				/// <summary>
				/// Fills date from regist_date after Unity deserializes the item. ParseExact throws
				/// a FormatException if regist_date does not match the pattern exactly, for example
				/// when the seconds are missing.
				/// </summary>
				public void OnAfterDeserialize()
				{
					this.date = DateTime.ParseExact(regist_date, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
				}

				public void OnBeforeSerialize()
				{

				}
			}

			[Serializable]
			public class Data
			{
				public int next_page;
				public Item[] list;

			}

			public Data data;

			/// <summary>
			/// ticket_flag sends the AGMode ordinal, which is 0 for Apollo and 1 for gacha ticket.
			/// isCoinGetHistory picks the get-history or use-history endpoint.
			/// </summary>
			public static UnityEngine.Coroutine RequestData(int page, bool isCoinGetHistory, AGMode AGmode, System.Action<PurchaseHistoryList> callback)
			{
				WWWForm form = new WWWForm();
				form.AddField("page", page);
				form.AddField("ticket_flag", (int)AGmode);

				return Apis.WebRequest<PurchaseHistoryList>(isCoinGetHistory ? "profile/coingethistory.json" : "profile/coinusehistory.json", form, callback);
			}
		}

		[SerializeField] private PurchaseHistoryContentFiller m_ContentFiller;
		[SerializeField] private UI.NavigationBar m_SubNavi;

		private int m_PageNo;
		private bool m_NextPage;

		private bool m_IsLoad;
		private Mode m_Mode;
		private AGMode m_AGMode = AGMode.AGMode_Apollo;
		public enum Mode
		{
			CoinGet,
			CoinUse,
		}

		public enum AGMode
		{
			AGMode_Apollo,//アポロコイン
			AGMode_GachaTicket,//ガチャチケット
		}

		public Mode mode { get { return m_Mode; } }

		protected override void Awake()
		{
			base.Awake();

			m_ContentFiller.m_GetListItemDelegate += GetListItem;
			m_SubNavi.NewSetTitle(Texts.get(Texts.Category.SceneTitle, Texts.Family.Scene, GetTitleNumber));
		}

		private void Start()
		{
			Init();
			m_Mode = Mode.CoinGet;
			GetListItem(0);
		}

		private void Init()
		{
			m_PageNo = 1;
			m_NextPage = true;

			m_IsLoad = false;
			m_ContentFiller.Clear();
			m_ContentFiller.RefleshContent();
			m_ContentFiller.SetNothing(false);
			Apis.CancelRequest(m_Web);
			m_Web = null;
		}

		UnityEngine.Coroutine m_Web;

		private void GetListItem(int index)
		{
			if (m_IsLoad)
			{
				return;
			}

			// If GetItemCount() returns 20, the threshold is 19, so only a request for index 19 or
			// later fetches more. With an empty filler the count is 0 and index 0 passes, which is
			// how the initial GetListItem(0) loads page 1.
			if (index >= m_ContentFiller.GetItemCount() - 1 && m_NextPage)
			{
				if (m_Web != null)
				{
					Apis.CancelRequest(m_Web);
					m_Web = null;
				}

				switch (m_Mode)
				{
					case Mode.CoinGet: m_Web = PurchaseHistoryList.RequestData(m_PageNo, true, m_AGMode, ((PurchaseHistoryList getData) =>
					{
						// A null result leaves m_PageNo and m_NextPage unchanged, so the same page
						// is requested again on the next trigger. Either way, m_Web and m_IsLoad
						// are cleared.
						if (getData != null)
						{
							AddHistory(getData.data.list);
							m_PageNo++;
							// A next_page of 0 means there are no more pages, and it stops further
							// fetches until Init runs.
							m_NextPage = !(getData.data.next_page == 0);
						}

						m_Web = null;
						m_IsLoad = false;
					})); break;
					case Mode.CoinUse: m_Web = PurchaseHistoryList.RequestData(m_PageNo, false, m_AGMode, ((PurchaseHistoryList getData) =>
					{
						if (getData != null)
						{
							AddHistory(getData.data.list);
							m_PageNo++;
							m_NextPage = !(getData.data.next_page == 0);
						}

						m_Web = null;
						m_IsLoad = false;
					})); break;
				}

				// Blocks further fetches until the request callback clears it.
				m_IsLoad = true;
			}
		}

		private void AddHistory(PurchaseHistoryList.Item[] items)
		{
			if (items != null)
			{
				if (items.Length > 0)
				{
					foreach (PurchaseHistoryList.Item item in items)
					{
						// Stamping the mode lets Item.coin, and the row built from it, pick which
						// amount to show.
						item.m_AGMode = m_AGMode;
						m_ContentFiller.AddItem(item);
					}
				}
			}

			m_ContentFiller.RefleshContent();
		}

		/// <summary>
		/// modenum is cast straight to AGMode. Only an actual change of currency resets the list
		/// and reloads it.
		/// </summary>
		public void OnClickModeChange(int modenum)
		{
            AGMode bkMode = m_AGMode;
			m_AGMode = (AGMode)modenum;

            if (bkMode != m_AGMode)
            {
                Init();
                GetListItem(0);
            }
		}

		public void OnToggleChanged(Toggle toggle)
		{
			if (toggle.isOn)
			{
				// The toggle's GameObject name must match a Mode member, such as CoinUse, or
				// Enum.Parse throws.
				Mode next = (Mode)Enum.Parse(typeof(Mode), toggle.name);

				if (next != m_Mode)
				{
					m_Mode = next;
					Init();
					GetListItem(0);
				}
			}
		}

		public void GotoPrevPage()
		{
			Hide();
		}
	}
}
