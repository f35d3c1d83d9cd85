/*
 * Furniture inventory response. Each Inventory row is a furniture entry that also serves as an
 * item for the selection view and the icon loader. A row can group same-kind entries in m_SameItem
 * to count used and unused copies. It keeps per-slot room decoration use flags in a byte array.
 * Data carries the rows and a next_page value for paging.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Proto.Room
{
    [System.Serializable]
    public class FurnitureListData : ErrorCode
    {
        public Data data;

        /// <summary>
        /// 在庫情報
        /// </summary>
        [System.Serializable]
        public class Inventory : GameSystem.UI.ItemSelectionViewItem.IItem,Game.Asset.IconLoader.IIconLoaderItem
        {
            /// <summary>
            /// Not serialized, so after deserializing it is the empty list from its initializer;
            /// anything in it is added by code afterwards.
            /// </summary>
            [System.NonSerialized]
            public List<Inventory> m_SameItem = new List<Inventory>();
            public int          id;                 // ID
            public int          status;             // ステータス
            public int          user_id;            // ユーザーID
            public int          furniture_id;       // 家具ID
            public int          dist_flag;          // 配布フラグ
            public bool         use_flag;           // 使用フラグ
            public int          room_id;            // ルームID
            public int          public_flag;        // 公開フラグ
            public int          new_flag;           // Newフラグ
            public int          lock_flag;          // ロックフラグ
            public int          rare;               // レアリティ
            public int          gacha_id;           // lot_id
            public int          inventory_id;       // inventory_id
            public string       gacha_name;         // ガチャ名
            public string       description;        // 説明文
            /// <summary>
            /// One byte per decoration slot, where nonzero means in use; read through DecoUse and
            /// written through SetDecoUse.
            /// </summary>
            public byte[]	    deco_use_flag;      // ルームデコ番号使用確認JSON内の使用BYTE
            public bool         m_NumSizeCheck;     // サイズ確認結果
            public bool         view_use_flag;      // 表示用 other用などのuseフラグ
            public Texture2D    icon;

            /// <summary>
            /// 現在有るデコ＋１番までを使用可能か確認
            /// </summary>
            public bool DecoUse(int index)
            {
                // Returns false when there is no array, when the index is past its end, or when
                // the slot byte is 0. Any nonzero byte reads as in use.
                if(deco_use_flag == null)
                {
                    return false;
                }
                if(deco_use_flag.Length <= index)
                {
                    return false;
                }
                if(deco_use_flag[index] == 0)
                {
                    return false;
                }
                return true;
            }

            public void SetDecoUse(int index, bool flag)
            {
                // With no array this does nothing, so a missing array is never created here.
                if(deco_use_flag == null)
                {
                    return;
                }
                // Grows the array to index+1 with new slots zero. Example: length 2 and
                // SetDecoUse(4, true) give length 5, with slots 2 and 3 at 0 and slot 4 at 1.
                // Array.Resize stores a new array in the field, so holders of the old array don't
                // see the change.
                if (deco_use_flag.Length <= index)
                {
                    //要素数を拡張する
                    System.Array.Resize(ref deco_use_flag, index + 1);
                }



                deco_use_flag[index] = (flag == true)? (byte)1 : (byte)0;
            }

            public int GetMaxItem()
            {
                // Copies in the group, capped at 99: 120 entries give 99.
                return (m_SameItem.Count < 99) ? m_SameItem.Count : 99; 
            }

            public int GetNouseItem()
            {
                // Counts group entries with use_flag false. The count stops at 99, though the loop
                // still walks every entry.
                int count = 0;
                foreach(var item in m_SameItem)
                {
                    if(item.use_flag == false && count < 99)
                    {
                        count++;
                    }
                }
                return count;
            }

            public Inventory GetNouseItemData()
            {
                // First unused entry in the group, or null when every entry is used or the group
                // is empty.
                foreach (var item in m_SameItem)
                {
                    if (item.use_flag == false)
                    {
                        return item;
                    }
                }
                return null;
            }

            public bool MyUseItem(int id)
            {
                // True only when an entry with this id is in use; a matching entry that is unused
                // gives false.
                foreach(var item in m_SameItem)
                {
                    if(item.use_flag == true && item.id == id)
                    {
                        return true;
                    }
                }
                return false;
            }

            #region IItem implementation

            /// <summary>
            /// アイコンのテクスチャを返す
            /// </summary>
            /// <returns>The icon.</returns>
            public Texture2D iconTexture
            {
                get { return icon; }
                set { icon = value; }
            }

            public Texture2D GetIcon ()
            {
                return this.icon;
            }

            /// <summary>
            /// アイテムのテキストを返す(表示に使います)
            /// </summary>
            /// <returns>The text.</returns>
            public string GetText()
            {
                // The display name comes from the furniture shop master data by furniture_id, not
                // from this row.
                return Master.Room.FurnitureShopIndexMasterData.Instance[furniture_id].name;
            }

            /// <summary>
            /// アイテムが操作できるかどうかを返す
            /// </summary>
            public bool IsEnable
            {
                // Always enabled, and never selected.
                get{ return true; }

            }

            /// <summary>
            /// アイテムが選択されているかどうかを返す
            /// </summary>
            public bool IsSelected {
                get{ return false; }
            }

            /// <summary>
            /// アイテムの背景色番号を返す
            /// </summary>
            public int ColorIndex
            {
                // ColorIndex and LoadRequestFlag are auto-properties and are not filled from JSON.
                get;
                set;
            }



            /// <summary>
            /// アイコンテクスチャが必要な場合はfalseを
            /// アイコンテクスチャが必要でない場合はtrueを返してください
            /// </summary>
            public bool LoadRequestFlag {
                get; 
                set;
            }

            public string GetInfo ()
            {
                return this.description;
            }

            #endregion
        }

        [System.Serializable]
        public struct Data
        {
            public int status;
            public Inventory[] furniture_inventory;
            /// <summary>
            /// Paging value from the server; an int here, unlike the byte next_page in other lists.
            /// </summary>
            public int next_page;
        }
    }
}
