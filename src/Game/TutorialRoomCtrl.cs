/*
 * Draws the room from a RoomModel into four views. Awake hooks OnInit to the model's OnInit event.
 * AddAlienRoom asks the model to rebuild its data and then runs OnInit as the callback. OnInit
 * turns the model's house, room, deco and frame collections into view items. The house, deco and
 * frame views get whole new DataSource lists, while each room item is added one by one to the room
 * view.
 */
using UnityEngine;

namespace Game {
    using Room;

    public class TutorialRoomCtrl : MonoBehaviour {
        [SerializeField] public RoomModel m_Model;

        [SerializeField] private RoomItemView m_RoomItemView;
        [SerializeField] private HouseItemView m_HouseItemView;
        [SerializeField] private DecoItemView m_DecoItemView;
        [SerializeField] private FrameItemView m_FrameItemView;

        private void Awake () {
            // The hook is set in Awake, before any Start runs, so the model's init event reaches
            // OnInit.
            m_Model.OnInit += this.OnInit;
        }
        void Start () {

        }


        void Update () {

        }


        public void AddAlienRoom () {
            // OnInit is passed as the completion callback, so the views are rebuilt from the
            // recreated data.
            this.m_Model.RecreateData(this.OnInit);
        }

        private void OnInit () {
            // 家の表示
            var DataSource = new System.Collections.Generic.List<HouseItemView.IItem>();
            // Each house dictionary value is cast to HouseItem and its detail to HouseItemData to
            // get the renderer and category.
            foreach (var item in m_Model.houseItemDict) {
                var it = item.Value as HouseItem;
                var detail = it.detail as HouseItemData;

                var houseItemView = new MyPageViewModel.HouseViewItem
                {
                    skeletonRenderer = detail.skeletonRenderer,
                    category = it.category,
                };
                DataSource.Add(houseItemView);
            }
            this.m_HouseItemView.DataSource = DataSource;

            // 家具(FreeSpace以外)の表示
            foreach (var roomItem in m_Model.roomItemList) {
                var detail = roomItem.detail as RoomItemData;


                //SkeletonRendererを複製する場合はPrefabから生成する必要がある。
                var skeletonRenderer = Instantiate(detail.skeletonObject);

                // A PolygonCollider2D is built from the bounding box in detail.colliderSlotName on
                // the new copy, giving each room item its own collider.
                Utility.CreatePolygonCollider2DByBoundingBox(skeletonRenderer.gameObject, skeletonRenderer.skeleton, detail.colliderSlotName);
                // The position comes from the item's x and y with z = 0, and width, depth and
                // inverse come from the detail and the item.
                m_RoomItemView.AddItem(roomItem, skeletonRenderer, new Vector3(roomItem.x, roomItem.y, 0), detail.width, detail.depth, roomItem.inverse);

            };
            

            // Decorationの表示
            var decoItemViewLst = new System.Collections.Generic.List<DecoItemView.IItem>();
            var source = m_Model.decoItemList;
            foreach (var item in source) {
                var it = item as DecoItem;
                var detail = it.detail as DecoItemData;

                var decoItemView = new MyPageViewModel.DecoViewItem
                {
                    skeletonRenderer = detail.getSkeletonRenderer(item.decoId),
                    category = detail.category,
                    colliderSlotName = detail.getColliderSlotName(item.decoId),
                    pos = new Vector2(item.x, item.y),
                    rotate = item.rotate,
                    scale = Utility.GetDecoScale(item.scale),
                    inverse = item.inverse,
                    item = item,
                };
                decoItemViewLst.Add(decoItemView);
            }
            this.m_DecoItemView.DataSource = decoItemViewLst;

            // 額縁の表示
            var frameItemViewLst = new System.Collections.Generic.List<FrameItemView.IItem>();
            foreach (var item in m_Model.frameItemList) {
                var it = item as FrameItem;
                var detail = it.detail as FrameItemData;

                // Frame items are mapped the same way as houses, using only the renderer and
                // category.
                var frameItemView = new MyPageViewModel.FrameViewItem
                {
                    skeletonRenderer = detail.skeletonRenderer,
                    category = it.category,
                };
                frameItemViewLst.Add(frameItemView);
            }
            this.m_FrameItemView.DataSource = frameItemViewLst;
        }
    }
}
