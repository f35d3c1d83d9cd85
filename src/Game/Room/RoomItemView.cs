/*
 * Places furniture skeletons onto the room floor grid and tracks which cells they occupy. AddItem
 * parents a SkeletonRenderer under this view, snaps it to the origin cell, mirrors it when inverse
 * is set, sets its sorting order and marks its footprint cells as used. The removal methods drop
 * items from the tracked list, and AllResetUseFlag rebuilds cell occupancy from scratch out of
 * what remains. A long tap is mapped back to an item's code by matching the picked GameObject
 * against the tracked renderers.
 */
using System.Collections.Generic;
using HedgehogTeam.EasyTouch;
using Proto.Room;
using Spine.Unity;
using UnityEngine;

namespace Game.Room
{
	/// <summary>
	/// 家具の表示.
	/// </summary>
	public class RoomItemView : MonoBehaviour
	{
		[SerializeField]
		private RoomGridCreator roomGridCreator = null;
		[SerializeField]
		private OrderInLayerData orderData = null;

		/// <summary>
		/// Tracking entry for one placed item, keeping its grid origin and footprint so that
		/// occupancy can be recomputed later.
		/// </summary>
		private class ViewItem
		{
			public IItem item;
			public SkeletonRenderer renderer;
			public int x;
			public int y;
			public int width;
			public int depth;
			public bool inverse;
		}

		private List<ViewItem> m_Items = new List<ViewItem>();

		/// <summary>
		/// 家具を置く (position はマスの x, y).
		/// </summary>
		public void AddItem(IItem item, SkeletonRenderer skeletonRenderer, Vector3 position, int width, int depth, bool inverse)
		{
			var viewItem = new ViewItem
			{
				item = item,
				renderer = skeletonRenderer,
				x = (int)position.x,
				y = (int)position.y,
				width = width,
				depth = depth,
				inverse = inverse,
			};
			m_Items.Add(viewItem);

			var trans = skeletonRenderer.transform;
			trans.SetParent(transform);
			// Only the cell's x and y are taken, and the item keeps its own z. The origin must lie
			// inside the grid, since GetGridCell returns null outside it.
			var cellPos = roomGridCreator.GetGridCell(viewItem.x, viewItem.y).transform.position;
			trans.position = new Vector3(cellPos.x, cellPos.y, trans.position.z);

			// 反転指定
			var scale = trans.localScale;
			// Abs comes first so repeated calls give the same result: scale.x is negative exactly
			// when inverse is true.
			scale.x = Mathf.Abs(scale.x) * (inverse ? -1 : 1);
			trans.localScale = scale;

			skeletonRenderer.GetComponent<MeshRenderer>().sortingOrder =
				Utility.CalcRoomItemOrder(viewItem.x, viewItem.y, width, depth, inverse, orderData.roomItemBaseOrder);

			SetUseFlag(viewItem.x, viewItem.y, width, depth, inverse, true);
		}

		/// <summary>
		/// 家具を外す (オブジェクトは呼び出し側が削除).
		/// </summary>
		public void RemoveItem(IItem item)
		{
			// Drops every entry for this item but does not touch cell use flags; DisableGridCell
			// or AllResetUseFlag updates them.
			m_Items.RemoveAll(viewItem => viewItem.item == item);
		}

		/// <summary>
		/// 全家具を外す (オブジェクトは呼び出し側が削除).
		/// </summary>
		public void RemoveAllItems()
		{
			m_Items.Clear();
			AllResetUseFlag();
		}

		/// <summary>
		/// 全家具をオブジェクトごと削除.
		/// </summary>
		public void RemoveItemAndObject()
		{
			foreach (var viewItem in m_Items)
			{
				// Renderers are destroyed here because RemoveAllItems empties m_Items afterwards.
				Destroy(viewItem.renderer.gameObject);
			}
			RemoveAllItems();
		}

		/// <summary>
		/// 家具のあったマスを空ける.
		/// </summary>
		public void DisableGridCell(Vector3 position, int width, int depth, bool inverse)
		{
			SetUseFlag((int)position.x, (int)position.y, width, depth, inverse, false);
		}

		/// <summary>
		/// マスの使用状態を置いてある家具から作り直す.
		/// </summary>
		public void AllResetUseFlag()
		{
			// Clears every cell first, then re-marks the footprints of all items still listed, so
			// a cell shared by two footprints stays used while either remains.
			foreach (var cell in roomGridCreator.GetComponentsInChildren<RoomGridCell>())
			{
				cell.SetUseFlag(false);
			}
			foreach (var viewItem in m_Items)
			{
				SetUseFlag(viewItem.x, viewItem.y, viewItem.width, viewItem.depth, viewItem.inverse, true);
			}
		}

		/// <summary>
		/// 長押しされた家具のコードを返す.
		/// </summary>
		public void OnLongTapStart(Gesture gesture, RoomModel model, ref FurnitureCodeItem item)
		{
			var pickObj = gesture.GetCurrentPickedObject();
			if (pickObj == null)
				return;

			// Matches by the renderer's GameObject; item is left unchanged when the picked object
			// is not a tracked item.
			var viewItem = m_Items.Find(target => target.renderer.gameObject == pickObj);
			if (viewItem != null)
			{
				item = viewItem.item.code;
			}
		}

		/// <summary>
		/// Walks a depth × width footprint from (x, y). Without inverse, depth runs along x and
		/// width along y; with inverse the axes swap. For example, width 2 and depth 1 at (3, 4)
		/// covers (3,4),(3,5) normally and (3,4),(4,4) inverted. Cells outside the grid are
		/// skipped.
		/// </summary>
		void SetUseFlag(int x, int y, int width, int depth, bool inverse, bool flag)
		{
			for (var i = 0; i < depth; i++)
			{
				for (var j = 0; j < width; j++)
				{
					var cell = inverse ? roomGridCreator.GetGridCell(x + j, y + i) : roomGridCreator.GetGridCell(x + i, y + j);
					if (cell != null)
					{
						cell.SetUseFlag(flag);
					}
				}
			}
		}
	}
}
