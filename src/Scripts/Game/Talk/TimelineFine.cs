/*
 * State behaviour that loads the liked-entries list into the shared timeline list, page by page.
 * It uses the same scheme as TimelineAll: reset and clear on entry, a hooked item callback that
 * loads the next page at the last row, and unhooking and cancelling on exit. The request passes
 * both the user id and the body id.
 */
using GameSystem;
using GameSystem.UI;
using UnityEngine;
using UnityEngine.UI;
using Game.Network;
using Game.Network.Models;
using Arbor;

namespace Game
{
	/// <summary>
	/// タイムライン(いいね)
	/// </summary>
	public class TimelineFine : StateBehaviour
	{
		[SerializeField] private Timeline	m_Parent;

		private int	m_PageNo;
		private bool	m_NextPage;
		private bool	m_IsLoad;

		private Coroutine	m_Web;

		public override void OnStateAwake()
		{
		}

		// ステートに入る
		public override void OnStateBegin()
		{
			m_PageNo = 1;
			m_NextPage = true;
			m_IsLoad = false;

			m_Parent.navigationBar.NewSetTitle(Texts.get(Texts.Category.SceneTitle, Texts.Family.Scene, 10), 10);
			m_Parent.contentFiller.Clear();
			m_Parent.contentFiller.RebuildContent();
			m_Parent.contentFiller.SetNothing(false);
			// Shares the content filler with TimelineAll; the subscription is removed in
			// OnStateEnd.
			m_Parent.contentFiller.m_GetListItemDelegate += this.GetListItem;
			this.GetListItem(0);
		}

		/// <summary>ステートを抜ける</summary>
		public override void OnStateEnd()
		{
			m_Parent.contentFiller.m_GetListItemDelegate -= this.GetListItem;
			Apis.CancelRequest(m_Web);
			m_Web = null;
		}

		private void OnDestroy()
		{
			Apis.CancelRequest(m_Web);
		}

		/// <summary>
		/// アイテムの取得
		/// </summary>
		private void GetListItem(int index)
		{
			if (m_IsLoad)
			{
				return;
			}

			// Loads only when the callback reaches the last item and the server reported another
			// page. The first call, with an empty list, loads page 1.
			if (index >= m_Parent.contentFiller.GetItemCount() - 1 && m_NextPage)
			{
				m_Web = Apis.GetFineList( m_Parent.userID, m_Parent.bodyID, m_PageNo,
					getData => 
					{
						if (getData != null)
						{
							m_Parent.AddTimeline( getData.data.timeline );
							++m_PageNo;
							// A next_page of 0 stops paging.
							m_NextPage = getData.data.next_page != 0;
						}
						m_IsLoad = false;
						m_Web = null;
					}
				);
				// Set after the request is issued, which blocks repeat loads until the callback
				// clears it.
				m_IsLoad = true;
			}
		}
	}
}
