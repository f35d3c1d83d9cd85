/*
 * Page listing users on the logged-in user's block list, fetched from "blacklist/list.json" in
 * Awake and again in OnStateBack. The ListView pulls the row count, row type and row contents
 * through the IItemListView methods. Clicking a row asks for confirmation and toggles the block
 * with the add or delete API, then updates only the local flag and that row. The profile button
 * opens OtherProfile for that user.
 */
using GameSystem.UI;
using System;
using UnityEngine;
using Game.Network;
using UnityEngine.UI;
using GameSystem.Pattern;
using Game.Asset;
using GameSystem;

namespace Game.Page
{
    public class BlockList : PageBehaviour, ListView.IItemListView
    {
        /// <summary>
        /// ブロック一覧データ
        /// </summary>
        [Serializable]
        class BlockListData : ErrorCode
        {
            /// <summary>
            /// ユーザー
            /// </summary>
            [Serializable]
            public class User
            {
                public int id;                //ID
                public int user_id;           //ユーザーID
                public int to_user_id;        //ユーザーID
                public int status;            //ステータス(0は無効、1は有効)
                public string regist_date;    //登録日
                public string name;           //ユーザー名
                public int lv;                //レベル
                public string iconimage;      //プロフィール画像
                /// <summary>
                /// Starts true for each entry. OnClicked flips it after a successful add or delete,
                /// so a user can be unblocked and blocked again without a refetch.
                /// </summary>
                public bool isBlocked = true; //ブロック中か
            }

            /// <summary>
            /// データ
            /// </summary>
            [Serializable]
            public class Data
            {
                public User[] list;               //ブロックユーザー一覧
            }

            public Data data;
        }

        [SerializeField]
        private ListViewItem item;          //アイテムの元
        [SerializeField]
        private ListView itemList = default;//リスト
        /// <summary>
        /// Null until the first response; GetItemCount returns 0 meanwhile.
        /// </summary>
        private BlockListData listData;     //ブロック一覧データ

        // Awake
        private void Awake()
        {
            base.Awake();
            UpdateList();
        }

        // ステート背面に移行した時に呼ばれます
        public override void OnStateBack()
        {
            base.OnStateBack();
            // Refetches on each OnStateBack, replacing listData and refreshing the view.
            UpdateList();
        }

        /// <summary>
        /// ブロック一覧の更新
        /// </summary>
        private void UpdateList()
        {
            Apis.WebRequest<BlockListData>("blacklist/list.json", new WWWForm(), (BlockListData data) =>
            {
                listData = data;
                // Re-initializes the view with this page as the data source and the item template,
                // then refreshes it.
                itemList.Init(this, item.gameObject);
                itemList.RefreshContent();
            }, true, false);
        }

        // ListView.IItemListView.OnUpdateItem
        public void OnUpdateItem(int index, int itemType, GameObject obj)
        {
            ListViewItem item = obj.GetComponent<ListViewItem>();
            BlockListData.User user = listData.data.list[index];

            if (item != null)
            {
                item.index = index;
                Singleton<IconLoader>.Instance.LoadAvatarIcon(item.image, user.iconimage);
                item.body = user.name;
                // Type 0 (blocked) shows Profile UI text 21; type 1 shows text 20.
                if (itemType == 0)
                    item.info = Texts.get(Texts.Category.Profile, Texts.Family.UI, 21);
                else
                    item.info = Texts.get(Texts.Category.Profile, Texts.Family.UI, 20);
            }
        }

        // ListView.IItemListView.GetItemCount
        public int GetItemCount()
        {
            if (listData == null)
                return 0;

            return listData.data.list.Length;
        }

        // ListView.IItemListView.GetItemType
        public int GetItemType(int index)
        {
            // The row type comes from the local isBlocked flag: 0 when blocked, 1 when not.
            return listData.data.list[index].isBlocked ? 0 : 1;
        }

        /// <summary>
        /// クリック時
        /// </summary>
        public void OnClicked(ListViewItem item)
        {
            if (item != null)
            {
                // Ignores an index beyond the current list, such as one left over after a refetch
                // shrank it.
                if (listData.data.list.Length <= item.index)
                    return;

                BlockListData.User user = listData.data.list[item.index];

                // A blocked user gets dialog 11 and a delete request; an unblocked user gets
                // dialog 10 and an add request.
                PopupManager.Instance.OpenYesNoDialogBox(Texts.format(Texts.Category.Profile, Texts.Family.Dialog, user.isBlocked ? 11 : 10, user.name), () =>
                {
                    WWWForm form = new WWWForm();
                    form.AddField("to_user_id", user.to_user_id);
                    
                    Apis.WebRequest<StatusCode>(user.isBlocked ? "blacklist/delete.json" : "blacklist/add.json", form, (StatusCode data) =>
                    {
                        if (data != null && data.status == 0)
                        {
                            // Flips the flag only on status 0, then redraws just this row with its
                            // new type.
                            user.isBlocked = !user.isBlocked;
                            OnUpdateItem(item.index, GetItemType(item.index), item.gameObject);
                        }
                    }, true, false);
                }, null);
            }
        }

        /// <summary>
        /// プロフィールクリック時
        /// </summary>
        /// <param name="item">クリックされたアイテム</param>
        public void OnClickedProfile(ListViewItem item)
        {
            var friend = listData.data.list[item.index];

            // Passes the blocked user's to_user_id under "user_id", not the entry's own user_id.
            ParamTable(this, "user_id", friend.to_user_id);
            GotoNext("OtherProfile");
        }
    }
}
