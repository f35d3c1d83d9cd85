/*
 * Row view for one timeline entry, showing text, time, icon and new mark. Setup runs whenever the
 * row is given an entry. The like button appears only on the player's own entries, and the report
 * button on everyone else's. Liking toggles through one request at a time: m_FineId holds the
 * entry id while a request is pending and -1 when none is.
 */
using UnityEngine;
using UnityEngine.UI;
using GameSystem;
using GameSystem.UI;
using GameSystem.NetWork;
using Game.Network;
using Game.Network.Models;

namespace Game
{
	public class TimelineItem : ListContentItem<TimelineData.Timeline>
	{
		[SerializeField] private RawImage	m_Icon;
		[SerializeField] private Image	m_Image;
		[SerializeField] private Text	m_Time;
		[SerializeField] private Button	m_Fine;
		[SerializeField] private Sprite	m_FineOn;
		[SerializeField] private Sprite	m_FineOff;
		[SerializeField] private Button	m_ReportButton;
		[SerializeField] private HyphenationJpn	mTextScr;
		[SerializeField] private GameObject m_NewMark;

		private TimelineData.Timeline	m_Info;
		/// <summary>
		/// -1 means no like request is pending; otherwise it is the id of the entry the request was
		/// sent for.
		/// </summary>
		private int               	m_FineId;
		private Coroutine	m_FineWeb;
		/// <summary>
		/// The icon texture from the first Setup, restored before each later download.
		/// </summary>
		private Texture m_DefaultTex;

		private void OnDestroy()
		{
			Apis.CancelRequest(m_FineWeb);
		}

		/// <summary>
		/// 各登録要素
		/// </summary>
		public override void Setup( TimelineData.Timeline info )
		{
			m_Info = info;
			// Forces fine to 0 or 1 so the XOR toggles in OnClickFine and FineEnd flip between
			// exactly those two values.
			m_Info.fine = (byte)(m_Info.fine > 0 ? 1 : 0);

			mTextScr.SetText(m_Info.talk);
			m_Time.text = m_Info.talk_datetime.ToString("yyyy-MM-dd HH:mm");

			///アイコン用画像の取得
			if (m_DefaultTex == null)
			{
				// The first Setup captures the texture assigned to the icon. Later Setups put it
				// back so a reused row does not show the previous entry's icon while the new one
				// loads.
				m_DefaultTex = m_Icon.texture;
			}
			else
			{
				m_Icon.texture = m_DefaultTex;
			}

			IconDownloader.Instance.CacheOrDownload(info.iconimage, m_Icon);

			m_FineId = 0;

			m_NewMark.SetActive(m_Info.noread_flag != 0);

			// The player's own entries show the like button with its on or off sprite. Other
			// users' entries show only the report button.
			if( m_Info.user_id == GameManager.Instance.userData.userbase.user_id )
			{
				m_ReportButton.gameObject.SetActive(false);
				m_Fine.gameObject.SetActive(true);
				m_Fine.GetComponentInChildren<Image>().sprite = (m_Info.fine != 0) ? m_FineOn : m_FineOff;
			}
			else
			{
				m_ReportButton.gameObject.SetActive(true);
				m_Fine.gameObject.SetActive(false);
			}
			// Setup ends with no request pending: it cancels any like request from the previous
			// entry, and m_FineId of -1 lets OnClickFine act again.
			m_FineId = -1;
			Apis.CancelRequest(m_FineWeb);
			m_FineWeb = null;
		}

		/// <summary>
		/// 通報
		/// </summary>
		public void OnClickReport()
		{
			PopupManager.Instance.OpenYesNoDialogBox(
				Texts.get(Texts.Category.Common, Texts.Family.Etc, 0),
				() => { 

					WWWForm form = new WWWForm();
					// The player's own user id is sent with the reported entry id.
					form.AddField( "report_user_id", GameManager.Instance.userData.userbase.user_id );
					form.AddField( "kind", 1 ); //1=タイムライン
					form.AddField( "report_id", m_Info.id );

					Apis.WebRequest<ReportData>( "violationreport/report.json", form,
					result => {
						if( result != null && result.status == 0 )
						{
							PopupManager.Instance.OpenOKDialogBox(
								Texts.get(Texts.Category.Common, Texts.Family.Etc, 1),
								null);
						}
						else
						{
							PopupManager.Instance.OpenOKDialogBox(
								Texts.get(Texts.Category.Common, Texts.Family.Etc, 2),
								null);
						}
					},true, true);
				},
				() => {}
			);
		}

		/// <summary>
		/// いいね
		/// </summary>
		public void OnClickFine()
		{
			// Ignores taps while a like request is pending.
			if (m_FineId != -1) return;

			Apis.CancelRequest(m_FineWeb);
			// The flag passed is true when fine is 0 (like) and false when it is 1 (unlike).
			m_FineWeb = Apis.Fine( m_Info.id, (m_Info.fine ^ 1u) == 1, this.FineEnd );
			m_FineId = m_Info.id;
		}

		/// <summary>
		/// リクエストの結果が帰ってきた
		/// </summary>
		private void FineEnd(ErrorCode getData)
		{
			// もうちゃうやん
			if( m_FineId != m_Info.id )
			{
				return;
			}

			if (getData != null && getData.status == 0)
			{
				// The local state flips only after the server reports status 0. A failed request
				// leaves the sprite unchanged but still frees the button.
				m_Info.fine ^= 1;
				m_Fine.GetComponentInChildren<Image>().sprite = (m_Info.fine != 0) ? m_FineOn : m_FineOff;
			}

			m_FineId = -1;
			m_FineWeb = null;
		}
	}
}
