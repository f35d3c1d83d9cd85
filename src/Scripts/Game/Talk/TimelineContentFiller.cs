/*
 * List filler that binds TimelineItem views to timeline entries; Awake only calls the base.
 */
using GameSystem.UI;
using UnityEngine;

namespace Game
{
	public class TimelineContentFiller : ListContentFiller<TimelineItem, TimelineData.Timeline>
	{
		/// <summary>
		/// 初期化
		/// </summary>
		private new void Awake()
		{
			base.Awake();
		}
	}
}
