/*
 * Configuration asset for the outfit selection tabs: top-level categories each carry an image, a
 * background, an optional tab prefab and a list of families, and each family groups item Category
 * values under its own image. Both nested classes supply their images to ItemSelectionTabItem
 * through its IItem interface, and families return no tab prefab. The asset also holds a category
 * sort order, a taken-off list and a block list. GetCategorySprite maps a Category back to the
 * image of the family that lists it.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Game.Avatar;
using GameSystem.UI;

namespace Game.Avatar
{

    [CreateAssetMenu(menuName = "コーデカテゴリデータ作成/CoordeCategoryData", fileName = "CoordeCategoryData")]
    public class CoordeCategoryData : ScriptableObject
    {
        [System.Serializable]
        public class CoordeFamily : ItemSelectionTabItem.IItem
        {
            public Sprite image;
            public Sprite background;

            // カテゴリに分けてる場所
            public Category[] categorys;

            public Sprite GetImage()
            {
                return image;
            }

            public Sprite GetBackGroundImage()
            {
                return background;
            }

            /// <summary>
            /// Families have no custom tab look, so null is returned.
            /// </summary>
            public GameObject GetTabPrefab()
            {
                return null;
            }
        }

        [System.Serializable]
        public class CoordeCategory : ItemSelectionTabItem.IItem
        {
            public Sprite image;
            public Sprite background;
            public List<CoordeFamily> family;

            public bool FaceCameraSW;

            public Sprite GetImage()
            {
                return image;
            }

            public Sprite GetBackGroundImage()
            {
                return background;
            }

            /// <summary>タブの見た目用のPrefab</summary>
            public GameObject tabPrefab;
            public GameObject GetTabPrefab()
            {
                return tabPrefab;
            }
        }

        public Category[] m_AvatarCalegorySort;
        public Category[] m_AvatarTakenOffCalegory;

#region inspecter
        public List<CoordeCategory> categoryList = new List<CoordeCategory>(); 
        public List<Category> m_BlockCategoryList = new List<Category>(); 

#endregion

        /// <summary>
        /// Searches categories, then their families, in list order and returns the image of the
        /// first family that lists the category, or null if none does. If two families both list
        /// the same category, the earlier one wins.
        /// </summary>
        public Sprite GetCategorySprite(Category category)
        {
            foreach(var list in categoryList)
            {
                foreach(var famcategory in list.family)
                {
                    if(famcategory.categorys.Any( (itemcategory) => itemcategory == category))
                        return famcategory.image;
                }
            }
            return null;
        }
    }
}
