/*
 * Room furniture layout stored as JSON. FurnitureCode holds an array of placed items and
 * round-trips it with JsonUtility through ToJson and FromJson. Its petData finds the pet among the
 * items by way of master data. Fields marked NonSerialized hold runtime state only and are left
 * out of the JSON.
 */
using System;
using UnityEngine;
using System.Linq;

namespace Proto.Room
{
	[Serializable]
	public class FurnitureCodeItem
	{
		public int    decoId = -1;

		public int    id;
		public int    furniture_id;
		public bool   inverse;
		public int    layer;
		public int    x;
		public int    y;
		public int    scale;
		public int    rotate;

		[NonSerialized]
		public bool   old_inverse;
		[NonSerialized]
		public int    old_x;
		[NonSerialized]
		public int    old_y;
		[NonSerialized]
		public int    old_scale;
		[NonSerialized]
		public int    old_rotate;

		[NonSerialized]
		private Game.Room.IItem mItem;
		public Game.Room.IItem m_Item
		{
			get{ return mItem;}
			set{ mItem = value; }
		}

		public GameSystem.UI.ItemSelectionViewItem.IItem mIItem;

		/// <summary>
		/// Copies the current position, scale, rotation and inverse flag into the matching old_
		/// fields.
		/// </summary>
		public void StockOld()
		{
			old_x = x;
			old_y = y;
			old_scale = scale;
			old_rotate = rotate;
			old_inverse = inverse;
		}
	}

	[Serializable]
	public class FurnitureCode
	{
		public FurnitureCodeItem[] furniture_code;

		/// <summary>
		/// Returns the first item whose furniture_id has a shop master entry with a category that
		/// ConvertKind maps to Pet. Items without a master entry are skipped, and the result is
		/// null when nothing matches.
		/// </summary>
		public FurnitureCodeItem petData
		{
			get
			{
				return furniture_code.Where((item)=>
				{
					bool result = false;
					var furnitureInfo = GameSystem.Pattern.Singleton<Master.Room.FurnitureShopIndexMasterData>.Instance[item.furniture_id];
					if (furnitureInfo != null)
					{
						if (Master.FurnitureShop.FurnitureShopSubCategorysMasterData.ConvertKind(furnitureInfo.category_id) == Game.FurnitureShop.Kind.Pet)
						{
							result = true;
						}	
					}
					return result;
				}).FirstOrDefault();
			}
		}

		public static string ToJson(FurnitureCode furnitureCode) { return JsonUtility.ToJson(furnitureCode); }

		public static FurnitureCode FromJson(string funitureCodeJson) { return JsonUtility.FromJson<FurnitureCode>(funitureCodeJson); }
	}
}
