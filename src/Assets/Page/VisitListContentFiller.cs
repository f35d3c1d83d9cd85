/*
 * Binds the generic list filler to VisitListItem rows that hold FriendListData.Friend entries;
 * Awake only calls the base.
 */
using UnityEngine;
using GameSystem.UI;

namespace Game.Page
{
	/// <summary>
	/// フレンド(お気に入り)リストのコンテンツフィラー.
	/// </summary>
	public class VisitListContentFiller : ListContentFiller<VisitListItem, FriendListData.Friend>
	{
		#region プロトタイプ
		private void Awake()
		{
			base.Awake();
		}
		#endregion
	}
}
