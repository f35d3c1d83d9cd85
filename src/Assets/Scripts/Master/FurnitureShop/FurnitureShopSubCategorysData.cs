/*
 * Models the furniture sub-category response: each entry links a category_id to a
 * unity_category_id and unity_sub_category and carries both a name and a unity_name, while data
 * holds its own status next to the array.
 */
using GameSystem;
using UnityEngine;

namespace Master.FurnitureShop
{
    public class FurnitureShopSubCategorysData : ErrorCode
    {
        [System.Serializable]
        public class Category
        {
            public int category_id;
            public int unity_category_id;
            public int unity_sub_category;
            public string name;
            public string unity_name;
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
