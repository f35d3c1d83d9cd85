/*
 * Friend-screen state that fills the shared Friend list from friend/getacceptlist.json and offers
 * accept and deny buttons per entry. Both buttons confirm through Friend.Dialog and send the
 * entry's user_id, while the other friend states send to_user_id. The entry is removed from the
 * list only when the request succeeds.
 */
using Arbor;
using UnityEngine;
using TMPro;

namespace Game.Page
{
    public class FriendAccept : StateBehaviour
    {
        [SerializeField]
        private Friend m_Friend = null;
        [SerializeField]
        private FriendItem m_Prefab = null;

        /*--------------------------------------------------*/
        public override void OnStateAwake()
        {
        }
        public override void OnStateBegin()
        {
            // Points the shared list at this endpoint and item prefab each time the state begins.
            m_Friend.SetFriendMode("friend/getacceptlist.json", m_Prefab);
        }
        public override void OnStateEnd()
        {
        }
        /// <summary>拒否</summary>
        public void OnDenyClicked(FriendItem friend)
        {
            m_Friend.Dialog(Texts.get(Texts.Category.Friend, Texts.Family.Dialog, 2),
              "friend/deny.json", friend.m_Info.user_id,
              (bool success) =>
              {
                  // A failed request leaves the entry in the list.
                  if (success)
                      m_Friend.RemoveFriend(friend.m_Info);
              });
        }
        /// <summary>承認</summary>
        public void OnAcceptClicked(FriendItem friend)
        {
            m_Friend.Dialog(Texts.get(Texts.Category.Friend, Texts.Family.Dialog, 3),
              "friend/accept.json", friend.m_Info.user_id,
              (bool success) =>
              {
                  if (success)
                      m_Friend.RemoveFriend(friend.m_Info);
              });
        }
    }
}
