/*
 * Lists trade requests between the viewed user and others, one server page at a time. On state
 * begin it marks trade mail read and hooks GetListItem and CreateItem into the shared content
 * filler. It then resets through RefleshContent, which refetches new-mail counts before requesting
 * the first page, and the filler calls GetListItem again as more rows are needed. Rows sent by the
 * logged-in user use the sender prefab and all others use the receiver prefab. A request button
 * appears only on another user's post.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameSystem;
using GameSystem.UI;
using GameSystem.Pattern;
using GameSystem.Web;
using Arbor;
using Game.Network;

namespace Game.Page
{
	public class PostTrade : StateBehaviour
	{
		[SerializeField]
		PostRoot m_Root;

		[SerializeField]
		private
		GameObject m_NewIcon;

		[SerializeField]
		PostItem m_SenderItem;

		[SerializeField]
		PostItem m_ReciverItem;

		public
		static string POST_TRADE = "POST_TRADE";

		/// <summary>
		/// The next server page to request; RefleshContent sets it to 1 and each successful page
		/// advances it.
		/// </summary>
		int m_PageNo = 0;

		/// <summary>
		/// Whether the server reported more pages; false stops further requests.
		/// </summary>
		bool m_NextPage = false;

		List<TradeBoxData.TradeItem> m_List = new List<TradeBoxData.TradeItem>();

		bool m_IsLoad;

		private Coroutine m_Web;


		public override void OnStateBegin()
		{
			if(m_NewIcon != null)
			{
			}

			Main.Instance.ReadNewMail(MailType.Trade);

			// Subscribed here and removed in OnStateEnd, so the shared filler only calls this
			// state while it is active.
			m_Root.contentFiller.m_GetListItemDelegate += GetListItem;
			m_Root.contentFiller.m_CreateItemObject += CreateItem;
			RefleshContent();

			if (m_Root.UserID != GameManager.Instance.userData.userbase.user_id)
			{
				m_Root.SetButton("申請", true, OnRequestClicked);
			}
		}

		public override void OnStateEnd()
		{
			m_Root.contentFiller.m_GetListItemDelegate -= GetListItem;
			m_Root.contentFiller.m_CreateItemObject -= CreateItem;

			Main.Instance.ReGetNewMails(null);
			Apis.CancelRequest( m_Web );
			m_Web = null;
		}

		void OnDestroy()
		{
			m_Root.contentFiller.m_CreateItemObject -= CreateItem;
		}

		private
		GameObject CreateItem(PostRoot.PostItemData data)
		{
			GameObject go = null;

			var t = data.m_itemData as TradeBoxData.TradeItem;

			if (t.user_id == GameManager.Instance.userData.userbase.user_id)
			{
				go = Instantiate(m_SenderItem.gameObject);
			}
			else
			{
				go = Instantiate(m_ReciverItem.gameObject);
			}

			return go;
		}
		#region リスト読み取り

		private
		void GetListItem(int index)
		{
			if( m_IsLoad )
				return;

			// Loads only when the requested index reaches the last row and more pages exist. With
			// 20 rows, index 19 loads the next page and index 10 does not; on an empty list, index
			// 0 passes because the count minus one is -1.
			if( index >= m_Root.contentFiller.GetItemCount() - 1 &&
				m_NextPage )
			{
				var form = new WWWForm();
				form.AddField( "page", m_PageNo );

				m_Web = Apis.WebRequest<TradeBoxData>(
					"simpleexchange/list.json", form,  result =>
					{
						if (result != null && result.status == 0)
						{
							List<PostRoot.PostItemData> itemlist = new List<PostRoot.PostItemData>();
							foreach (var i in result.data.list)
							{
								// Keeps only trades that the viewed user sent or received.
								if (m_Root.UserID == i.user_id || m_Root.UserID == i.to_user_id)
								{
									m_List.Add(i);
									string name = string.Empty;
									if (i.user_id == GameManager.Instance.userData.userbase.user_id)
									{
										name = string.Format("{0}さんに", i.name);
									}
									else
									{
										name = string.Format("{0}さんから", i.name);
									}

									itemlist.Add(new PostRoot.PostItemData()
										{
											m_itemData = i,
											id = i.simple_exchange_request_id,
											iconimage = i.iconimage,
											name = name,
											title = i.message,
											time = i.regist_date,
											isnew = false,
											callback = OnTradeClicked
										});
								}
							}

							m_Root.AddItems(itemlist.ToArray());

							m_PageNo++;
							// A next_page of 0 ends paging.
							m_NextPage = result.data.next_page == 0 ? false : true;
						}
						// Cleared even on failure, so a later scroll can retry the same page.
						m_IsLoad = false;
						m_Web = null;
					}, true, false);

				// Set after the request starts; the callback clears it when the response arrives.
				m_IsLoad = true;
			}
		}
		#endregion
		public void OnTradeClicked(object itemData,PostItem postitem)
		{
			TradeBoxData.TradeItem item = (TradeBoxData.TradeItem)itemData;

			DontDestroyClass.ParamTable(this, POST_TRADE, this);
			// The detail page receives the stored entry from m_List, matched by request id.
			DontDestroyClass.ParamTable(this, PostTradeDetail.TRADE_REQUEST_ITEM,
				m_List.First(t => t.simple_exchange_request_id == item.simple_exchange_request_id));
			m_Root.GotoNext("PostTradeDetail", false);
		}

		public void OnRequestClicked()
		{
			DontDestroyClass.ParamTable(this, POST_TRADE, this);
			DontDestroyClass.ParamTable(this, TradeConfirm.USER_ID, m_Root.UserID);
			m_Root.GotoNext("TradeSelect", false);
		}

		public
		void RefleshContent()
		{
			// Cancels any page in flight before clearing, so an earlier response cannot add rows
			// to the reset list.
			Apis.CancelRequest( m_Web );
			m_Web = null;

			m_List.Clear();
			m_Root.contentFiller.Clear();
			m_Root.contentFiller.RebuildContent();
			m_PageNo = 1;
			m_NextPage = true;
			m_IsLoad = false;

			Main.Instance.ReGetNewMails(() =>
				{
					GetListItem(0);
				});
		}
	}
}
