/*
 * Keeps one Spine renderer child per decoration item, keyed by the item's key, and places it,
 * sorts it and gives it a tap collider. Setting DataSource runs SetItem for each item. SetItem
 * reuses the renderer already stored under that key or instantiates a new one. RemoveItem and
 * RemoveItemAndObject destroy renderers and drop their map entries. OnLongTapStart maps a picked
 * renderer back to its room item's furniture code.
 */
using System;
using System.Collections.Generic;
using HedgehogTeam.EasyTouch;
using Spine;
using Spine.Unity;
using UnityEngine;
using GameSystem.Pattern;
using GameSystem.Asset;
using GameSystem.Debugging;
using Game.FurnitureShop;
using Proto.Room;
using UnityEngine.UI;
using UnityObject = UnityEngine.Object;
using GesturePoint = UnityEngine.Vector2;
using WorldPoint = UnityEngine.Vector3;

namespace Game.Room
{
	public class DecoItemView : MonoBehaviour
	{ 
		/// <summary>
		/// SetItem reads these values to build and place one renderer; item links back to the room
		/// item whose code OnLongTapStart returns.
		/// </summary>
		public interface IItem
		{
			SkeletonRenderer skeletonRenderer { get; }
			Category category { get; }
			string colliderSlotName { get; }
			Vector2 pos { get; }
			float scale { get; }
			float rotate { get; }
			bool inverse { get; }
			int key { get; }

			Game.Room.IItem item { get; set; }
		}

		[SerializeField]
		OrderInLayerData orderData = null;
		
		private class DecoSet
		{
			public SkeletonRenderer renderer;
			public IItem item;
		}
	
		/// <summary>
		/// The key is IItem.key, so a second SetItem with the same key updates the stored renderer
		/// instead of creating another.
		/// </summary>
		Dictionary<int, DecoSet> rendererMap = new Dictionary<int, DecoSet>();

		public event System.Action<DecoItemView.IItem, SkeletonRenderer> OnTapDecoItem;
		
		void Awake()
		{           
		}

		public IEnumerable<IItem> DataSource
		{
			set
			{
				foreach (var item in value)
				{
					SetItem(item);
				}
			}
		}
		
		void OnEnable()
		{
		
		}

		void OnDisable()
		{

		}

		void Start()
		{


		}

		void Update()
		{
		}

		private void UpdateView()
		{
		}

		void SetItem(IItem item)
		{
			SkeletonRenderer prefab = (rendererMap.ContainsKey(item.key)) ? rendererMap[item.key].renderer : UnityObject.Instantiate(item.skeletonRenderer);
			prefab.transform.SetParent(transform);
			rendererMap[item.key] = new DecoSet()
			{
				renderer = prefab,
				item = item
			};

			//コライダーつける
			Utility.CreatePolygonCollider2DByBoundingBox(prefab.gameObject, prefab.skeleton, item.colliderSlotName);
		
			var meshRenderer = prefab.GetComponent<MeshRenderer>();
			// Uses the first entry of the category's room orders, so that list must not be empty.
			meshRenderer.sortingOrder = orderData.GetRoomOrders(item.category)[0];

			//場所移動
			var pos = new Vector3(item.pos.x, item.pos.y, 0);
			prefab.transform.localPosition = pos;
			
			Vector3 scale = Vector3.one;
			// Mirroring flips only x before the uniform factor is applied, e.g. inverse with scale
			// 1.41 gives (-1.41, 1.41, 1.41).
			if(item.inverse)
			{
				scale.x = -scale.x;
			}
			
			prefab.transform.localScale = scale * item.scale;

			//回転
			prefab.transform.rotation = Quaternion.identity;
			// Rotation is reset first so that a reused renderer gets item.rotate degrees about z
			// as an absolute angle, not added to its old angle.
			prefab.transform.Rotate(new Vector3(0, 0, item.rotate));
		}

		/// <summary>
		/// 指定したアイテムを削除する
		/// </summary>
		public void RemoveItem(Game.Room.IItem _item)
		{
			// The key is removed after the loop because the Dictionary can't be changed while it
			// is being enumerated; -1 marks no match.
			int targetKey = -1;
			
			foreach (var kvp in rendererMap)
			{
				DecoSet set = kvp.Value;
				DecoItemViewModel.ViewItem item = set.item as DecoItemViewModel.ViewItem;
				// Each stored item is read as DecoItemViewModel.ViewItem and matched on both the
				// id and the decoId of its room item.
				if ( item.item.id == _item.id && item.item.decoId == _item.decoId )
				{
					UnityEngine.Object.Destroy (set.renderer.gameObject); //ゲームオブジェクトごと消す

					targetKey = kvp.Key;
				}
			}

			if (targetKey != -1)
			{
				rendererMap.Remove (targetKey);
			}

		}

		public void OnLongTapStart (Gesture gesture,  RoomModel model, ref FurnitureCodeItem item)
		{
			// item is left unchanged when nothing is picked, when the pick has no
			// SkeletonRenderer, or when that renderer isn't one stored here.
			var pickObj = gesture.GetCurrentPickedObject ();
			if (pickObj == null)
				return;
			var renderer = pickObj.GetComponent<SkeletonRenderer>();
			if (renderer == null)
				return;
			
			foreach (var kvp in this.rendererMap)
			{
				if (kvp.Value.renderer != renderer)
					continue;
				item = kvp.Value.item.item.code;
				return;
			}
		}

		/// <summary>
		/// アイテム再構築
		/// </summary>
		public void RecreateItem()
		{

		}

		/// <summary>
		/// アイテム削除
		/// </summary>
		public void RemoveItemAndObject()
		{
			foreach (var kvp in rendererMap)
			{
				UnityEngine.Object.Destroy(kvp.Value.renderer.gameObject);
				UnityEngine.Object.Destroy(kvp.Value.renderer);
			}
			
			rendererMap.Clear();
		}
	}
}
