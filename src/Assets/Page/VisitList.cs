/*
 * Shows a paged list of users, either friends or the fine list, chosen by a mode parameter passed
 * in through DontDestroyClass. The content filler calls GetListItem as rows are requested. When
 * the requested index reaches the last row and the server has reported more pages, one request
 * fetches the next page, and AddList appends only entries whose id is not already listed. m_IsLoad
 * blocks overlapping requests until the callback clears it. Tapping a user fetches that user's
 * data and moves to MyPage; the detail button moves to OtherProfile.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Game.Page
{
	/// <summary>
	/// お友達（お気に入り）リスト.
	/// </summary>
	public class VisitList : PageBehaviour
	{
		#region 型定義
		/// <summary>
		/// モード.
		/// </summary>
		public enum Mode
		{
			Friend,
			Cared
		}
		#endregion

		#region 定数
		public const string	MODE = "mode";
		#endregion

		#region フィールド
		[SerializeField]
		private VisitListContentFiller	m_ContentFiller		= null;
		
		private int		m_PageNo;
		private bool	m_NextPage;
		private bool	m_IsLoad;
		private	Mode	m_Mode;
		#endregion

		#region プロトタイプ
		private void Awake()
		{
			base.Awake();

			// The mode is read from the parameter table under MODE, which the opening page must
			// set.
			m_Mode = DontDestroyClass.ParamTable<Mode>(this, MODE);

			switch(m_Mode)
			{
			case Mode.Friend:
				navigationBar.NewSetTitle(Texts.get(Texts.Category.SceneTitle, Texts.Family.Scene, 7), 7);
				break;
			case Mode.Cared:
				navigationBar.NewSetTitle(Texts.get(Texts.Category.SceneTitle, Texts.Family.Scene, 8), 8);
				break;
			}
			
			// Paging starts at page 1 with m_NextPage true so that the first request is allowed.
			m_PageNo	= 1;
			m_NextPage	= true;
			m_IsLoad	= false;
	
			// コンテントフィラーのデリゲートにフレンドリストを取得するメソッドを登録します.
			m_ContentFiller.m_GetListItemDelegate += GetListItem;
		}

		private void Start()
		{
			// With an empty list, GetItemCount() - 1 is -1, and 0 >= -1, so this call loads the
			// first page.
			GetListItem(0);
		}
		#endregion

		#region イベント
		/// <summary>
		/// プロフィールをクリックしたイベント.
		/// </summary>
		public void OnUserClicked(int userId)
		{
			var form = new WWWForm();
			form.AddField("user_id", userId);
			Network.Apis.WebRequest<OtherUserData>("user/getotherdata.json", form, (result)=>{

				if (result != null)
				{
					// These keys are the ones RelayVisit carries on to MyPage. A null result
					// leaves the page unchanged.
					DontDestroyClass.ParamTable(this, "other", null);
					DontDestroyClass.ParamTable(this, "otherUserData", result);
					GotoNext("MyPage");
				}
			});
		}

		/// <summary>
		/// 詳細ボタンをクリックしたイベント.
		/// </summary>
		public void OnProfileClicked(VisitListItem item)
		{
			DontDestroyClass.ParamTable(this, "user_id", item.m_Info.user_id);
			GotoNext("OtherProfile");
		}
		#endregion

		#region メソッド
		/// <summary>
		/// ユーザーリストを取得する.
		/// </summary>
		/// <param name="index"></param>
		private void GetListItem(int index)
		{
			// 取得中はキャンセル.
			if (m_IsLoad)
			{
				return;
			}

			// 範囲外のインデックスが要求された.
			if (index >= (m_ContentFiller.GetItemCount() - 1) && m_NextPage)
			{
				var form = new WWWForm();
				m_IsLoad = true;
				switch(m_Mode)
				{
				case Mode.Friend:
					form.AddField("page", m_PageNo);
					Network.Apis.WebRequest<FriendListData>("friend/getfriendlist.json", form, (result)=>{

						if (result != null)
						{
							AddList(result.data.friendlist);
							m_PageNo++;
							// A next_page of zero marks the last page and stops further requests.
							m_NextPage = result.data.next_page != 0;
						}
						// The flag is cleared even on a null result, so a failed page can be
						// requested again; m_PageNo only advances on success.
						m_IsLoad = false;
					});
					break;
				case Mode.Cared:
					form.AddField("page", m_PageNo);
					// The fine list feeds the same AddList, so its entries share the
					// FriendListData.Friend type.
					Network.Apis.WebRequest<FineListData>("userfine/getfinelist.json", form, (result)=>{
						
						if (result != null)
						{
							AddList(result.data.finelist);
							m_PageNo++;
							m_NextPage = result.data.next_page != 0;
						}
						m_IsLoad = false;
					});
					break;
				default:
					m_IsLoad = false;
					break;
				}
			}
		}

		/// <summary>
		/// リストを追加する.
		/// </summary>
		private void AddList(FriendListData.Friend[] friends)
		{
			if (friends != null && friends.Length > 0)
			{
				// 既存のIDを生成.
				var haves = from t in m_ContentFiller.itemList select t.id;

				// 新規分を追加.
				foreach(var info in friends)
				{
					// 未登録の場合は追加.
					if (!haves.Contains(info.id))
					{
						m_ContentFiller.AddItem(info);
					}
				}
			}

			// Runs even when nothing was added, for example on an empty page.
			m_ContentFiller.RefleshContent();
		}
		#endregion
	}
}
