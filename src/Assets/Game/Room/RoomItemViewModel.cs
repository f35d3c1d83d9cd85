/*
 * Keeps the room's Spine skeleton objects in step with RoomModel events for room-kind items. On
 * init, recreate, add and remove it instantiates or destroys skeleton renderers and passes their
 * placement to RoomItemView. A dictionary maps each registered renderer to its item id, which is
 * how a tapped renderer is traced back to its entry in model.roomItemList. Handlers are subscribed
 * in Awake and unsubscribed in OnDestroy, so the serialized model must be assigned before Awake.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Room
{
    public class RoomItemViewModel : MonoBehaviour
    {
        [SerializeField]
        RoomItemView view         = null;
        [SerializeField]
        RoomModel    model        = null;
        /// <summary>
        /// Renderer to item id. Add throws on a duplicate renderer, and a tapped renderer is
        /// dropped here while it is being edited.
        /// </summary>
        Dictionary<Spine.Unity.SkeletonRenderer, int> skeletonRendererDict = new Dictionary<Spine.Unity.SkeletonRenderer, int>();

        private void Awake() {
            model.OnInit          += OnInit;
            model.OnAddItem       += OnAddItem;
            model.RemoveAllItem   += RemoveAllItems;
            model.RecreateItem    += RecreateItem;
            model.OnRemoveItem    += OnRemoveItem;
        }

        private void OnDestroy() {
            model.OnInit          -= OnInit;
            model.OnAddItem       -= OnAddItem;
            model.RemoveAllItem   -= RemoveAllItems;
            model.RecreateItem    -= RecreateItem;
            model.OnRemoveItem    -= OnRemoveItem;
        }

        private void Update() {
        }

        void OnInit() {
            Initialize();
        }
        void OnAddItem( Game.FurnitureShop.Kind kind, IItem item ) {
            if ( kind == Game.FurnitureShop.Kind.Room ) {
                // With an edit object present, its existing renderer is registered and laid out
                // again instead of a new skeleton being instantiated.
                if ( model.editObject != null ) {
                    Spine.Unity.SkeletonRenderer skeleton_renderer = model.editObject.GetComponent<Spine.Unity.SkeletonRenderer>();
                    skeletonRendererDict.Add( skeleton_renderer, (int)item.id );

                    RoomItemData data = item.detail as RoomItemData;
                    view.AddItem( item, skeleton_renderer, new Vector3( item.x, item.y, 0 ), data.width, data.depth, item.inverse );
                } else {
                    CreateSkeletonObject( item );
                }
            }
        }

        void OnTapSkeletonRenderer( Spine.Unity.SkeletonRenderer skeletonRenderer ) {
            if ( skeletonRendererDict.ContainsKey( skeletonRenderer ) == true ) {
                // Finds the item whose id was stored for this renderer.
                IItem roomItem = model.roomItemList.Find( (roomItem)=>{ return roomItem.id == skeletonRendererDict[ skeletonRenderer ]; } );
                // クリックされたスケルトンオブジェクトのレンダラーはコンポーネントからドロップする
                skeletonRendererDict.Remove( skeletonRenderer );
                model.AddEdittingItem( FurnitureShop.Kind.Room, roomItem, skeletonRenderer.gameObject );
            }
        }

        // Viewの初期化
        void Initialize() {
            RecreateItem();
        }

        void RecreateItem() {
            foreach ( IItem item in model.roomItemList ) {
                CreateSkeletonObject( item );
            }
        }

        void CreateSkeletonObject( IItem item ) {
            RoomItem room_item = item as RoomItem;
            RoomItemData data = item.detail as RoomItemData;

            Spine.Unity.SkeletonRenderer skeleton_renderer = GameObject.Instantiate( data.skeletonObject );
            // Appends the current registration count to the clone's name; with two renderers
            // registered, "2" is appended.
            skeleton_renderer.name += skeletonRendererDict.Count;
            // OnRemoveItem later destroys this drawObject.
            room_item.drawObject = skeleton_renderer;
            // クリックイベントを発生させるためのコライダーを作成
            Utility.CreatePolygonCollider2DByBoundingBox( skeleton_renderer.gameObject, skeleton_renderer.skeleton, data.colliderSlotName );
            // The view gets the position as item.x, item.y with z 0, plus the footprint width,
            // depth and inverse flag.
            view.AddItem( item, skeleton_renderer, new Vector3( item.x, item.y, 0 ), data.width, data.depth, item.inverse );
            // 部屋のアイテム追加
            skeletonRendererDict.Add( skeleton_renderer, (int)item.id );
        }

        void RemoveAllItems() {
            // The loop only destroys objects; the dictionary is cleared after it ends, so it is
            // not changed during enumeration.
            foreach ( KeyValuePair<Spine.Unity.SkeletonRenderer, int> kvp in skeletonRendererDict ) {
                GameObject.Destroy( kvp.Key.gameObject );
                GameObject.Destroy( kvp.Key );
            }
            skeletonRendererDict.Clear();
            view.RemoveAllItems();
        }

        void OnRemoveItem( FurnitureShop.Kind kind, IItem item ) {
            if ( kind == Game.FurnitureShop.Kind.Room ) {
                RoomItemData data = item.detail as RoomItemData;
                Vector3 pos = new Vector3( item.x, item.y, 0 );
                // Frees the grid cells the item covered, using the same position and footprint it
                // was added with.
                view.DisableGridCell( pos, data.width, data.depth, item.inverse );

                RoomItem room_item = item as RoomItem;
                // The renderer may already be gone from the dictionary if it was tapped for
                // editing.
                if ( skeletonRendererDict.ContainsKey( room_item.drawObject ) == true ) {
                    skeletonRendererDict.Remove( room_item.drawObject );
                }
                GameObject.Destroy( room_item.drawObject.gameObject );
                GameObject.Destroy( room_item.drawObject );
                view.RemoveItem( item );
            }
        }
    }
}
