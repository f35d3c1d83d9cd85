/*
 * Keeps a singleton dictionary of furniture categories keyed by unity_category_id. OnInitialize
 * clears the flag and the dictionary and calls Apis.FurnitureShop.GetFurnitureCategory. A response
 * with status zero or higher fills the dictionary and sets initialized; any other status leaves it
 * empty and initialized false. The indexer reads the dictionary directly.
 */
using Game.Network;
using GameSystem;
using GameSystem.Pattern;

using System.Collections.Generic;
using UnityEngine;

namespace Master.FurnitureShop
{
    public class FurnitureShopCategorysMasterData : Singleton<FurnitureShopCategorysMasterData>
    {
        Dictionary<int, FurnitureShopCategorysData.Category> dict = new Dictionary<int, FurnitureShopCategorysData.Category>();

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
            Apis.FurnitureShop.GetFurnitureCategory(
                (FurnitureShopCategorysData data) =>
                {
                    // Checks the outer ErrorCode status, not data.data.status; e.g. a status of -1
                    // loads nothing.
                    if (data.status >= 0)
                    {
                        for (int i = 0, max = data.data.category.Length; i < max; i++)
                        {
                            // A repeated unity_category_id makes Dictionary.Add throw, leaving
                            // initialized false.
                            dict.Add(data.data.category[i].unity_category_id, data.data.category[i]);
                        }
                        _initializd = true;
                    }
                });
        }

        protected override void OnDispose()
        {
            dict.Clear();
            base.OnDispose();
        }

        /// <summary>
        /// カテゴリー名を取得
        /// </summary>
        public FurnitureShopCategorysData.Category this[int categoryId]
        {
            get
            {
                // An unknown id throws KeyNotFoundException, and so does every id before loading.
                return dict[categoryId];
            }
        }
    }
}
