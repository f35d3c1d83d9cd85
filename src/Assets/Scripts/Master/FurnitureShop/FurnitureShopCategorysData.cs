/*
 * Models the furniture category list response: data carries its own status and an array of
 * categories, each with a unity_category_id and a display name.
 */
using GameSystem;
using GameSystem.Pattern;
using UnityEngine;

namespace Master.FurnitureShop
{
    public class FurnitureShopCategorysData : ErrorCode
    {
        [System.Serializable]
        public class Category
        {
            /// <summary>
            /// Key under which FurnitureShopCategorysMasterData stores the category.
            /// </summary>
            public int unity_category_id;
            public string name;
        }

        [System.Serializable]
        public class Data
        {
            public int status;
            public Category[] category;
        }

        public Data data;
    }
}
