/*
 * Loads the furniture shop index: FurnitureShopIndexData models the response, and each Furniture
 * entry parses its publish start and end strings into DateTime after deserialization.
 * FurnitureShopIndexMasterData is a singleton that fetches it through Apis.FurnitureShop.Index.
 * For a response with status zero or higher it keeps the raw array and a dictionary keyed by id,
 * where the first entry with a given id wins, then sets initialized. Lookups by id return null for
 * unknown ids instead of throwing.
 */
using Game.Network;
using GameSystem;
using GameSystem.Common;
using GameSystem.Pattern;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Master.Room
{
    /// <summary>
    /// ルームファニチャーインデックスデータ
    /// </summary>
    public class FurnitureShopIndexData : ErrorCode
    {
        [System.Serializable]
        public class Furniture : ISerializationCallbackReceiver
        {
            public int id;                  //ファニチャーID
            public int category_id;         //カテゴリーID
            public string name;             //ファニチャー名
            public int status;              //有効/無効
            public string publish_start_date;        //配信開始時間
            public string publish_end_date;          //配信終了時間

            /// <summary>
            /// Filled by OnAfterDeserialize from the two string fields above.
            /// </summary>
            public DateTime publish_end;        //配信終了時間
            public DateTime publish_start;      //配信開始時間
            public string regist_date;          //登録日
            public int price;               //販売価格
            public byte shop_flag;         //ショップフラグ  0-出現　1-推し　2-報酬　3-非出現
            public int num;

            public string prefab_name;      //ファニチャー配置場所プレファブ名
            public Rarity rare;             //レア度
            public string shopimage;        //ショップ画像名
            public string[] decoimage;      //実装配置用画像名
            public string description;      //説明  

            //-----------------------------------------------------
            public int Count
            {
                // Number of deco images but at least 1: null or empty gives 1 and three names give
                // 3, so a loop over Count always runs at least once.
                get
                {
                    if (decoimage == null)
                        return 1;

                    if (decoimage.Length == 0)
                        return 1;

                    return decoimage.Length;
                }
            }
            
            /// <summary>
            ///  デコイメージ置き場取得
            /// </summary>
            public string DecoImageName ( int i )
            {
                // Indexes decoimage directly, so i must be below decoimage.Length; Count reports 1
                // even for a null or empty array.
                var furn = this;
                return furn.decoimage[i];
            }

            //------------------------------------------------------
            // ISerializationCallbackReceiver
            //------------------------------------------------------
            public void OnAfterDeserialize()
            {
                // Both strings must match this exact format under the invariant culture, or
                // ParseExact throws and deserialization of the entry fails.
                string _formatTime = "yyyy-MM-dd HH:mm:ss";
                publish_end = System.DateTime.ParseExact(publish_end_date, _formatTime, System.Globalization.CultureInfo.InvariantCulture);
                publish_start = System.DateTime.ParseExact(publish_start_date, _formatTime, System.Globalization.CultureInfo.InvariantCulture);
            }

            /// <summary>
            /// Nothing needs converting before serialization.
            /// </summary>
            public void OnBeforeSerialize()
            {
            }
        }

        [System.Serializable]
        public struct Data
        {
            /// <summary>
            /// Inner status; the master data checks only the outer ErrorCode status.
            /// </summary>
            public int status;
            public Furniture[] furniture;
        }

        public Data data;
    }

    public class FurnitureShopIndexMasterData : Singleton<FurnitureShopIndexMasterData>
    {
        Dictionary<int, FurnitureShopIndexData.Furniture> dict = new Dictionary<int, FurnitureShopIndexData.Furniture>();

        private FurnitureShopIndexData.Furniture[] array;

        public override bool initialized
        {
            get
            {
                return _initializd;
            }
        }

        bool _initializd = false;

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Reset so initialized reads false while a new request is pending.
            _initializd = false;

            dict.Clear();
            Apis.FurnitureShop.Index(
                (FurnitureShopIndexData data) =>
                {
                    // Checks the outer ErrorCode status; a negative status leaves the dictionary
                    // empty and initialized false.
                    if (data.status >= 0)
                    {
                        for (int i = 0, max = data.data.furniture.Length; i < max; i++)
                        {
                            // Repeated ids keep the first entry, while the array below still holds
                            // every entry, duplicates included.
                            if (dict.ContainsKey(data.data.furniture[i].id)) continue;
                            dict.Add(data.data.furniture[i].id, data.data.furniture[i]);
                        }
                        array = data.data.furniture;
                        _initializd = true;
                    }
                });
        }

        protected override void OnDispose()
        {
            // Only the dictionary is cleared; furnitureArray keeps its last value.
            dict.Clear();
            base.OnDispose();
        }

        /// <summary>
        /// Furnitureマスターを取得
        /// </summary>
        public FurnitureShopIndexData.Furniture this[int id]
        {
            get
            {
                // An unknown id, or any id before loading, returns null.
                if (!dict.ContainsKey(id)) return null;
                return dict[id];
            }
        }

        /// <summary>
        /// Null until the first response with status zero or higher, then in response order.
        /// </summary>
        public FurnitureShopIndexData.Furniture[] furnitureArray
        {
            get { return array; }
        }

    }
}
