/*
 * State behaviour that fills the timeline list page by page. Entering the state resets paging,
 * clears the list, hooks the filler's item callback and loads page 1. Each later callback for the
 * last row loads the next page until the server reports none. Leaving the state unhooks the
 * callback and cancels the pending request.
 */
using System.Linq;
using System;
using GameSystem;
using GameSystem.UI;
using UnityEngine;
using UnityEngine.UI;
using Game.Page;
using Game.Network;
using Game.Network.Models;
using Arbor;

namespace Game
{
	public class TimelineAll : StateBehaviour
	{
		[SerializeField] private Timeline m_Parent;

		private int	m_PageNo;
		private bool	m_NextPage;
		private bool	m_IsLoad;

		private Coroutine	m_Web;
		private string m_Timestring;

		public override void OnStateAwake()
		{
		}

		// ステートに入る
		public override void OnStateBegin()
		{
			m_PageNo = 1;
			m_NextPage = true;
			m_IsLoad = false;
			m_Timestring = string.Empty;

			m_Parent.navigationBar.NewSetTitle(Texts.get(Texts.Category.SceneTitle, Texts.Family.Scene, 9 ), 9);
			m_Parent.contentFiller.Clear();
			m_Parent.contentFiller.RebuildContent();
			m_Parent.contentFiller.SetNothing(false);
			// Without the matching unsubscribe in OnStateEnd, both timeline states would load
			// pages into the shared list.
			m_Parent.contentFiller.m_GetListItemDelegate += this.GetListItem;
			this.GetListItem(0);
		}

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
			// While a page request is pending, further item callbacks are ignored; the response
			// callback clears the flag.
			if (m_IsLoad)
			{
				return;
			}

			// A page loads only when the requested index reaches the last item. With an empty list
			// the count minus one is -1, so the call with index 0 loads page 1.
			if (index >= m_Parent.contentFiller.GetItemCount() - 1 && m_NextPage)
			{
				m_Web = Game.Network.Apis.GetTimeline( m_Parent.bodyID, m_PageNo, 
					getData => 
					{
						if (getData != null && getData.status == 0)
						{
							GameManager.Instance.AddLevel(getData.data.level_info);

							m_Parent.AddTimeline( getData.data.timeline );
							++m_PageNo;
							// A next_page of 0 stops further loading.
							m_NextPage = getData.data.next_page != 0;

							if (getData.data.next_talk_time != null && !string.IsNullOrEmpty(getData.data.next_talk_time.date))
							{
								// The date is parsed with the invariant culture and passed to
								// Main.SetTalkTime.
								var		timeString_server = System.DateTime.Parse(getData.data.next_talk_time.date, System.Globalization.CultureInfo.InvariantCulture);
								Main.SetTalkTime(timeString_server);
							}

							if (TutorialNavi2.isInstance && TutorialNaviManager.Instance.Flag < TutorialFlag.Timeline)
							{
								// In the tutorial, the first quest of the timeline-viewing type
								// with a tutorial flag is saved, and then the Timeline flag is
								// saved.
								var quest = QuestListManager.Instance.list.FirstOrDefault((q)=>{return q.type == QuestType.タイムラインを見る && q.tutorial_flag != 0;});

								GameManager.Instance.saveData.tutorial_quest = quest;
								GameManager.Instance.WriteSaveData(false);
								
								TutorialNaviManager.Instance.SaveFlag(TutorialFlag.Timeline, ()=>{});
							}
						}
						m_IsLoad = false;
						m_Web = null;
					},
					true
				);
				m_IsLoad = true;
			}
		}
	}
}
