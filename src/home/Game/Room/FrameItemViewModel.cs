/*
 * Keeps the frame layer of the room in step with RoomModel. Init, add and recreate events rebuild
 * the view list from model.frameItemList. A remove event first drops the item from FrameItemView
 * and then rebuilds. Each view entry carries only the skeleton renderer from FrameItemData and the
 * item's category; events for other furniture kinds are ignored, and every handler is detached
 * when the component is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Proto.Room;
using Game.FurnitureShop;

namespace Game.Room
{
    /// @class FrameItemViewModel
    ///
    /// @date 2020/08/04
    ///
    /// @brief 額縁の表示を管理
    public class FrameItemViewModel : MonoBehaviour
    {
        /// <summary>
        /// Minimal view entry holding the renderer to show and the category it belongs to.
        /// </summary>
        private class ViewItem : FrameItemView.IItem
        {
            public SkeletonRenderer skeletonRenderer { get; set; }
            public Game.FurnitureShop.Category category { get; set; }
        }

        //////////////////////////////////////////////////////
        // @Unity
        //////////////////////////////////////////////////////

        // View
        [SerializeField]
        private FrameItemView view = null;
        // Model
        [SerializeField]
        private RoomModel model = null;

        // Start is called before the first frame update
        void Awake()
        {
            // Subscribed in Awake so the handlers exist before Start methods such as Room.Start
            // call into the model.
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
            if (kind != FurnitureShop.Kind.Frame)
            {
                return;
            }
            UpdateView();
        }

        private void OnRemoveItem(Kind kind, IItem item)
        {
            if (kind != FurnitureShop.Kind.Frame)
            {
                return;
            }
            // The view entry is removed first and the list is then rebuilt from the model, so the
            // view shows whatever the model still holds.
            view.RemoveItem(item);
            UpdateView();
        }


        private void UpdateView()
        {
            var viewList = new List<FrameItemView.IItem>();
            // The category is read from the model item, not from FrameItemData.
            foreach (var item2 in model.frameItemList)
            {
                FrameItem item = item2 as FrameItem;
                FrameItemData data = item.detail as FrameItemData;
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
            view.RemoveItemAndObject();
        }
    }

}
