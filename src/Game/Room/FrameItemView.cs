/*
 * Shows at most one frame-layer Spine renderer per category under this transform, for the back,
 * frame and effect categories. The first SetItem call runs Init, which fills orderDict with each
 * category's sort order from orderData and a render layer name. SetItem ignores a renderer whose
 * name matches the one already shown for its category. Otherwise it destroys the old renderer and
 * instantiates the new one at this transform's position.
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
using UnityEngine.UI;
using UnityObject = UnityEngine.Object;
using GesturePoint = UnityEngine.Vector2;
using WorldPoint = UnityEngine.Vector3;

namespace Game.Room
{
	public class FrameItemView : MonoBehaviour
	{ 
		[SerializeField]
		OrderInLayerData orderData = null;
		
		public interface IItem
		{
			SkeletonRenderer skeletonRenderer { get; }
			Category category { get; }
		}

		const string directory = "Room/5_frame";
		
		bool inited = false;
		
		class Info
		{
			public int order;
			public string layer = "layer0";

			public Info(int order, string layer)
			{
				this.order = order;
				this.layer = layer;
			}
		}
		
		/// <summary>
		/// Init adds only three categories as keys, so SetItem with any other category throws
		/// KeyNotFoundException at the orderDict lookup.
		/// </summary>
		Dictionary<Category, Info> orderDict = new Dictionary<Category, Info>();
		Dictionary<Category, SkeletonRenderer> frameItemDict = new Dictionary<Category, SkeletonRenderer>();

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

		void Awake()
		{           
		}

		void Init()
		{
			orderDict.Add(Category.DecoBack, new Info(orderData.GetRoomOrders(Category.DecoBack)[0], "render0"));
			orderDict.Add(Category.DecoFrame, new Info(orderData.GetRoomOrders(Category.DecoFrame)[0], "render1"));
			orderDict.Add(Category.DecoEffect, new Info(orderData.GetRoomOrders(Category.DecoEffect)[0], "render1"));
			inited = true;
		}
		
		void SetItem(Category category, SkeletonRenderer skeletonRenderer)
		{
			// Init runs lazily here, so orderData is first read when the first item is set.
			if(!inited)
			{
				Init();
			}

			if (frameItemDict.ContainsKey(category))
			{
				// The names can match because each clone is renamed to its source's name below,
				// which drops the suffix Unity's Instantiate adds.
				if (frameItemDict[category].gameObject.name == skeletonRenderer.name)
				{
					return;
				}
				
				// すでにアイテムがある.カテゴリが同じなので削除する.
				UnityObject.Destroy(frameItemDict[category].gameObject);
				frameItemDict.Remove(category);
			}
			// 生成する
			var prefab = UnityObject.Instantiate(skeletonRenderer);
			prefab.name = skeletonRenderer.name;
			prefab.gameObject.layer = LayerMask.NameToLayer(orderDict[category].layer);
			var meshRenderer = prefab.GetComponent<MeshRenderer>();
			meshRenderer.sortingOrder = orderDict[category].order;
			
			frameItemDict[category] = prefab;
			
			Vector3 p = Vector3.zero + transform.position;
			prefab.transform.position = p;
			
			//前背景はここに追加する
			prefab.transform.parent = this.transform;	
		}

		/// <summary>
		/// 指定したタイプのアイテムを削除する
		/// </summary>
		public void RemoveItem(Game.Room.IItem item)
		{
			// Expects a FrameItem; its category selects the renderer to destroy, and nothing
			// happens if no renderer is shown for that category.
			FrameItem ft = item as FrameItem;
			Game.FurnitureShop.Category cat = ft.category;
			
			if (frameItemDict.ContainsKey(cat))
			{
				UnityEngine.Object.Destroy (frameItemDict[cat].gameObject); //ゲームオブジェクトごと消す
				frameItemDict.Remove (cat);
			}
		}

		/// <summary>
		/// 全アイテム削除
		/// </summary>
		public void RemoveItemAndObject()
		{
			foreach (var kvp in frameItemDict)
			{
				UnityEngine.Object.Destroy (kvp.Value.gameObject);
				UnityEngine.Object.Destroy (kvp.Value);
			}
			
			frameItemDict.Clear();
		}
	}
}
