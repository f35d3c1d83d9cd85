/*
 * Keeps the house-furniture layer in step with RoomModel, which stores one item per category in
 * houseItemDict. Init, add and recreate events rebuild the view list from that dictionary. A
 * remove event deletes the category from the dictionary and from HouseItemView, then rebuilds.
 * Only House-kind events are handled.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Proto.Room;
using Game.FurnitureShop;

namespace Game.Room
{
	/// @class HouseItemViewModel
	///
	/// @date 2020/07/08
	///
	/// @brief 家具の表示を管理
	public class HouseItemViewModel : MonoBehaviour {

        private class ViewItem : HouseItemView.IItem
        {
            public SkeletonRenderer skeletonRenderer { get; set; }
            public Game.FurnitureShop.Category category { get; set; }
        }

		//////////////////////////////////////////////////////
		// @Unity
		//////////////////////////////////////////////////////
	
		// View
		[SerializeField]
		private HouseItemView view = null;
		// Model
		[SerializeField]
		private RoomModel model = null;

		// Start is called before the first frame update
		void Awake()
		{
			// Registered in Awake so the handlers exist before any Start in the scene runs.
			model.OnInit += OnInit;
			model.OnAddItem += OnAddItem;
            model.OnRemoveItem += OnRemoveItem;
            model.RemoveAllItem += RemoveAllItems;
            model.RecreateItem += RecreateItem;
		}

        /// <summary>
        /// デストラクタ
        /// </summary>
        void OnDestroy()
		{
			model.OnInit -= OnInit;
			model.OnAddItem -= OnAddItem;
			model.OnRemoveItem -= OnRemoveItem;
            model.RemoveAllItem -= RemoveAllItems;
            model.RecreateItem -= RecreateItem;
        }

        // Update is called once per frame
        void Update()
        {
		}

		private void OnInit()
		{
			UpdateView();
		}

		private void OnAddItem(FurnitureShop.Kind kind, IItem item)
		{
			if (kind != FurnitureShop.Kind.House)
			{
				return;
			}
			UpdateView();
		}

        /// <summary>
        /// This handler edits the model itself. The dictionary entry is removed first, so the
        /// rebuild that follows no longer includes it.
        /// </summary>
        private void OnRemoveItem( Kind kind, IItem item )
        {
			if (kind != FurnitureShop.Kind.House)
			{
				return;
			}
            var houseItem = item as HouseItem;
            model.houseItemDict.Remove(houseItem.category);

            // The view removes entries by category, the same key the dictionary uses.
            view.RemoveItem(houseItem.category);
            UpdateView();
        }

		private void UpdateView()
		{
			var viewList = new List<HouseItemView.IItem>();
			// Entries follow the dictionary's enumeration order, with one entry per category.
			foreach (var item2 in model.houseItemDict)
			{
				HouseItem item = item2.Value as HouseItem;
				HouseItemData data = item.detail as HouseItemData;
				ViewItem viewItem = new ViewItem
				{
					skeletonRenderer = data.skeletonRenderer,
					category = item.category,
				};
				viewList.Add(viewItem);
			}

			view.DataSource = viewList;
		}

        private void RecreateItem()
        {
            UpdateView();
        }

        private void RemoveAllItems()
		{
			// Clears the view only; houseItemDict is left as it is.
			view.RemoveAllItems();
		}
	}
}
