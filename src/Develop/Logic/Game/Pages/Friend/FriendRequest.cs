/*
 * State that fills the shared Friend list from friend/getrequestlist.json. Its cancel button
 * confirms through Friend.Dialog, sends to_user_id to friend/cancel.json, and drops the entry on
 * success.
 */
using Arbor;
using UnityEngine;
using TMPro;

namespace Game.Page
{
    public class FriendRequest : StateBehaviour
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
            m_Friend.SetFriendMode("friend/getrequestlist.json", m_Prefab);
        }
        public override void OnStateEnd()
        {
        }
        /// <summary>リクエスト取消</summary>
        public void OnCancelClicked(FriendItem friend)
        {
            m_Friend.Dialog(Texts.get(Texts.Category.Friend, Texts.Family.Dialog, 1),
              "friend/cancel.json", friend.m_Info.to_user_id,
              (bool success) =>
              {
                  // A failure leaves the list unchanged.
                  if (success)
                      m_Friend.RemoveFriend(friend.m_Info);
              });
        }
    }
}
