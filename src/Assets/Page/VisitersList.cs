/*
 * Represents one footprint row. Setup fills the name, icon and time from a Footstamp entry and
 * toggles badges for friend status and for the pet and fine stamps in each direction.
 */
using UnityEngine;
using UnityEngine.UI;
using GameSystem.Pattern;
using GameSystem.NetWork;
using GameSystem.UI;
using Game.Network;

namespace Game.Page
{
	/// <summary>
	/// 足跡アイテム.
	/// </summary>
	public class VisitersListItem : ListContentItem<FootstampData.Footstamp>
	{
		#region フィールド

		[SerializeField]
		private RawImage m_Icon;

		[SerializeField]
		private Text m_UserName;

		[SerializeField]
		private Text m_Time;

		[SerializeField]
		private GameObject m_IsFriend;

		[SerializeField]
		private GameObject m_IsPet;

		[SerializeField]
		private GameObject m_IsLike;

		[SerializeField]
		private GameObject m_ResponsePet;

		[SerializeField]
		private GameObject m_ResponseLike;

		private Texture m_DefaultTex;
		#endregion

		#region プロパティ
		public FootstampData.Footstamp m_Info { get; private set; }
		#endregion

		#region メソッド
		#region ListContentItem
		public override void Setup(FootstampData.Footstamp info)
		{
			m_Info = info;
			this.m_UserName.text = m_Info.name;

			// The first call remembers the row's own texture and later calls restore it, so a
			// reused row never keeps the previous visitor's icon when iconimage is empty.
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
			m_IsFriend.SetActive(m_Info.friend_flag);

			m_Time.text = m_Info.regist_date;

			// A nonzero value shows its badge and zero hides it. Because every badge is set on
			// each call, reused rows carry nothing over.
			m_IsPet.SetActive(m_Info.pet_stamp != 0);
			m_IsLike.SetActive(m_Info.fine_stamp != 0);
			m_ResponsePet.SetActive(m_Info.visit_pet_stamp != 0);
			m_ResponseLike.SetActive(m_Info.visit_fine_stamp != 0);
		}
		#endregion
		#endregion
	}
}
