/*
 * Edits one room item on the grid. SetEditObject puts the item's Spine object on a grid cell,
 * attaches a GridSnapper, opens the EditorView and places the UI move handle over the item. While
 * the user drags, SetPosSnapper turns the handle's position into a world point for the snapper. A
 * drag end stores the snapped cell and places the item exactly on that cell. The decision, cancel,
 * restore and inverse clicks come from EditorView events, subscribed in OnEnable and removed in
 * OnDisable and OnDestroy, and outcomes go to this class's own events. m_Shop chooses how the
 * snapper is reset afterwards.
 */
using GameSystem.Pattern;
using System;
using UnityEngine;

namespace Game.Room
{
    public class RoomEditor : MonoBehaviour
    {
        [SerializeField]
        private bool m_Shop = false;
        /// <summary>
        /// Supplies roomItemBaseOrder, the base for every sortingOrder this class computes.
        /// </summary>
        [SerializeField]
        OrderInLayerData orderData;
        [SerializeField]
        RoomGridCreator roomGridCreator;
        [SerializeField]
        EditorView editorUi;
        /// <summary>
        /// The GameObject of the item being edited, or null when nothing is being edited; most
        /// handlers do nothing while it is null.
        /// </summary>
        GameObject editItem;
        IItem m_IItem;
        /// <summary>
        /// 置いた後のポジションＸ
        /// </summary>
        int editItemPosX;
        /// <summary>
        /// The grid cell Y, paired with editItemPosX. SetEditObject sets it, drag end and restore
        /// update it, and the decision event passes it on.
        /// </summary>
        int editItemPosY;
        /// <summary>
        /// Width and depth, as given to SetEditObject, are passed to the snapper's WidthHeight and
        /// to the sorting-order calculation.
        /// </summary>
        int editItemWidth;
        int editItemDepth;
        /// <summary>
        /// Follows the sign of the item's x scale: true means the scale is negative, i.e. the item
        /// is mirrored.
        /// </summary>
        bool editItemInverse;
        int editId = -1;

        Camera mainCamera;

        public event Action<GameObject, int, int, bool> OnClickDecisionButton;
        public event Action<GameObject> OnClickCancelButton;
        public event Action<GameObject> OnClickInverseButton;
        public event Action<IItem, bool> DeleteJob;

        [SerializeField]
        RectTransform m_ItemMoveTrans;
        [SerializeField]
        RectTransform m_ItemPosTrans;
        [SerializeField]
        RectTransform m_OtherPanelTrans;
        [SerializeField]
        RoomItemSelectionViewModel m_RoomView;
        [SerializeField]
        UICamera m_UICameraScr;

        Vector3 m_PinchStartPos;
        /// <summary>
        /// Start records the offset from the move handle to the item-position panel. SetStartPos
        /// subtracts it and SetPosSnapper adds it, so the two panels keep their spacing. For
        /// example, ItemPos at (10,50,0) and ItemMove at (10,20,0) give (0,30,0).
        /// </summary>
        Vector3 m_ItemPosOffsetPos;
        Vector3 m_OtherPanelOffsetPos;

        // Use this for initialization
        void Awake()
        {
            if (null == mainCamera)
            {
                mainCamera = Camera.main;
            }

            // The editor panels start hidden and closed, and appear only once SetEditObject calls
            // Init.
            editorUi.Inactive();
        }

        // Use this for initialization
        void Start()
        {
            m_PinchStartPos = m_UICameraScr.GetNowScreemCameraPos();

            m_ItemPosOffsetPos = m_ItemPosTrans.position - m_ItemMoveTrans.position;

            m_OtherPanelOffsetPos = m_OtherPanelTrans.position - m_ItemMoveTrans.position;
        }

        /// <summary>
        /// Handlers are attached only while this component is enabled. OnDestroy removes them
        /// again, which is harmless because removing a handler that is not attached does nothing.
        /// </summary>
        void OnEnable()
        {
            AddEasyTouchEvent();
        }

        void OnDisable()
        {
            RemoveEasyTouchEvent();
        }

        void OnDestroy()
        {
            RemoveEasyTouchEvent();
            roomGridCreator = null;
            mainCamera = null;

        }

        void AddEasyTouchEvent()
        {
            editorUi.onClickRestore += OnClickRestore;
            editorUi.onClickCancelButton += OnClickCancel;
            editorUi.OnClickDecisionButtonCallback += OnClickDecision;
            editorUi.onClickInverseButton += OnClickInverse;

            var pinchCam = GameSystem.Pattern.SingletonMonoBehaviour<EditPinchCamera>.Instance;
            if(pinchCam != null)
            {
                // Whenever the pinch camera reports a drag or drag end, the snapper's position is
                // recomputed from the UI handle.
                pinchCam.m_DragCallback += UpdateScapper;
                pinchCam.m_DragEndCallback += UpdateScapper;
            }
        }

        void RemoveEasyTouchEvent()
        {
            editorUi.onClickRestore -= OnClickRestore;
            editorUi.onClickCancelButton -= OnClickCancel;
            editorUi.OnClickDecisionButtonCallback -= OnClickDecision;
            editorUi.onClickInverseButton -= OnClickInverse;

            var pinchCam = GameSystem.Pattern.SingletonMonoBehaviour<EditPinchCamera>.Instance;
            if (pinchCam != null)
            {
                pinchCam.m_DragCallback -= UpdateScapper;
                pinchCam.m_DragEndCallback -= UpdateScapper;
            }
        }

        void UpdateUIPosition()
        {
        }

        /// <summary>
        /// The snapper calls this with the cell under the item, and the item's sortingOrder is
        /// recomputed from that cell so that its layering follows where it is. It is attached in
        /// SetEditObject and detached when a drag ends.
        /// </summary>
        void OnUpdatePosition(int x, int y)
        {
            var mr = editItem.GetComponent<MeshRenderer>();
            if (mr)
            {
                mr.sortingOrder = Utility.CalcRoomItemOrder(
                    x,
                    y,
                    editItemWidth,
                    editItemDepth,
                    editItemInverse,
                    orderData.roomItemBaseOrder);
            }
        }

        public void OnDragStart(HedgehogTeam.EasyTouch.Gesture gesture)
        {
        }

        /// <summary>
        /// Does something when a the finger is moving on surface after a DragStart
        /// </summary>
        public void OnDrag(HedgehogTeam.EasyTouch.Gesture gesture)
        {
            // Only drags that start on the UI element named "ItemMove" move the item; other drags
            // are ignored.
            if (gesture.pickedUIElement && gesture.pickedUIElement.name == "ItemMove")
            {
                if (editItem)
                {
                    var snapper = editItem.GetComponent<GridSnapper>();
                    if (snapper)
                    {
                        SetPosSnapper(snapper);
                    }
                }
            }
        }

        /// <summary>
        /// Does something when a the finger moving on the surface ended
        /// </summary>
        public void OnDragEnd(HedgehogTeam.EasyTouch.Gesture gesture)
        {
            // Stores the snapped cell, moves the item exactly onto that cell's position (keeping
            // its z), turns the collider on, stops sort updates from the snapper and shows the
            // restore button.
            if (editItem)
            {
                var snapper = editItem.GetComponent<GridSnapper>();
                if (snapper)
                {
                    SetPosSnapper(snapper);
                    // 置いた後のポジションＸ
                    editItemPosX = snapper.SnapPositionX;
                    editItemPosY = snapper.SnapPositionY;
                    var pos = roomGridCreator.GetGridCell(snapper.SnapPositionX, snapper.SnapPositionY).transform.position;
                    editItem.transform.position = new Vector3(pos.x, pos.y, editItem.transform.position.z);
                    editItem.GetComponent<PolygonCollider2D>().enabled = true;
                    snapper.OnUpdatePosition -= OnUpdatePosition;
                    editorUi.RestoreButtonOn();
                }
            }

        }

        /// <summary>
        /// Raises DeleteJob with false, which needs a subscriber because it is invoked directly. It
        /// then undoes the snapper's selections: outside the shop it restores them, and in the shop
        /// it resets the select and use flags. After that it destroys the snapper and the item,
        /// clears editItem and hides the editor.
        /// </summary>
        public void RemoveEditItem()
        {
            if (editItem != null)
            {
                DeleteJob(m_IItem, false);
                var snapper = editItem.GetComponent<GridSnapper>();
                if (snapper)
                {
                    snapper.OnUpdatePosition -= OnUpdatePosition;
                    if(!m_Shop)
                        snapper.RestoreSelects();
                    else
                        snapper.ResetSelectAndUseFlag();

                    GameObject.Destroy(snapper);
                }

                GameObject.Destroy(editItem.gameObject);
                GameObject.Destroy(editItem);
                editItem = null;
                editorUi.Inactive();
            }
        }

        /// <summary>
        /// The order matters. The item is placed on cell (x,y), its mirroring and sortingOrder are
        /// set, the editor opens, and a snapper is added if there is none. The snapper is sized and
        /// moved, the move handle is placed over the item, and the snapper is finally synced from
        /// that handle.
        /// </summary>
        public void SetEditObject(IItem item, Spine.Unity.SkeletonRenderer skeleton, int id, int x, int y, int width, int depth, bool inverse)
        {
            m_IItem = item;
            var gridPos = roomGridCreator.GetGridCell(x, y).transform.position;

            editItem = skeleton.gameObject;
            editId = id;
            // 置いた前のポジションＸ
            editItemPosX = x;
            // 置いた前のポジションＹ
            editItemPosY = y;
            editItemWidth = width;
            editItemDepth = depth;
            editItemInverse = inverse;
            editItem.transform.position = new Vector3(gridPos.x, gridPos.y, editItem.transform.position.z);

            // 反転指定
            var scl = skeleton.transform.localScale;
            var sclX = Mathf.Abs(scl.x);
            // Mirroring is set from the absolute scale: an x scale of -1.5 becomes 1.5 when
            // inverse is false and -1.5 when it is true, whatever the earlier sign was.
            scl.x = sclX * (editItemInverse ? -1 : 1);
            skeleton.transform.localScale = scl;

            var mr = skeleton.GetComponent<MeshRenderer>();
            mr.sortingOrder = Utility.CalcRoomItemOrder(x, y, width, depth, inverse, orderData.roomItemBaseOrder);
            UpdateUIPosition();
            editorUi.Init(EditorView.Type.Room);
            var snapper = editItem.GetComponent<GridSnapper>();
            if (snapper == null)
            {
                snapper = editItem.AddComponent<GridSnapper>();
            }
            if (snapper != null)
            {
                // コライダーを消す
                bool enabled = editItem.gameObject.GetComponent<PolygonCollider2D>().enabled;
                editItem.gameObject.GetComponent<PolygonCollider2D>().enabled = false;

                snapper.WidthHeight(editItemWidth, editItemDepth, editItemInverse, roomGridCreator);
                snapper.OnUpdatePosition += OnUpdatePosition;
                editItem.transform.position = new Vector3(gridPos.x, gridPos.y, editItem.transform.position.z);
                snapper.UpdatePosition(gridPos);

                // コライダーを戻す
                editItem.gameObject.GetComponent<PolygonCollider2D>().enabled = enabled;
                // The handle must be placed before SetPosSnapper, because SetPosSnapper works out
                // the item's position from the handle.
                SetStartPos(gridPos);
                SetPosSnapper(snapper);
            }
        }

        /// <summary>
        /// Converts the item's world point to a UI point, drops z and subtracts the panel offset,
        /// so that the item-position panel (handle plus offset) lands on the item. A UI point of
        /// (100,200,0) with an offset of (0,30,0) puts the handle at (100,170,0).
        /// </summary>
        void SetStartPos(Vector3 targetPos)
        {
            var folPos = targetPos;
            folPos = m_UICameraScr.CalcViewtoUIPosition(folPos, true);
            folPos.z = 0;

            folPos -= m_ItemPosOffsetPos;

            m_ItemMoveTrans.position = folPos;
        }


        /// <summary>
        /// retcode starts as true and becomes false only when the snapper reports an error; in that
        /// case the item stays in edit mode. Otherwise the editor closes, the decision event
        /// carries the cell and whether x scale is negative, editItem is cleared and the snapper is
        /// reset and destroyed. Outside the shop, the room selection view is also returned to.
        /// </summary>
        public void OnClickDecision(GameObject button, ref bool retcode)
        {
            retcode = true;

            if (editItem != null)
            {
                var snapper = editItem.GetComponent<GridSnapper>();
                if (snapper && snapper.CheckError())
                {
                    retcode = false;
                    return;
                }

                if(!m_Shop)
                {

                    editorUi.Inactive();
                    OnClickDecisionButton(button, editItemPosX, editItemPosY, editItem.transform.localScale.x < 0f);
                    m_RoomView.ReturnEditorView();

                    editItem = null;

                    snapper.ResetSelectAndUseFlag();
                    GameObject.Destroy(snapper);

                }
                else
                {
                    editorUi.Inactive();
                    OnClickDecisionButton(button, editItemPosX, editItemPosY, editItem.transform.localScale.x < 0f);
                    editItem = null;

                    snapper.ResetSelectAndUseFlag();
                    GameObject.Destroy(snapper);

                }
            }
        }
        /// <summary>
        /// Reloads the stored old_x, old_y and old_inverse from the item's code, moves the item and
        /// its mirroring back, resizes the snapper and places the handle and snapper over the
        /// restored cell.
        /// </summary>
        public void OnClickRestore(GameObject button)
        {
            if (editItem != null)
            {
                var snapper = editItem.GetComponent<GridSnapper>();
                if (snapper != null)
                {
                    editItemPosX = m_IItem.code.old_x;
                    editItemPosY = m_IItem.code.old_y;
                    editItemInverse = m_IItem.code.old_inverse;
                    var pos = roomGridCreator.GetGridCell(editItemPosX, editItemPosY).transform.position;

                    editItem.transform.position = new Vector3(pos.x, pos.y, editItem.transform.position.z);



                    // 反転指定
                    var ske = editItem.GetComponent<Spine.Unity.SkeletonRenderer>();
                    var scl = ske.transform.localScale;
                    var sclX = Mathf.Abs(scl.x);
                    scl.x = sclX * (editItemInverse ? -1 : 1);
                    ske.transform.localScale = scl;
                    snapper.WidthHeight(editItemWidth, editItemDepth, editItemInverse, roomGridCreator);

                    snapper.UpdatePosition(pos);

                    SetStartPos(pos);
                    SetPosSnapper(snapper);
                }
            }
        }
        public void OnClickCancel(GameObject button)
        {
            // The item is removed before the cancel event is raised. The event is invoked
            // directly, so it needs a subscriber.
            RemoveEditItem();
            OnClickCancelButton(button);
        }
        /// <summary>
        /// Flips the stored mirror flag and the sign of x scale. It resizes the snapper with the
        /// collider off, as SetEditObject does, syncs the snapper from the handle and then raises
        /// the inverse event.
        /// </summary>
        public void OnClickInverse(GameObject button)
        {
            if (editItem == null)
            {
                return;
            }

            var ske = editItem.GetComponent<Spine.Unity.SkeletonRenderer>();
            var scl = ske.transform.localScale;
            editItemInverse = !editItemInverse;
            var sclX = Mathf.Abs(scl.x);
            scl.x = sclX * (editItemInverse ? -1 : 1);
            ske.transform.localScale = scl;
            var snapper = editItem.GetComponent<GridSnapper>();
            if (snapper)
            {
                // コライダーを消す
                bool enabled = editItem.gameObject.GetComponent<PolygonCollider2D>().enabled;
                editItem.gameObject.GetComponent<PolygonCollider2D>().enabled = false;

                snapper.WidthHeight(editItemWidth, editItemDepth, editItemInverse, roomGridCreator);
                SetPosSnapper(snapper);

                // コライダーを戻す
                editItem.gameObject.GetComponent<PolygonCollider2D>().enabled = enabled;
            }

            OnClickInverseButton(button);
        }

        /// <summary>
        /// Called by the pinch camera's drag callbacks; it re-syncs the snapper only while an item
        /// with a snapper is being edited.
        /// </summary>
        void UpdateScapper()
        {
            if (editItem != null)
            {
                var snapper = editItem.GetComponent<GridSnapper>();
                if (snapper)
                {
                    SetPosSnapper(snapper);
                }
            }
        }

        /// <summary>
        /// Moves both side panels to the handle's position plus their offsets. Each panel is
        /// detached to set its world position and then attached again; SetParent keeps world
        /// position by default. The handle's position, with z replaced by this object's z, then
        /// goes through the UI camera into a scene world point for the snapper.
        /// </summary>
        private void SetPosSnapper(GridSnapper snapper)
        {
            var pos = m_ItemMoveTrans.position + m_ItemPosOffsetPos;

            var parent = m_ItemPosTrans.parent;
            m_ItemPosTrans.SetParent(null);
            m_ItemPosTrans.localPosition = Vector3.zero;

            m_ItemPosTrans.position = pos;
            m_ItemPosTrans.SetParent(parent);

            pos = m_ItemMoveTrans.position + m_OtherPanelOffsetPos;

            parent = m_OtherPanelTrans.parent;
            m_OtherPanelTrans.SetParent(null);
            m_OtherPanelTrans.localPosition = Vector3.zero;

            m_OtherPanelTrans.position = pos;
            m_OtherPanelTrans.SetParent(parent);

            var fixPos = m_ItemMoveTrans.position;
            fixPos.z = this.transform.position.z;
            var offsetPos = m_ItemPosOffsetPos;

            pos = m_UICameraScr.CalcSceneWorldPositionRenderType(fixPos, offsetPos);
            snapper.UpdatePosition(pos);
        }

        #region フレームに配置
        /// <summary>
        /// This frame-placement path drives the snapper from m_SprPos's world position instead of
        /// the UI move handle.
        /// </summary>
        public void OnSprDragStart(HedgehogTeam.EasyTouch.Gesture gesture)
        {
        }

        [SerializeField]
        private Vector3 m_OffsetPos = Vector3.zero;

        [SerializeField]
        private GameObject m_SprPos;

        public void OnSprDrag(HedgehogTeam.EasyTouch.Gesture gesture)
        {
            if (editItem)
            {
                var snapper = editItem.GetComponent<GridSnapper>();
                if (snapper)
                {
                    SprSetPosSnapper(snapper);
                }
            }
        }

        /// <summary>
        /// Stores the cell just like OnDragEnd, but does not show the restore button.
        /// </summary>
        public void OnSprDragEnd(HedgehogTeam.EasyTouch.Gesture gesture)
        {
            if (editItem)
            {
                var snapper = editItem.GetComponent<GridSnapper>();
                if (snapper)
                {
                    SprSetPosSnapper(snapper);
                    // 置いた後のポジションＸ
                    editItemPosX = snapper.SnapPositionX;
                    editItemPosY = snapper.SnapPositionY;
                    var pos = roomGridCreator.GetGridCell(snapper.SnapPositionX, snapper.SnapPositionY).transform.position;
                    editItem.transform.position = new Vector3(pos.x, pos.y, editItem.transform.position.z);
                    editItem.GetComponent<PolygonCollider2D>().enabled = true;
                    snapper.OnUpdatePosition -= OnUpdatePosition;
                }
            }
        }

        /// <summary>
        /// m_SprPos's world position goes to the snapper unchanged, with no camera conversion or
        /// offset.
        /// </summary>
        private void SprSetPosSnapper(GridSnapper snapper)
        {
            var pos = m_SprPos.transform.position;
            snapper.UpdatePosition(pos);
        }
        #endregion
    }
}
