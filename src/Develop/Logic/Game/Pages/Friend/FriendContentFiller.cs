/*
 * Binds the generic list filler to FriendItem views and FriendListData.Friend entries.
 */
using UnityEngine;
using Arbor;
using UnityEngine.UI;
using GameSystem.UI;
using GameSystem.NetWork;

using Protocol;


namespace Game.Page
{
    public class FriendContentFiller : ListContentFiller<FriendItem, FriendListData.Friend>
    {
    }
}
