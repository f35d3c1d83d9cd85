/*
 * Friends page whose list source is chosen at run time. SetFriendMode sets the API path and row
 * prefab, clears the list and requests page 1. After that, the filler's GetListItem callback
 * fetches further pages once the last row is reached. Rows are kept unique by user_id, and Dialog
 * wraps a confirm-then-post action that reports the outcome to its caller.
 */
using System;
using Game.Network;
using GameSystem.Pattern;
using GameSystem.UI;
using System.Linq;
using UnityEngine;
using LitJson;
using UnityEngine.UI;

namespace Game.Page
{
    public class Friend : PageBehaviour
    {
        [SerializeField]
        private FriendContentFiller m_ContentFiller = default;

        public FriendContentFiller contentFiller { get { return m_ContentFiller; } }

        /// <summary>
        /// Null until SetFriendMode is called; GetListItem does nothing while it is empty.
        /// </summary>
        private string m_Api;

        private int m_PageNo = 0;
        private bool m_NextPage = false;
        private bool m_IsLoad = false;

        /// <summary>
        /// Handle to the pending list request, kept so that a mode switch can pass it to
        /// Apis.CancelRequest.
        /// </summary>
        private Coroutine m_Web;

        private void Awake()
        {
            base.Awake();

            m_ContentFiller.m_GetListItemDelegate += GetListItem;
        }

        public override void OnStateBegin()
        {
            base.OnStateBegin();
            Audios.PlayBgm(2, true);
        }

        /// <summary>
        /// プロフィールクリック時
        /// </summary>
        public void OnProfileClicked(FriendItem friend)
        {
            ParamTable(this, "user_id", friend.m_Info.user_id);
            GotoNext("OtherProfile");
        }

        public void OnSearchClicked()
        {
            GotoNext("UserSearch");
        }

        public void SetFriendMode(string api, FriendItem prefab)
        {
            // The pending request is handed to Apis.CancelRequest before the reset below, because
            // a page 1 request for the new API follows at once.
            Apis.CancelRequest(m_Web);
            m_Web = null;

            m_Api = api;

            m_PageNo = 1;
            m_NextPage = true;
            m_IsLoad = false;
            m_ContentFiller.Clear();
            m_ContentFiller.RebuildContent();
            m_ContentFiller.SetPrefab(prefab);
            m_ContentFiller.SetNothing(false);

            GetListItem(0);
        }

        private void GetListItem(int index)
        {
            if (string.IsNullOrEmpty(m_Api))
                return;

            if (m_IsLoad == true)
                return;

            // With 10 rows loaded, only index 9 or above fetches page m_PageNo, and only while the
            // last response had a nonzero next_page.
            if (index >= m_ContentFiller.GetItemCount() - 1 && m_NextPage)
            {
                WWWForm form = new WWWForm();
                form.AddField("page", m_PageNo);
                
                m_Web = Apis.WebRequest<FriendListData>(m_Api, form, (result) =>
                {
                    if (result != null)
                    {
                        AddFriends(result.data.friendlist);
                        m_PageNo++;
                        m_NextPage = result.data.next_page != 0;
                    }
                    // Both are cleared even on a null result, so the next GetListItem call can
                    // retry the same page.
                    m_IsLoad = false;
                    m_Web = null;
                }, true, false);

                m_IsLoad = true;
            }
        }

        /// <summary>
        /// フレンド追加
        /// </summary>
        public void AddFriends(FriendListData.Friend[] friends)
        {
            // Null or empty input adds nothing but still refreshes the filler.
            if (friends != null && friends.Length > 0)
            {
                // The Select is deferred, so each Contains sees rows added earlier in this loop,
                // and a user_id repeated within one batch is added once.
                var containsList = m_ContentFiller.itemList.Select(t => t.user_id);
                foreach (var friend in friends)
                {
                    if (!containsList.Contains<int>(friend.user_id))
                    {
                        m_ContentFiller.AddItem(friend);
                    }
                }
            }
            m_ContentFiller.RefleshContent();
        }

        /// <summary>
        /// 消去
        /// </summary>
        public void RemoveFriend(FriendListData.Friend friend)
        {
            m_ContentFiller.RemoveItem(friend);
            m_ContentFiller.RefleshContent();
        }

        /// <summary>
        /// ダイアログ
        /// </summary>
        public void Dialog(string body, string api, int toUserId, Action<bool> EndFunc)
        {
            PopupManager.Instance.OpenYesNoDialogBox(body,
              () =>
              { // YES選択時の処理
                  WWWForm form = new WWWForm();
                  form.AddField("to_user_id", toUserId);

                  Apis.WebRequest<ErrorCode>(api, form,
                      (result) =>
                      {
                          if (result != null && result.status == 0)
                          {
                              EndFunc.Invoke(true);
                          }
                          else
                          {
                              EndFunc.Invoke(false);
                          }
                      },
                      true, true);
              },
              () =>
              { //NO選択時の処理
              });
        }
    }
}
