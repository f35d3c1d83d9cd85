/*
 * Lists notices on the post page and opens each one in a web view. On state begin the list is
 * cleared and the new-mail counts are refetched, and only then is info/list.json requested. Each
 * returned notice is marked read when its id is in the saved info cache, becomes a list row, and
 * rows are shown newest id first. Clicking a row sets m_CloseLock and shows the notice URL, and
 * once the view closes the notice is recorded as read.
 */
using System.Collections;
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
using Game.State;
using Game.Network;

namespace Game.Page
{
	public class PostNotice : StateBehaviourEx
	{
		[SerializeField] private
		PostRoot m_Root;

		[SerializeField] private
		GameObject m_NewIcon;

		/// <summary>
		/// Guards GetListItem against overlapping requests; it is set before the request starts and
		/// cleared in the response callback.
		/// </summary>
		private
		bool m_IsLoad;

		/// <summary>
		/// True while a notice web view is open; it blocks further clicks and holds OpenInfoView
		/// until CloseInfo clears it.
		/// </summary>
		private
		bool m_CloseLock = false;

		private
		InfoData.Info m_Infodata;

		List<InfoData.Info> m_List = new List<InfoData.Info>();

		private
		PostItem m_PostItem;

		MyPageViewModel m_StartcallScr;

		private Coroutine m_Web;

		#region 状態
		public override void OnStateBegin()
		{
			if(m_NewIcon != null)
			{
			}

			m_Root.contentFiller.Clear();
			m_Root.contentFiller.RebuildContent();
			m_List.Clear();
			m_IsLoad = false;
			Main.Instance.ReGetNewMails(() =>
				{
					GetListItem(0);
				});
		}

		public override void OnStateEnd()
		{
			// Cancelling here keeps a late response from filling the list after the state has
			// ended.
			Apis.CancelRequest(m_Web);
			m_Web = null;

			base.OnStateEnd();
		}

		#endregion
		#region リスト

		private
		void GetListItem(int index)
		{
			if (m_IsLoad)
				return;
			
			m_IsLoad = true;
			m_List.Clear();

			var gamemgr = GameSystem.GameManager.Instance;

			var itemlist = new List<PostRoot.PostItemData>();

			var form = new WWWForm();
			m_Web = Apis.WebRequest<InfoData>("info/list.json", form, result =>
			{
				foreach (var i in result.data.info)
				{
					// Reset first so that only ids found in the saved read cache end up with
					// readflag 1, which makes the row's isnew false.
					i.readflag = 0;
					foreach (var j in gamemgr.saveData.mInfoCache)
					{
						if (j == i.id)
						{
							i.readflag = 1;
						}
					}

					m_List.Add(i);

					// The category is shifted down by one, so category_id 1 becomes 0.
					var item = new PostRoot.PostItemData()
					{
						name = " ",
						m_itemData = i,
						id = i.id,
						title = i.title,
						isnew = i.readflag == 0 ? true : false,
						callback = OnNoticeClicked,
						iconcallback = m_Root.OnClickIcon,
						iconenable = false,
						category = i.category_id - 1
					};

					itemlist.Add(item);
				}

				// Sorts descending by id, so ids 3, 7, 5 are shown as 7, 5, 3.
				itemlist.Sort((a, b) =>
					{
						return b.id - a.id;
					});

				m_Root.AddMailItems(itemlist.ToArray());
				m_IsLoad = false;
				m_Web = null;
			}, true, false);
		}
		#endregion

		#region
		void CloseInfo()
		{
			m_CloseLock = false;
		}

		IEnumerator OpenInfoView()
		{
			var gamemgr = GameSystem.GameManager.Instance;
			m_CloseLock = true;

			var url = m_Infodata.url;
			SingletonMonoBehaviour<WebManager>.Instance.Show(url, CloseInfo);
			// Waits until the web view's close callback runs CloseInfo.
			yield return new WaitWhile(() =>
				{
					return m_CloseLock;
				});

			if (gamemgr != null)
			{
				gamemgr.ReadSet( m_Infodata );
			}

			// The clicked row is updated only after the view is closed, and then the stored notice
			// is dropped.
			m_PostItem.ReadSet();
			m_Infodata = null;
		}
		#endregion

		public void OnNoticeClicked(object itemData, PostItem postitem)
		{
			if (m_CloseLock == true)
				return;
			m_Infodata = (InfoData.Info)itemData;
			m_PostItem = postitem;
			StartCoroutine( OpenInfoView() );
		}
	}
}
