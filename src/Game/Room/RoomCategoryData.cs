/*
 * Holds the furniture category setup as an editable asset. Each top-level RoomCategory carries tab
 * images, a Kind and a list of RoomFamily sub-tabs, and each family lists the Category values it
 * groups. It also keeps the categories that cannot be removed from the room and the display order
 * for the furniture list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Game.FurnitureShop;
using GameSystem.UI;

namespace Game.Room
{
	/// <summary>
	/// 家具のカテゴリデータ.
	/// 部屋の編集・ショップ・一覧のタブと、カテゴリの並び.
	/// </summary>
	[CreateAssetMenu(menuName = "ルームアイテムデータ作成/RoomCategoryData", fileName = "RoomCategoryData")]
	public class RoomCategoryData : ScriptableObject
	{
		/// <summary>タブの見た目</summary>
		[System.Serializable]
		public class RoomTab : ItemSelectionTabItem.IItem
		{
			public Sprite image;
			public Sprite background;

			public Sprite GetImage()
			{
				return image;
			}

			public Sprite GetBackGroundImage()
			{
				return background;
			}

			public GameObject GetTabPrefab()
			{
				return null;
			}
		}

		[System.Serializable]
		public class RoomFamily : RoomTab
		{
			// カテゴリに分けてる場所
			public Category[] category;
		}

		[System.Serializable]
		public class RoomCategory : RoomTab
		{
			public Kind kind;
			public List<RoomFamily> family;
		}

		public List<RoomCategory> categoryList = new List<RoomCategory>();
		/// <summary>部屋から外せないカテゴリ</summary>
		public List<Category> m_BlockCategoryList = new List<Category>();
		/// <summary>一覧に並べるカテゴリの順</summary>
		public List<Category> m_FurnitureCategorySort = new List<Category>();

		/// <summary>
		/// Searches categories in list order, then families in list order, and returns the image of
		/// the first family whose array contains the category. A category listed in two families
		/// gets the earlier family's image, and null comes back when no family lists it.
		/// </summary>
		public Sprite GetCategorySprite(Category category)
		{
			foreach (var list in categoryList)
			{
				foreach (var family in list.family)
				{
					if (family.category.Any((itemcategory) => itemcategory == category))
						return family.image;
				}
			}
			return null;
		}
	}
}
