/*
 * Keeps one instantiated Spine skeleton for each furniture category, as children of this object.
 * Setting DataSource adds each item in turn: an item whose name matches what its category already
 * holds is left alone, and any other item replaces it. Each copy takes its sorting order from the
 * first entry in the category's orders in OrderInLayerData.
 */
using System.Collections.Generic;
using Game.FurnitureShop;
using Spine.Unity;
using UnityEngine;

namespace Game.Room
{
	/// <summary>
	/// 家(壁と床)の表示.
	/// </summary>
	public class HouseItemView : MonoBehaviour
	{
		public interface IItem
		{
			SkeletonRenderer skeletonRenderer { get; }
			Category category { get; }
		}

		[SerializeField]
		private OrderInLayerData orderData = null;

		private Dictionary<Category, SkeletonRenderer> houseItemDict = new Dictionary<Category, SkeletonRenderer>();

		public IEnumerable<IItem> DataSource
		{
			set
			{
				foreach (var item in value)
				{
					SetItem(item.category, item.skeletonRenderer);
				}
			}
		}

		void SetItem(Category category, SkeletonRenderer skeletonRenderer)
		{
			if (houseItemDict.ContainsKey(category))
			{
				// Compares by name only; the copy is renamed to its source's name below, so a
				// second call with the same prefab keeps the existing copy.
				if (houseItemDict[category].name == skeletonRenderer.name)
				{
					return;
				}

				// 同じカテゴリの家は置き換える
				RemoveItem(category);
			}

			var item = Instantiate(skeletonRenderer, transform);
			item.name = skeletonRenderer.name;
			item.GetComponent<MeshRenderer>().sortingOrder = orderData.GetRoomOrders(category)[0];
			houseItemDict[category] = item;
		}

		/// <summary>
		/// カテゴリの家を取得 (なければnull).
		/// </summary>
		public SkeletonRenderer GetItem(Category category)
		{
			SkeletonRenderer item;
			houseItemDict.TryGetValue(category, out item);
			return item;
		}

		/// <summary>
		/// 指定したカテゴリの家を削除する.
		/// </summary>
		public void RemoveItem(Category category)
		{
			if (houseItemDict.ContainsKey(category))
			{
				Destroy(houseItemDict[category].gameObject);
				houseItemDict.Remove(category);
			}
		}

		/// <summary>
		/// 全部外す (家はこの表示のものなので、オブジェクトごと削除).
		/// </summary>
		public void RemoveAllItems()
		{
			// Same as RemoveItemAndObject: every copy is destroyed and the table is emptied.
			RemoveItemAndObject();
		}

		/// <summary>
		/// 全部削除.
		/// </summary>
		public void RemoveItemAndObject()
		{
			foreach (var kvp in houseItemDict)
			{
				Destroy(kvp.Value.gameObject);
			}
			houseItemDict.Clear();
		}
	}
}
