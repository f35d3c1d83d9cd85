/*
 * Page behaviour that owns the shared timeline list and the ids that the TimelineAll and
 * TimelineFine states use for their requests. Each state loads pages and hands the entries to
 * AddTimeline.
 */
using System.Collections.Generic;
using System.Linq;
using GameSystem;
using GameSystem.Pattern;
using UnityEngine;
using UnityEngine.UI;
using Game.Page;
using Game.Network.Models;

namespace Game
{
	public class Timeline : PageBehaviour
	{
		[SerializeField] private TimelineContentFiller	m_ContentFiller;
		[SerializeField] private ToggleGroup	m_TGroup;

		public int	userID{ get; private set; }
		public int	bodyID{ get; private set; }

		public TimelineContentFiller contentFiller
		{
			get{ return m_ContentFiller; }
		}

		// Use this for initialization
		private void Awake()
		{
			base.Awake();
			GameManager.Instance.TouchMask( false );
			// User and body ids are read once here and reused for every page request.
			userID = GameManager.Instance.userData.userbase.user_id;
			bodyID = Singleton<Avatar.Coorde.CoordeModel>.Instance.GetNowBodyList.body_id;
		}

		public override void OnStateBegin()
		{
			base.OnStateBegin();
			Audios.PlayBgm(4, true);
		}

		public void AddTimeline(List<TimelineData.Timeline> timelines)
		{
			// This is a lazy query over itemList, so it is evaluated again on each Contains call.
			var	ids = from t in m_ContentFiller.itemList select t.id;
			foreach( var timeline in timelines )
			{
				// Entries whose id is already listed are skipped, so overlapping pages add no
				// duplicate rows.
				if( ids.Contains( timeline.id ) ) continue;
				m_ContentFiller.AddItem( timeline );
			}
			m_ContentFiller.RefleshContent();
		}
	}
}
