/*
 * Keeps the decoration layer of the room in step with RoomModel. Model events rebuild every view
 * entry from model.decoItemList and hand the list to DecoItemView through DataSource. Each
 * ViewItem copies the skeleton, collider slot, position, rotation, scale and flip from the model
 * item and its DecoItemData, and keeps the model item itself. That stored item lets a tap in the
 * view be traced back and sent to the model as the item to edit. Removal events change only the
 * view.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;

namespace Game.Room
{
	/// @class DecoItemViewModel
	///
	/// @date 2020/07/08
	///
	/// @brief デコレイションの表示を管理
	public class DecoItemViewModel : MonoBehaviour {

		//////////////////////////////////////////////////////
		// @Unity
		//////////////////////////////////////////////////////
		// View
		[SerializeField]
		private DecoItemView view = null;
		// Model
		[SerializeField]
		private RoomModel model = null;

        /// <summary>
        /// Adapter handed to DecoItemView; it carries the values the view draws plus the model item
        /// they came from.
        /// </summary>
        public class ViewItem : DecoItemView.IItem
        {
            public SkeletonRenderer skeletonRenderer { get; set; }
            public Game.FurnitureShop.Category category { get; set; }
            public string colliderSlotName { get; set; }
            public Vector2 pos { get; set; }
            public float scale { get; set; }
            // 単位は度
            public float rotate { get; set; }
            public bool inverse { get; set; }

            /// <summary>
            /// Combines item id and deco id: for id 12 and decoId 3 the key is 1203, so pairs map
            /// to distinct keys while decoId stays between 0 and 99.
            /// </summary>
            public int key => item.id * 100 + item.decoId;
            public IItem item { get; set; } = default;
        }

        // モデルの通知を受け取って画面を更新
        private void Awake()
        {
            // Handlers are attached in Awake, which runs before any Start in the scene, so they
            // are in place before Room.Start initializes the model.
            model.OnInit += OnInit;
            model.OnAddItem += OnAddItem;
			view.OnTapDecoItem += OnTapDecoItem;
			model.RemoveAllItem += RemoveAllItems;
            model.RecreateItem += RecreateItem;
            model.OnRemoveItem += RemoveItem;
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        private void OnDestroy()
        {
			model.OnInit -= OnInit;
			model.OnAddItem -= OnAddItem;
			view.OnTapDecoItem -= OnTapDecoItem;
			model.RemoveAllItem -= RemoveAllItems;
            model.RecreateItem -= RecreateItem;
            model.OnRemoveItem -= RemoveItem;
        }

        // Update is called once per frame
        void Update()
        {

        }

		private void OnInit()
		{
			UpdateView();
		}

		private void OnAddItem( FurnitureShop.Kind kind, IItem item )
		{
			if (kind != FurnitureShop.Kind.Deco)
			{
				return;
			}

			UpdateView();
		}

		private void UpdateView()
		{
			List<DecoItemView.IItem> viewList = new List<DecoItemView.IItem>();
			List<IItem> decoList = model.decoItemList;
			// Each call rebuilds the whole list from the model, so the view always receives a
			// complete new list.
			foreach (IItem item in decoList)
			{
				DecoItem deco = item as DecoItem;
				DecoItemData decoItemData = deco.detail as DecoItemData;
				var viewItem = new ViewItem
				{
					skeletonRenderer = decoItemData.getSkeletonRenderer( item.decoId ),
					category = decoItemData.category,
					colliderSlotName = decoItemData.getColliderSlotName( item.decoId ),
					pos = new Vector2(item.x, item.y),
                    rotate = item.rotate,
                    scale = Utility.GetDecoScale( item.scale ),
					inverse = item.inverse,
					item = item,
				};
				viewList.Add(viewItem);
			}

			view.DataSource = viewList;
		}

		private void OnTapDecoItem(DecoItemView.IItem item, SkeletonRenderer renderer)
		{
			// Casting back to ViewItem recovers the model item behind the tapped entry.
			ViewItem viewItem = item as ViewItem;
			model.AddEdittingItem( FurnitureShop.Kind.Deco, viewItem.item , renderer.gameObject);
		}

        public void RecreateItem()
        {
            UpdateView();
        }

        public void RemoveAllItems()
		{
			this.view.RemoveItemAndObject();
		}

		public void RemoveItem( FurnitureShop.Kind kind, IItem iitem )
		{
			if (kind != FurnitureShop.Kind.Deco)
			{
				return;
			}
			// Removes only the matching entry from the view; the list is not rebuilt here.
			this.view.RemoveItem(iitem);
		}
    }
}
