/*
 * Friend list and fine list responses share one Friend row shape. FriendListData.Data accepts rows
 * under either the friendlist key or the list key, and after deserializing, friendlist is the
 * field to read.
 */
using System;
using UnityEngine;

/// <summary>
/// フレンドリスト一覧取得
/// </summary>
[Serializable]
public class FriendListData : ErrorCode
{
    public Data data;

    [System.Serializable]
    public class Friend
    {
        public int id; //あゆにーく識別番号
        public int user_id;
        public int to_user_id;
        public string modify_date; //更新日
        public string name;
        public int lv; //レベル
        public string iconimage;
        public bool friend_flag;
        public bool fine_flag;
        public bool pet_flag;
    }

    [Serializable]
    public class Data : ISerializationCallbackReceiver
    {
        public Friend[] friendlist;
        /// <summary>
        /// 必要があれば、アクセサからラップすることでI/Fを狭められると思う
        /// </summary>
        public Friend[] list;
        public byte next_page;

        /// <summary>
        /// デシリアライズ時に呼び出されます。
        /// </summary>
        public void OnAfterDeserialize()
        {
            // Runs after JsonUtility fills the fields. When only list was sent, friendlist is
            // pointed at the same array, so both fields reference one array. When friendlist was
            // present it is kept, even if list is also set.
            if (friendlist == null && list != null)
            {
                friendlist = list;
            }
        }

        /// <summary>
        /// シリアライズ時に呼び出されます。
        /// </summary>
        public void OnBeforeSerialize()
        { }
    }
}

/// <summary>
/// フレンドリスト一覧取得
/// </summary>
[Serializable]
public class FineListData : ErrorCode
{
    public Data data;
    [System.Serializable]
    public class Data
    {
        public FriendListData.Friend[] finelist;
        public byte next_page;
    }
}
