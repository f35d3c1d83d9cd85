/*
 * Asset that holds the sorting orders for each furniture category, plus a base order for
 * furniture.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Game.FurnitureShop;

namespace Game.Room
{
	/// <summary>
	/// 部屋のアイテムの表示順.
	/// </summary>
	[CreateAssetMenu(menuName = "ルームアイテムデータ作成/OrderInLayerData", fileName = "OrderInLayerData")]
	public class OrderInLayerData : ScriptableObject
	{
		[System.Serializable]
		public class RoomOrder
		{
			public Category category;
			public int[] orders;
		}

		/// <summary>家具の基準の表示順 (Utility.CalcRoomItemOrder が使う)</summary>
		public int roomItemBaseOrder;

		public List<RoomOrder> roomOrders = new List<RoomOrder>();

		/// <summary>
		/// カテゴリの表示順.
		/// </summary>
		public int[] GetRoomOrders(Category category)
		{
			// Returns the orders of the first entry for the category; when no entry exists, First
			// throws InvalidOperationException, so every category that gets placed needs an entry.
			return roomOrders.First(order => order.category == category).orders;
		}
	}
}
