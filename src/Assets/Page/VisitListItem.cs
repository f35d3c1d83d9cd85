/*
 * Represents one row of the friend list. Setup shows an entry's name and icon, and a tap forwards
 * the entry's user_id to VisitList.OnUserClicked.
 */
using UnityEngine;
using UnityEngine.UI;
using GameSystem.Pattern;
using GameSystem.NetWork;
using GameSystem.UI;

namespace Game.Page
{
	/// <summary>
	/// フレンド(お気に入り)リストアイテム.
	/// </summary>
	public class VisitListItem : ListContentItem<FriendListData.Friend>
	{
		#region フィールド
		[SerializeField]
		private VisitList	m_VisitList = null;

		[SerializeField]
		private RawImage	m_Icon		= null;

		[SerializeField]
		private Text		m_UserName	= null;
		
		private Texture		m_DefaultTex;
		#endregion

		#region プロパティ
		public FriendListData.Friend m_Info { get; private set; }
		#endregion

		#region メソッド
		#region ListContentItem
		public override void Setup(FriendListData.Friend info)
		{
			m_Info = info;
			m_UserName.text = m_Info.name;

			// The first Setup remembers the row's original texture, and later Setups restore it.
			// This keeps a reused row with no iconimage from showing the previous user's icon.
			if (m_DefaultTex == null)
			{
				m_DefaultTex = m_Icon.texture;
			}
			else
			{
				m_Icon.texture = m_DefaultTex;
			}
			if (!string.IsNullOrEmpty(info.iconimage))
			{
				IconDownloader.Instance.CacheOrDownload(info.iconimage, m_Icon);
			}
		}
		#endregion

		public void OnUserClicked()
		{
			m_VisitList.OnUserClicked(m_Info.user_id);
		}
		#endregion
	}
}
