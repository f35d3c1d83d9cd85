/*
 * Lets the player place a decoration in a room. A screen-space handle (m_SetupTrans) is dragged,
 * clamped to the screen, converted to world space through the UI camera, snapped to the selected
 * grid if it has a step, and written into the edited object's transform and into editItem. Buttons
 * in editorUi flip, scale, rotate, restore, cancel or confirm the edit, and each handler updates
 * the Spine object and editItem together before raising the matching public event. A coroutine
 * keeps a second panel circling the handle and turning toward the angle EditorPanelUpdate picks
 * from the screen edge the handle is near. A cloned hit-check object follows the item and, through
 * its area callbacks, enables or blocks the decide button.
 */
using GameSystem.Pattern;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Room
{
    /// <summary>
    /// Holds at most one decoration under edit at a time, in editItemObj and editItem. Most
    /// handlers do nothing while editItemObj is null, so SetEditObject must run first.
    /// </summary>
    public class DecoEditor : MonoBehaviour
    {
        [System.Serializable]
        public class DecoPanelData
        {
            public GameObject           m_Object;
            public Vector3              m_Offset;
        }
        /// <summary>
        /// 設置データ
        /// </summary>
        public struct EditItem
        {
            /// <summary>
            /// Placement record for the held decoration. It is a struct kept in a field and changed
            /// in place, so the copy passed to OnClickDecisionButton is a snapshot taken at the
            /// moment of the click.
            /// </summary>
            public int      fid;            // 家具ID
            public int      id;             // 設置ID
            public int      posX;           // 座標X
            public int      posY;           // 座標Y
            public int      scale;          // 拡大
            public int      rotate;         // 角度
            public bool     inverse;        // 逆向き
            public IItem    m_IItem;        // 家具データ内容

            /// <summary>
            /// All values are assigned together, so a partial call resets the rest to their
            /// defaults. With the defaults, scale is 1 (the smallest step the scale button cycles
            /// through) and the item reference is null.
            /// </summary>
            public void Init(int fid = 0,int id = 0,int posX = 0,int posY = 0,int scale = 1,int rotate = 0,IItem IItem = null, bool inverse = false)
            {
                this.fid = fid;
                this.id = id;
                this.posX = posX;
                this.posY = posY;
                this.scale = scale;
                this.rotate = rotate;
                this.m_IItem = IItem;
                this.inverse = inverse;
            }
        }

        /// <summary>
        /// One selectable grid. m_Object is the parent of all line objects. m_CObjs finds each line
        /// by the name CreateGrid gave it. An m_Gridstep of 0 means no lines and no snapping.
        /// </summary>
        private class GridParam
        {
            public GameObject       m_Object = null;
            public Sprite           m_Image  = null;
            public Dictionary<string, GameObject>   m_CObjs      = new Dictionary<string, GameObject>();
            public int                              m_Gridstep   = 0;
        }

        // デコ設置完了ボタンをクリックした際の処理
        public  event System.Action<GameObject, EditItem> OnClickDecisionButton;

        // デコ設置キャンセルボタンをクリックした際の処理
        public  event System.Action<GameObject> OnClickCancelButton;

        // デコ反転ボタンをクリックした際の処理
        public  event System.Action<GameObject> OnClickInverseButton;

        // 拡大率ボタンをクリックした際の処理
        public  event System.Action<GameObject> OnClickScaleButton;

        // 回転ボタンをクリックした際の処理
        public  event System.Action<GameObject> OnClickRotateButton;

        // デストロイが走った際の処理
        public  event System.Action<IItem, bool> DeleteJob;

        /// <summary>
        /// ショップでの処理か？
        /// </summary>
        [SerializeField]
        bool                                m_Shop         = false;

        [SerializeField]
        OrderInLayerData                    orderData      = null;
        [SerializeField]
        EditorView                          editorUi       = null;
        [SerializeField]
        Vector3                             m_OffsetPos    = Vector3.zero;

        /// <summary>
        /// The scene object being edited. It is destroyed, not returned, when the edit ends by
        /// decide or cancel.
        /// </summary>
        GameObject                          editItemObj    = null;
        EditItem                            editItem       = new EditItem();
        [SerializeField]
        RectTransform                       m_SetupTrans   = null;  // 掴んでいる本体
        [SerializeField]
        GameObject                          m_OtherPanel   = null;  // わに
        /// <summary>
        /// World-space offset of m_OtherPanel from its parent, captured once in Start.
        /// EditorPanelJob rotates it to place the panel around the handle.
        /// </summary>
        Vector3                             m_OtherStartOffset;

        [SerializeField]
        UICamera                            m_UICameraScr           = null;
        [SerializeField]
        EditPinchCamera                     m_EditPinchCamera       = null;

        [SerializeField]
        Image                               m_GridImage          = null;    // 画面に表示するグリッド用ボタン
        [System.Serializable]
        public class GridUserParam
        {
            public Sprite           m_Image;
            public int              m_GridSize;
        }
        [SerializeField]
        GridUserParam[]                     m_GridList          = null;
        /// <summary>
        /// Built in Awake in the same order as m_GridList, so m_Grid_index indexes both lists.
        /// </summary>
        List<GridParam>                     m_Grids             = new List<GridParam>();
        /// <summary>
        /// Null when SelectGrid got an index with no grid. UpdateEditItemPos then skips snapping.
        /// </summary>
        GridParam                           m_NowSelectGrid      = null;
        int                                 m_Grid_index         = 0;
        float                               m_ScrollYOffset      = 0;

        [SerializeField]
        Image                               m_ScaleImage          = null;   // 画面に表示する拡大率用ボタン
        [SerializeField]
        Sprite[]                            m_ScaleImages         = null;

        Coroutine                           m_GridMoveJob;
        /// <summary>
        /// Set in Start so that OnEnable, which runs before Start on first activation, does not
        /// start the panel coroutine a second time.
        /// </summary>
        bool                                m_Started           = false;

        /// <summary>
        /// わに
        /// </summary>
        Quaternion                  m_Target;
        /// <summary>
        /// Current panel angle. EditorPanelJob moves it halfway toward m_Target every frame.
        /// </summary>
        Quaternion                  m_Now;

        /// <summary>
        /// Z of the edited object when it was handed over. Screen-to-world conversions reuse it so
        /// dragging never changes the object's depth.
        /// </summary>
        float                       m_StartOfsZ = 0;

        [SerializeField]
        RoomItemSelectionViewModel  m_RoomView  = null;

        [SerializeField]
        Button                      m_Decide    = null;
        [SerializeField]
        GameObject                  m_Batsu     = null;
        [SerializeField]
        GameObject                  m_HitBase   = null;
        [SerializeField]
        GameObject                  m_HitBasePlane = null;

        // 設置判定
        ItemMove                    m_HitBaseScr     = null;
        /// <summary>
        /// Private instance of m_HitBase, made in Awake and destroyed in OnDestroy. Its ItemMove
        /// reports whether the item is inside the allowed area.
        /// </summary>
        GameObject                  m_HitBaseClone   = null;
        bool                        m_ProhibiteDecideFlag;  // 現在、判定脱出しているか

        /// <summary>
        /// Builds one GridParam per configured grid size and shows the first grid. It also creates
        /// the hit-check clone and wires its callbacks to ProhibiteDecide. A grid size of 0 gives
        /// an empty grid with no lines, which disables snapping while it is selected.
        /// </summary>
        void Awake()
        {
            foreach( var param in m_GridList )
            {
                int         step    = param.m_GridSize;
                GridParam   grid    = CreateGrid( step,step );

                grid.m_Image        = param.m_Image;

                m_Grids.Add( grid );
            }
            m_NowSelectGrid = SelectGrid( 0 );
            m_Target = Quaternion.Euler( 0, 0, 0 );
            m_Now    = Quaternion.Euler( 0, 0, 0 );

            // 追加の設置エリア
            m_HitBaseClone      = Instantiate( m_HitBase );

            // AreaIn and AreaOut only toggle the decide button, so the clone must carry an
            // ItemMove for placement checks to work.
            m_HitBaseScr        = m_HitBaseClone.GetComponent<ItemMove>();

            m_HitBaseScr.AreaInCallBack     = AreaInCallback;
            m_HitBaseScr.AreaOutCallBack    = AreaOutCallback;

            if( m_HitBasePlane != null ) m_HitBasePlane.SetActive( false );
        }

        /// <summary>
        /// Captures the side panel's offset before the coroutine starts, because EditorPanelJob
        /// reads m_OtherStartOffset on its first frame.
        /// </summary>
        void Start()
        {
            Transform   parent      = m_OtherPanel.transform.parent;
            m_OtherStartOffset      = m_OtherPanel.transform.position - parent.position;

            // Started by name, so StopCoroutine in OnDisable uses the stored handle rather than
            // the string.
            m_GridMoveJob           = StartCoroutine( "EditorPanelJob" );
            m_Started               = true;

            if( m_HitBasePlane != null ) m_HitBasePlane.SetActive( false );
        }

        /// <summary>
        /// Grid line endpoints are recomputed every frame through the UI camera, so the lines
        /// follow camera moves and zoom.
        /// </summary>
        void Update()
        {
            RecreateGrid();
        }

        void OnEnable()
        {
            AddEvent();

            // Only restarts the coroutine after a disable. The first start is left to Start, which
            // runs after this.
            if( m_Started && m_GridMoveJob == null )
            {
                m_GridMoveJob = StartCoroutine( "EditorPanelJob" );
            }
        }

        void OnDisable()
        {
            RemoveEvent();

            // The handle is cleared so OnEnable can tell that the coroutine needs restarting.
            if( m_GridMoveJob != null )
            {
                StopCoroutine( m_GridMoveJob );
                m_GridMoveJob = null;
            }
        }

        void OnDestroy()
        {
            RemoveEvent();
            // The clone was made with Instantiate and is not a child of this object, so it is
            // destroyed explicitly.
            Destroy( m_HitBaseClone );
        }

        /// <summary>
        /// Subscribes to the editor buttons and to the pinch camera's drag callbacks. RemoveEvent
        /// undoes exactly this set, so a handler added here must also be removed there.
        /// </summary>
        void AddEvent()
        {
            editorUi.onClickRestore             += OnClickRestore;
            editorUi.onClickCancelButton        += OnClickCancel;
            editorUi.OnClickDecisionButtonCallback += OnClickDecision;
            editorUi.onClickInverseButton       += OnClickInverse;
            editorUi.onClickScaleButton         += OnClickScale;
            editorUi.onClickRotateButton        += OnClickRotate;

            // The singleton may be absent. In that case drags report nothing, and only EasyTouch's
            // OnDrag moves the item.
            var edit = SingletonMonoBehaviour<EditPinchCamera>.Instance;
            if( edit != null )
            {
                // Both drag and drag end go to the same update, so the final position is applied
                // once more on release.
                edit.m_DragCallback += OnDragUpdate;
                edit.m_DragEndCallback += OnDragUpdate;
            }
        }

        private void RemoveEvent()
        {
            editorUi.onClickRestore             -= OnClickRestore;
			editorUi.onClickCancelButton        -= OnClickCancel;
            editorUi.OnClickDecisionButtonCallback -= OnClickDecision;
            editorUi.onClickInverseButton       -= OnClickInverse;
            editorUi.onClickScaleButton         -= OnClickScale;
            editorUi.onClickRotateButton        -= OnClickRotate;

            var edit = SingletonMonoBehaviour<EditPinchCamera>.Instance;
            if( edit != null )
            {
                edit.m_DragCallback -= OnDragUpdate;
                edit.m_DragEndCallback -= OnDragUpdate;
            }
        }

        /// <summary>
        /// Cycles to the next grid and wraps to 0. For example, with three grids the index goes 0,
        /// 1, 2, 0.
        /// </summary>
        public void GridChange()
        {
            m_Grid_index = (m_Grid_index + 1) % m_Grids.Count;
            m_NowSelectGrid = SelectGrid( m_Grid_index );
        }

        public void OnDragStart( HedgehogTeam.EasyTouch.Gesture gesture )
        {
        }

        /// <summary>
        /// EasyTouch drag entry point. It uses the handle's current position and ignores the
        /// gesture data.
        /// </summary>
        public void OnDrag( HedgehogTeam.EasyTouch.Gesture gesture )
        {
            OnDragUpdate();
        }

        /// <summary>
        /// Turns the handle position into an item position and keeps editItem in step with it. It
        /// then retargets the side panel and enables the restore button, because the item has now
        /// moved from where it started.
        /// </summary>
        void OnDragUpdate()
        {
            // 移動させた場合、編集用UIから編集対象に対してパラメータを更新
            if( editItemObj != null )
            {
                // 操作画面位置から編集対象の位置更新
                var pos = m_SetupTrans.position;
                // The handle is clamped to the screen rectangle. For example, on a 1080-wide
                // screen, x = 1200 becomes 1080 and x = -5 becomes 0.
                if( pos.x < 0 ) pos.x = 0;
                else if( pos.x > Screen.width ) pos.x = Screen.width;

                if( pos.y < 0 ) pos.y = 0;
                else if( pos.y > Screen.height ) pos.y = Screen.height;
                m_SetupTrans.position = pos;

                // The item is moved first, so posX and posY below come from the snapped local
                // position, not from the raw handle position.
                UpdateEditItemPos();
                editItem.posX = (int)editItemObj.transform.localPosition.x;
                editItem.posY = (int)editItemObj.transform.localPosition.y;
                EditorPanelUpdate();

                editorUi.RestoreButtonOn();
            }
        }

        public void OnDragEnd( HedgehogTeam.EasyTouch.Gesture gesture )
        {
        }

        /// <summary>
        /// Converts the handle's screen position to a world position at the item's original depth
        /// and snaps it to the grid step. It then moves the hit-check clone to the same spot at z
        /// 0.
        /// </summary>
        void UpdateEditItemPos()
        {
            var sPos = m_SetupTrans.position;
            sPos.z = m_StartOfsZ;
            var move = new Vector3( 0, 0, 0 );
            var pos = m_UICameraScr.CalcSceneWorldPositionRenderTypeDeco( sPos, move );
            pos.z = m_StartOfsZ;

            if( m_NowSelectGrid != null && m_NowSelectGrid.m_Gridstep != 0 )
            {
                int step = m_NowSelectGrid.m_Gridstep;

                // Snapping truncates toward zero, not toward negative infinity. With step 32, x =
                // 75.6 gives (int)2.36 = 2, so 64, while x = -40 gives (int)-1.25 = -1, so -32.
                pos.x = (int)(pos.x / step) * step;
                // The snapped y is shifted by m_ScrollYOffset after rounding, so the offset itself
                // is not snapped.
                pos.y = m_ScrollYOffset + (int)(pos.y / step) * step;
            }
            editItemObj.transform.position = pos;

            var p = editItemObj.transform.position;
            p.z = 0;
            m_HitBaseClone.transform.position = p;
        }

        /// <summary>
        /// 設置物をセット
        /// </summary>
		public void SetEditObject( IItem item, Spine.Unity.SkeletonRenderer skeleton, int fid, int id, int x, int y, int scale, int rotate, bool inverse, Game.FurnitureShop.Category category )
        {
            // If an object is already being edited, it is discarded through DestroyObject (raising
            // DeleteJob) and the new one is not taken on. A second call is needed to start editing
            // the new item.
            if( DestroyObject() ) return;

            this.editItemObj = skeleton.gameObject;
			this.editItem.m_IItem = item;

            m_StartOfsZ = editItemObj.transform.position.z;
            var bPos = m_UICameraScr.CalcViewtoUIPosition( editItemObj.transform.position, false );
            var aPos = m_UICameraScr.CalcViewtoUIPosition( editItemObj.transform.localPosition, false );
            bPos.z = 0;
            // Temporary handle position. It is overwritten below once the item's final local
            // position is known.
            m_SetupTrans.position = bPos + aPos;

            var pos = editItemObj.transform.localPosition;
            // Zero for both x and y marks an item with no stored position. It is placed at x 0 and
            // shifted down by the camera's current move so it appears in view. That spot is stored
            // as old_x and old_y so that restore returns to it.
            if( x == 0 && y == 0 )
            {
                var move = m_EditPinchCamera.GetNowCameraMoveSize();
                pos.x = x;
                pos.y = y - move.y;

				if( editItem.m_IItem != null )
				{
					editItem.m_IItem.code.old_x = (int)pos.x;
					editItem.m_IItem.code.old_y = (int)pos.y;
				}
            }
            else
            {
                pos.x = x;
                pos.y = y;
            }

            editItemObj.transform.localPosition = pos;
            editItem.posX = (int)editItemObj.transform.localPosition.x;
            editItem.posY = (int)editItemObj.transform.localPosition.y;
            var pos2 = editItemObj.transform.position;
            // Moves the handle to the item's on-screen point, so the first drag starts from where
            // the item is drawn.
            pos2 = m_UICameraScr.CalcWorldtoScr( pos2 );
            m_SetupTrans.position = pos2;

            // Applies grid snapping to the starting position as well, so the item may shift
            // slightly from x and y when a grid with a step is selected.
            UpdateEditItemPos();
            EditorPanelUpdate();

            editItem.fid = fid;
            editItem.id = id;
            editItem.scale = scale;
            editItem.rotate = rotate;
            editItem.inverse = inverse;

            // Rotation is reset before Rotate, so the angle is absolute and does not add to any
            // rotation the object already had.
            editItemObj.transform.rotation = Quaternion.Euler( 0, 0, 0 );
            editItemObj.transform.Rotate( 0, 0, rotate );
            editItemObj.transform.localScale = Vector3.one * Utility.GetDecoScale( editItem.scale );

            // Flipping is shown by a negative x scale, applied after the size scale so that it is
            // not overwritten.
            if( inverse )
            {
                var localScale = editItemObj.transform.localScale;
                localScale.x = -localScale.x;
                editItemObj.transform.localScale = localScale;
            }
            // スキンレンダラー
            MeshRenderer rend = skeleton.GetComponent<MeshRenderer>();
            // Uses the first sorting order configured for the category.
            rend.sortingOrder = orderData.GetRoomOrders( category )[0];

            editorUi.Init( EditorView.Type.Deco );

            // scale indexes the icons from 1, so it must lie between 1 and the number of scale
            // icons.
            m_ScaleImage.sprite = m_ScaleImages[editItem.scale - 1];

            // Starts with the decide button enabled. The hit-check callbacks disable it later if
            // the item leaves the allowed area.
            ProhibiteDecide( false );

            // 設置判定を有効にする
            if( m_HitBasePlane != null ) m_HitBasePlane.SetActive( true );
        }

        /// <summary>
        /// 決定ボタンクリック時
        /// </summary>
        public void OnClickDecision( GameObject button,ref bool retcode )
        {
            // Ends the edit: hides the editor, reports the placement, destroys the edited object
            // and resets the grid choice to index 0. retcode is left as it was. Outside the shop
            // the furniture tab is reopened as well.
            if( editItemObj == null ) return;

            ProhibiteDecide( false );

            // 設置判定を無効にする
            if( m_HitBasePlane != null ) m_HitBasePlane.SetActive( false );

            //決定　タブに戻る　
            if( !m_Shop )
            {
                EditorPanelInactive();
                // The event is raised before Destroy. Unity's Object.Destroy takes effect at the
                // end of the frame, so handlers still see the live object.
                OnClickDecisionButton( button, editItem );
                Object.Destroy( editItemObj.gameObject );

                editItemObj = null;

                m_Grid_index = 0;
                m_NowSelectGrid = SelectGrid( m_Grid_index );

                // 家具タブに戻る
                m_RoomView.ReturnEditorView();
            }
            //決定　ショップを終了する　
            else
            {
                EditorPanelInactive();
                OnClickDecisionButton( button, editItem );
                Object.Destroy( editItemObj.gameObject );
                
                editItemObj = null;

                m_Grid_index = 0;
                m_NowSelectGrid = SelectGrid( m_Grid_index );
            }
        }

        /// <summary>
        /// Puts position, scale, rotation and flip back to the old_* values stored on the item's
        /// code. This needs a non-null m_IItem, which SetEditObject takes from its caller.
        /// </summary>
        public void OnClickRestore( GameObject button )
        {
            if( editItemObj != null )
            {
                var pos = editItemObj.transform.localPosition;
                pos.x = editItem.m_IItem.code.old_x;
                pos.y = editItem.m_IItem.code.old_y;
                editItemObj.transform.localPosition = pos;
                editItem.posX = (int)editItemObj.transform.localPosition.x;
                editItem.posY = (int)editItemObj.transform.localPosition.y;
                var pos2 = editItemObj.transform.position;
                pos2 = m_UICameraScr.CalcWorldtoScr( pos2 );
                // The handle is moved to the restored spot so the next drag starts from there.
                // EditorPanelUpdate then re-aims the side panel.
                m_SetupTrans.position = pos2;
                EditorPanelUpdate();

                editItem.scale = editItem.m_IItem.code.old_scale;
                editItem.rotate = editItem.m_IItem.code.old_rotate;
                editItem.inverse = editItem.m_IItem.code.old_inverse;

                // Rebuilt in the same order as in SetEditObject: absolute rotation, then size,
                // then flip sign.
                editItemObj.transform.rotation = Quaternion.Euler( 0, 0, 0 );
                editItemObj.transform.Rotate( 0, 0, editItem.rotate );
                editItemObj.transform.localScale = Vector3.one * Utility.GetDecoScale( editItem.scale );

                if( editItem.inverse )
                {
                    var localScale = editItemObj.transform.localScale;
                    localScale.x = -localScale.x;
                    editItemObj.transform.localScale = localScale;
                }

                m_ScaleImage.sprite = m_ScaleImages[editItem.scale - 1];

                ProhibiteDecide( false );
            }
        }

        /// <summary>
        /// Discards the held object, if any, and raises the cancel event only in that case. Grid,
        /// scale icon, decide button and hit plane are reset either way, so it also works as a
        /// plain UI reset.
        /// </summary>
        public void OnClickCancel( GameObject button )
        {
            if( DestroyObject() )
            {
                OnClickCancelButton( button );
            }

            m_Grid_index = 0;
            m_NowSelectGrid = SelectGrid( m_Grid_index );

            // Shows the first scale icon, which matches the default scale of 1 for the next item.
            m_ScaleImage.sprite = m_ScaleImages[0];

            ProhibiteDecide( false );

            // 設置判定を無効にする
            if( m_HitBasePlane != null ) m_HitBasePlane.SetActive( false );
        }

        /// <summary>
        /// Flipping negates the current x scale instead of rebuilding it, so size and rotation stay
        /// as they are. editItem.inverse is toggled to match.
        /// </summary>
        public void OnClickInverse( GameObject button )
        {
            if( editItemObj == null ) return;
            var decoration         = editItemObj.GetComponent<Spine.Unity.SkeletonRenderer>();
            var localScale      = decoration.transform.localScale;
            localScale.x        = -localScale.x;
            editItem.inverse    = !editItem.inverse;
            decoration.transform.localScale = localScale;

            // 更新
            OnClickInverseButton( button );
        }

        /// <summary>
        /// Cycles the scale step 1, 2, 3, 1. For example, from 3 the increment gives 4, which wraps
        /// to 1.
        /// </summary>
        public void OnClickScale( GameObject button )
        {
            if( editItemObj == null ) return;
            var decoration      = editItemObj.GetComponent<Spine.Unity.SkeletonRenderer>();
            editItem.scale++;

            if( editItem.scale >= 4 ) editItem.scale = 1;

            // Setting localScale drops the flip, so the negative x is applied again when the item
            // is inverted.
            if( editItem.inverse )
            {
                decoration.transform.localScale = Vector3.one * Utility.GetDecoScale( editItem.scale );
                var localScale      = decoration.transform.localScale;
                localScale.x        = -localScale.x;
                decoration.transform.localScale = localScale;
            }
            else
            {
                decoration.transform.localScale = Vector3.one * Utility.GetDecoScale( editItem.scale );
            }

            m_ScaleImage.sprite = m_ScaleImages[editItem.scale - 1];

            // 更新
            OnClickScaleButton( button );
        }

        /// <summary>
        /// Turns by 15 degrees per click, positive when left is true. editItem.rotate adds up
        /// without wrapping, so 24 left clicks give 360, and SetEditObject treats that value as an
        /// absolute angle.
        /// </summary>
        public void OnClickRotate( GameObject button ,bool left)
        {
            if( editItemObj == null ) return;

            var decoration  = editItemObj.GetComponent<Spine.Unity.SkeletonRenderer>();
            editItem.rotate += left ? 15 : -15;
            decoration.transform.Rotate( 0, 0, left? 15 :-15 );

            // 更新
            OnClickRotateButton( button );
        }

        /// <summary>
        /// Builds a parent object holding green half-transparent LineRenderers: vertical lines at
        /// 0, ±step, ±2·step up to below half the screen width, and horizontal lines likewise up to
        /// half the height. For example, with width 1080 and step 100, x runs 0 to 500, giving 6 +
        /// 5 = 11 vertical lines. Awake passes the size as both arguments, so a size of 0 returns
        /// an empty grid.
        /// </summary>
        GridParam CreateGrid( int index, int step )
        {

            GridParam       grid            = new GridParam();

            if( index == 0 )
            {
                return grid;
            }

            // The parent object is a scene root, not a child of this component.
            GameObject      mainObject      = new GameObject( "Grid" + index.ToString() );
            mainObject.transform.position   = Vector3.zero;

            // One list is reused for every line. SetPositions gets a fresh array each time through
            // ToArray.
            List<Vector3>   poss            = new List<Vector3>();

            grid.m_Object = mainObject;
            grid.m_Gridstep = step;

            int halfw = Screen.width / 2;
            int halfh = Screen.height / 2;

            Shader      linerShader = Shader.Find( "Sprites/Default" );

            // X線描画
            for( int i = 0; i < halfw; i += step )
            {
                // The names double as m_CObjs keys, and RecreateGrid rebuilds the same names to
                // find each line. The set of keys therefore depends on the screen size when the
                // grid was built.
                GameObject  centerObject            = new GameObject( "Grid_" + i.ToString() );
                grid.m_CObjs.Add( centerObject.name, centerObject );
                centerObject.transform.position     = Vector3.zero;
                centerObject.transform.SetParent( mainObject.transform );
                var         line                    = centerObject.AddComponent<LineRenderer>();
                line.startWidth                     = 1.0f;
                line.endWidth                       = 1.0f;
                // Each line gets its own material instance made from the same shader.
                line.material                       = new Material( linerShader );
                line.startColor                     = new Color( 0.0f, 1.0f, 0.0f, 0.5f );
                line.endColor                       = new Color( 0.0f, 1.0f, 0.0f, 0.5f );

                poss.Clear();
                poss.Add( new Vector3( i, -Screen.height, 0 ) );
                poss.Add( new Vector3( i, Screen.height, 0 ) );
                line.SetPositions( poss.ToArray() );

                // マイナスはインデックスが無いので省く
                if( i != 0 )
                {
                    centerObject = new GameObject( "Grid_-" + i.ToString() );
                    grid.m_CObjs.Add( centerObject.name, centerObject );
                    centerObject.transform.position = Vector3.zero;
                    centerObject.transform.SetParent( mainObject.transform );
                    line = centerObject.AddComponent<LineRenderer>();
                    line.startWidth = 1.0f;
                    line.endWidth = 1.0f;
                    line.material = new Material( linerShader );
                    line.startColor = new Color( 0.0f, 1.0f, 0.0f, 0.5f );
                    line.endColor = new Color( 0.0f, 1.0f, 0.0f, 0.5f );

                    poss.Clear();
                    poss.Add( new Vector3( -i, -Screen.height, 0 ) );
                    poss.Add( new Vector3( -i, Screen.height, 0 ) );
                    line.SetPositions( poss.ToArray() );
                }
            }

            // Y線描画
            for( int j = 0; j < halfh; j += step )
            {
                GameObject  centerObject        = new GameObject( "Grid_y" + j.ToString() );
                grid.m_CObjs.Add( centerObject.name, centerObject );
                centerObject.transform.position = Vector3.zero;
                centerObject.transform.SetParent( mainObject.transform );
                var         line                = centerObject.AddComponent<LineRenderer>();
                line.startWidth                 = 1.0f;
                line.endWidth                   = 1.0f;
                line.material                   = new Material( linerShader );
                line.startColor                 = new Color( 0.0f, 1.0f, 0.0f, 0.5f );
                line.endColor                   = new Color( 0.0f, 1.0f, 0.0f, 0.5f );

                poss.Clear();
                poss.Add( new Vector3( -Screen.width, j, 0 ) );
                poss.Add( new Vector3( Screen.width, j, 0 ) );
                line.SetPositions( poss.ToArray() );

                // マイナスはインデックスが無いので省く
                if( j != 0 )
                {
                    centerObject = new GameObject( "Grid_y-" + j.ToString() );
                    grid.m_CObjs.Add( centerObject.name, centerObject );
                    centerObject.transform.position = Vector3.zero;
                    centerObject.transform.SetParent( mainObject.transform );
                    line = centerObject.AddComponent<LineRenderer>();
                    line.startWidth = 1.0f;
                    line.endWidth = 1.0f;
                    line.material = new Material(linerShader);
                    line.startColor = new Color( 0.0f, 1.0f, 0.0f, 0.5f );
                    line.endColor = new Color( 0.0f, 1.0f, 0.0f, 0.5f );

                    poss.Clear();
                    poss.Add( new Vector3( -Screen.width, -j, 0 ) );
                    poss.Add( new Vector3( Screen.width, -j, 0 ) );
                    line.SetPositions( poss.ToArray() );
                }
            }

            return grid;
        }

        /// <summary>
        /// Moves every built grid's lines into world space through the UI camera, each frame from
        /// Update. Grids with no lines are skipped. Lines are found by the same names and loop
        /// bounds that CreateGrid used.
        /// </summary>
        void RecreateGrid()
        {
            foreach( var grid in m_Grids )
            {
                GameObject          mainObject      = grid.m_Object;

                List<Vector3>       poss            = new List<Vector3>();
                int                 step            = grid.m_Gridstep;

                if( grid.m_CObjs.Count == 0 ) continue;

                int halfw = Screen.width / 2;
                int halfh = Screen.height / 2;

                // Points are centred on the screen: the offset adds half width and half height, so
                // a line at x = 0 falls on the middle of the screen before conversion. The z value
                // is passed to the conversion along with the point.
                var ofsset = new Vector3( halfw,halfh,700 );

                // X線描画
                for( int i = 0; i < halfw; i += step )
                {
                    string              gridKey         = "Grid_" + i.ToString();
                    GameObject          centerObject    = grid.m_CObjs[gridKey];
                    var                 line            = centerObject.GetComponent<LineRenderer>();

                    poss.Clear();
                    poss.Add( new Vector3( i, -Screen.height, 0 ) );
                    poss.Add( new Vector3( i, Screen.height, 0 ) );

                    poss[0] = m_UICameraScr.CalcSceneWorldPositionRenderTypeDeco( poss[0] + ofsset, Vector3.zero );
                    poss[1] = m_UICameraScr.CalcSceneWorldPositionRenderTypeDeco( poss[1] + ofsset, Vector3.zero );

                    line.SetPositions( poss.ToArray() );

                    // マイナスはインデックスが無いので省く
                    if( i != 0 )
                    {
                        gridKey = "Grid_-" + i.ToString();
                        centerObject = grid.m_CObjs[gridKey];
                        line = centerObject.GetComponent<LineRenderer>();

                        poss.Clear();
                        poss.Add( new Vector3( -i, -Screen.height, 0 ) );
                        poss.Add( new Vector3( -i, Screen.height, 0 ) );
                        poss[0] = m_UICameraScr.CalcSceneWorldPositionRenderTypeDeco( poss[0] + ofsset, Vector3.zero );
                        poss[1] = m_UICameraScr.CalcSceneWorldPositionRenderTypeDeco( poss[1] + ofsset, Vector3.zero );

                        line.SetPositions( poss.ToArray() );
                    }
                }

                // Y線描画
                for( int j = 0; j < halfh; j += step )
                {
                    string              gridKey         = "Grid_y" + j.ToString();
                    GameObject          centerObject    = grid.m_CObjs[gridKey];
                    var                 line            = centerObject.GetComponent<LineRenderer>();

                    poss.Clear();
                    poss.Add( new Vector3( -Screen.width, j, 0 ) );
                    poss.Add( new Vector3( Screen.width, j, 0 ) );
                    poss[0] = m_UICameraScr.CalcSceneWorldPositionRenderTypeDeco( poss[0] + ofsset, Vector3.zero );
                    poss[1] = m_UICameraScr.CalcSceneWorldPositionRenderTypeDeco( poss[1] + ofsset, Vector3.zero );

                    line.SetPositions( poss.ToArray() );

                    // マイナスはインデックスが無いので省く
                    if( j != 0 )
                    {
                        gridKey = "Grid_y-" + j.ToString();
                        centerObject = grid.m_CObjs[gridKey];
                        line = centerObject.GetComponent<LineRenderer>();

                        poss.Clear();
                        poss.Add( new Vector3( -Screen.width, -j, 0 ) );
                        poss.Add( new Vector3( Screen.width, -j, 0 ) );
                        poss[0] = m_UICameraScr.CalcSceneWorldPositionRenderTypeDeco( poss[0] + ofsset, Vector3.zero );
                        poss[1] = m_UICameraScr.CalcSceneWorldPositionRenderTypeDeco( poss[1] + ofsset, Vector3.zero );

                        line.SetPositions( poss.ToArray() );
                    }
                }
              }
        }

        /// <summary>
        /// Shows only the chosen grid's lines, hides all others, and puts the chosen grid's icon on
        /// the grid button. An index outside the list hides every grid and returns null.
        /// </summary>
        GridParam SelectGrid( int num )
        {
            GridParam   retgrid = null;
            for( int i = 0; i < m_Grids.Count; i++ )
            {
                GridParam   grid = m_Grids[i];
                if( i == num )
                {
                    retgrid = grid;
                    if( grid.m_Object != null )
                    {
                        grid.m_Object.SetActive( true );
                    }
                    if( grid.m_Image != null )
                    {
                        m_GridImage.sprite = grid.m_Image;
                    }
                }
                else
                {
                    if( grid.m_Object != null )
                    {
                        grid.m_Object.SetActive( false );
                    }
                }
            }

            return retgrid;
        }
        /// <summary>
        /// Runs once per frame at end of frame. The angle is slerped halfway toward m_Target, so a
        /// 90° gap becomes 45, then 22.5 and so on. The stored offset is rotated by that angle and
        /// the side panel is placed at the handle position plus the result.
        /// </summary>
        IEnumerator EditorPanelJob()
        {
            Vector3                 pos;
            Transform               trans;
            Quaternion              now;
            Vector3                 addpos;
            Transform               parent;
            while( true )
            {
                pos = m_SetupTrans.position;

                trans       = m_OtherPanel.transform;

                now = Quaternion.Slerp( m_Now, m_Target, 0.5f );
                addpos = now * m_OtherStartOffset;
                pos += addpos;

                parent = trans.parent;
                // The panel is detached and reattached. SetParent's default keeps the world
                // position just set.
                trans.SetParent( null );
                trans.position = pos;
                trans.SetParent( parent );

                m_Now = now;

                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Picks the side panel's target angle from where the handle sits. Margins are 10% of the
        /// screen on each side. For example, on 1080×1920 the margins are 108 and 192, so a handle
        /// at (50, 1800) is at the top left and gets 45°. Anywhere outside the side and bottom
        /// margins gives 0°.
        /// </summary>
        void EditorPanelUpdate()
        {
            float       offset_X = Screen.width * 0.1f;
            float       offset_Y = Screen.height * 0.1f;

            // わに制御
            var         pos      = m_SetupTrans.position;
            
            if( pos.x < offset_X )
            {
                // 左上
                if( pos.y > Screen.height - offset_Y )
                {
                     m_Target = Quaternion.Euler( 0, 0, 45 );
                }
                // 左下
                else if( pos.y < offset_Y )
                {
                    m_Target = Quaternion.Euler( 0, 0, 135 );
                }
                else
                {
                    m_Target = Quaternion.Euler( 0, 0, 90 );
                }
            }
            else if( pos.x > Screen.width - offset_X )
            {
                // 右上
                if( pos.y > Screen.height - offset_Y )
                {
                    m_Target = Quaternion.Euler( 0, 0, -45 );
                }
                // 右下
                else if( pos.y < offset_Y )
                {
                    m_Target = Quaternion.Euler( 0, 0, -135 );
                }
                else
                {
                    m_Target = Quaternion.Euler( 0, 0, -90 );
                }
            }
            else
            {
                // 上
                if( pos.y > Screen.height - offset_Y )
                {
                    m_Target = Quaternion.Euler( 0, 0, 0 );
                }
                // 下
                else if( pos.y < offset_Y )
                {
                    m_Target = Quaternion.Euler( 0, 0, 180 );
                }
                else
                {
                    m_Target = Quaternion.Euler( 0, 0, 0 );
                }
            }
        }

		/// <summary>
		/// Hides the editor UI and re-aims the side panel from the handle's current position.
		/// </summary>
		void EditorPanelInactive()
		{
			editorUi.Inactive();
            EditorPanelUpdate();
		}	    

        /// <summary>
        /// Returns true only when an object was held. DeleteJob receives the item and false before
        /// the object is destroyed, and SetEditObject and OnClickCancel both use the result.
        /// </summary>
        public bool DestroyObject()
        {
            bool ret = false;
            if( editItemObj != null )
            {
                DeleteJob( editItem.m_IItem, false );

                EditorPanelInactive();
                Object.Destroy( editItemObj.gameObject );
                editItemObj = null;

                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// True blocks placement: the decide button stops responding and the cross marker shows.
        /// False reverses both.
        /// </summary>
        void ProhibiteDecide( bool flag )
        {
            m_ProhibiteDecideFlag = flag;
            if( flag )
            {
                m_Decide.interactable = false;
                m_Batsu.SetActive( true );
            }
            else
            {
                m_Decide.interactable = true;
                m_Batsu.SetActive( false );
            }
        }

        /// <summary>
        /// Called by the hit-check clone when the item leaves the allowed area.
        /// </summary>
        void AreaOutCallback()
        {
            ProhibiteDecide( true );
        }

        /// <summary>
        /// Called by the hit-check clone when the item comes back into the allowed area.
        /// </summary>
        void AreaInCallback()
        {
            ProhibiteDecide( false );
        }
    }

}
