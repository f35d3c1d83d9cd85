/*
 * Turns a Unity ScrollRect into a looping carousel: a small pool of item prefabs is recycled along
 * one axis so the data source appears to wrap without end, and the item nearest a fixed selection
 * point is snapped into place and reported as the selection. Setting DataSource copies the items,
 * instantiates about one and a half viewports of prefabs around the selected item, and lays them
 * out from a first-item position recorded on the first non-empty binding. Each FixedUpdate reads
 * the content's per-step movement first, because the other two steps depend on it. OrderItems then
 * moves the end prefab to the opposite end when the content crosses an item boundary.
 * PositionToClosest eases the content onto the item grid, reads the prefab at the selection point
 * and raises InfiniteScrollSelectionChanged. Setting SelectedItem, SelectedIndex or
 * SelectedPrefab, or calling Move, only sets a snap target through MoveToSelectedIndex; the motion
 * happens in later FixedUpdate calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Galtelor.Unity3d.Bindings;
using Galtelor.Unity3d.ObservableCollection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = System.Random;


namespace Galtelor.Unity3d.InfiniteScroll
{
   
	/// <summary>
	/// Needs a RectTransform and a ScrollRect on the same GameObject, and an assigned Content. Item
	/// prefabs report clicks back to it through InfiniteScrollItem.
	/// </summary>
	public class InfiniteScroll : MonoBehaviour,IBeginDragHandler,IEndDragHandler,IDragHandler
	{
        #region Fields
		
		/// <summary>
		/// Used as the Lerp fraction per step, multiplied by Time.deltaTime. With a 0.02 s step, 10
		/// closes 20% of the remaining distance each step.
		/// </summary>
		public float RepositionSpeed = 10f;
		/// <summary>
		/// Width and height are the spacing between prefab slots and the grid the content snaps to.
		/// They do not read the prefab's real size.
		/// </summary>
		public float ItemWidth = 160f;
		public float ItemHeight = 160f;
		/// <summary>
		/// Threshold, in units moved per fixed step on either axis, above which IsScrollMoving
		/// becomes true.
		/// </summary>
		public float ScrollMoveSensivity = 2.5f;
		/// <summary>
		/// Position of the item in the ortogonal axis
		/// </summary>
		public float ItemOffset = 0f;

		/// <summary>
		/// Shift along the scroll axis that is added to the selection point and first-item
		/// position. It is applied only when those are recorded on the first non-empty binding.
		/// </summary>
		public float ContentOffset = 0f;
        /// <summary>
        /// Number of positions displaced from the center
        /// </summary>
        public int SelectionOffset = 0;

		/// <summary>
		/// Chooses between the y and x components in every layout, snap and velocity calculation.
		/// </summary>
		public bool IsVertical = false;

	    public RectTransform Content;
		public GameObject ItemPrefab;
        /// <summary>
        /// When true, display index i maps to source index Count-1-i in both ItemByIndex and
        /// IndexOfItem.
        /// </summary>
        public bool InvertOrder;
        /// <summary>
        /// When true, each rebind drops the cached Equals method, so it is detected again from the
        /// next item that gets looked up.
        /// </summary>
        public bool RefreshEqualityComparerOnDatasourceSet;

		/// <summary>
		/// True when the content moved in the positive direction during the last step. OrderItems
		/// uses it to decide which end prefab to recycle.
		/// </summary>
		protected bool XVelocitySign;
		protected bool YVelocitySign;
	    /// <summary>
	    /// True between OnBeginDrag and OnEndDrag.
	    /// </summary>
	    protected bool IsScrollDragging;
        /// <summary>
        /// Recomputed every step from the per-step displacement compared with ScrollMoveSensivity.
        /// </summary>
        protected bool IsScrollMoving;

        /// <summary>
        /// Magnitudes of the raw values below. The raw values are the signed change of
        /// Content.anchoredPosition since the previous FixedUpdate, so they measure units per step,
        /// not per second.
        /// </summary>
        protected float YVelocity;
        protected float XVelocity;
	    protected float YVelocityRaw;
        protected float XVelocityRaw;

        /// <summary>
        /// Read once in Init from this RectTransform. Later resizes do not update them.
        /// </summary>
        protected float ControlWidth;
        protected float ControlHeight;
        protected float ControlXCenter;
        protected float ControlYCenter;

		/// <summary>
		/// Rounded number of items that fit the viewport, computed on each rebind.
		/// </summary>
		protected int NumberOfVisibleItems;

		/// <summary>
		/// Last item that reported a pointer-down, read by ItemClickedUp.
		/// </summary>
		protected Bindable ClickedItem;
		/// <summary>
		/// Linked copy of Items, used by OrderItems to find the neighbour of a bound item.
		/// LinkedList.Find returns the first equal node, so duplicate entries resolve to their
		/// first occurrence.
		/// </summary>
		protected LinkedList<object> LinkedItems;
		/// <summary>
		/// Snapshot of DataSource in enumeration order, refilled on every rebind.
		/// </summary>
		protected List<object> Items;
		/// <summary>
		/// Kept sorted by ascending position along the axis: the head is the lowest slot and the
		/// tail the highest. Both the build loop and OrderItems keep this order.
		/// </summary>
		protected List<GameObject> Prefabs;
		protected ScrollRect Scroll;

		/// <summary>
		/// While true, PositionToClosest lerps the content toward _closestPosition. Starting a drag
		/// or reaching the target clears it.
		/// </summary>
		private bool _isRepositioning = false;
        /// <summary>
        /// Captured at pointer-down from IsScrollMoving, so a press that stops a moving scroll does
        /// not select. OnEndDrag clears it.
        /// </summary>
        private bool _isClickBlocked;
        /// <summary>
        /// Set when prefabs were destroyed for a rebind. It makes the next OrderItems skip
        /// recycling, and the end of PositionToClosest clears it.
        /// </summary>
        private bool _isReset = false;
        /// <summary>
        /// The selection point and first-item position are captured only once. Later rebinds reuse
        /// them.
        /// </summary>
        private bool _isPositionInitialized = false;
        private bool _isInitialized = false;

        /// <summary>
        /// Previous position sample for the velocity calculation. SetDataSource seeds it again
        /// after moving Content back, so the reset jump is not read as movement.
        /// </summary>
        private Vector3 _prevPosition;

		/// <summary>
		/// Head prefab's local position when the content sits at its original position, shifted by
		/// ContentOffset. SetInitialPosition lays every prefab out from it.
		/// </summary>
		private Vector3 _firstItemPosition;

        /// <summary>
        /// Far corner of a one-item window. GetSelectedObject looks for a prefab whose pivot falls
        /// inside that window.
        /// </summary>
        private Vector3 _selectionPosition;
        /// <summary>
        /// Target anchoredPosition for the current snap.
        /// </summary>
        private Vector2 _closestPosition;

	    private Vector2 _initialDragPosition;
	    private Vector2 _finalDragPosition;

		/// <summary>
		/// Content position divided by item size and rounded, as it was at the last OrderItems
		/// pass.
		/// </summary>
		private int _previousBlockSpacePos;
		/// <summary>
		/// Content.localPosition captured in Init. Rebinds restore it, and GetContentDisplacement
		/// measures from it.
		/// </summary>
		private Vector3 _originalContainerPosition;
		private Vector3 _originalCentralItemPosition;

        /// <summary>
        /// Equals method from an IEquatable interface of the first looked-up item's type. The flag
        /// below makes the interface search run only once.
        /// </summary>
        private MethodInfo _equalityChecker;
        private bool _equalityCheckerIsChecked;

		#endregion

		#region Properties

		/// <summary>
		/// The setter ignores a value that Equals the current source. Otherwise it hooks change
		/// notification and rebuilds every prefab.
		/// </summary>
		public IEnumerable DataSource
		{
			get { return _dataSource; }
		    set
		    {

		        if (Equals(value, _dataSource))
		        {
		            return;
		        }
		        // Must run before SetDataSource replaces _dataSource, because it unhooks the
		        // source that DataSource still returns at that point.
		        SetObservableCollectionSupport(value);
		        SetDataSource(value);
		    }
		}


	    /// <summary>
	    /// Forces the control to rebind.
	    /// </summary>
	    public void ForceRebind()
	    {
	        // Rebuilds with the same source instance, which the DataSource setter would skip as
	        // unchanged.
	        SetDataSource(DataSource);
	    }

		private IEnumerable _dataSource;

	    /// <summary>
	    /// Subscribes to the new source first, then unsubscribes from the current one. Sources that
	    /// do not implement INotifyCollectionChanged are skipped.
	    /// </summary>
	    protected void SetObservableCollectionSupport(IEnumerable newDataSource)
	    {
            var observableCollectionSender = newDataSource as INotifyCollectionChanged;

            if (observableCollectionSender != null)
            {
                observableCollectionSender.CollectionChanged +=
                    DatasourceCollectionChanged;
            }

	        var value = DataSource as INotifyCollectionChanged;

	        if (value != null)
	        {
	            // remove from the old one
                value.CollectionChanged -= DatasourceCollectionChanged;

	        }
	        
	        
	    }

	    /// <summary>
	    /// Any collection change triggers a full rebind: every prefab is destroyed and recreated.
	    /// </summary>
	    protected void DatasourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
	    {
	        ForceRebind();
	    }

	    /// <summary>
	    /// Rebuilds the prefab pool around the selected item. The steps are: reset, copy the items,
	    /// size the pool, bind each prefab to a wrapped index, place it, then relayout and aim at
	    /// SelectedIndex.
	    /// </summary>
	    protected void SetDataSource(IEnumerable datasource)
		{
			_dataSource = datasource;

            // Lets DataSource be assigned before Awake has run.
            if (!_isInitialized)
		    {
                Init();
		    }

		    ResetDataSource();
            // Layout is computed with the content at its original position, so any earlier scroll
            // offset is discarded.
            Content.localPosition = _originalContainerPosition;
            _prevPosition = Content.localPosition;

			// A null or empty source leaves Prefabs empty, and FixedUpdate then returns early.
			if (DataSource == null)
			{
				return;
			}
            
            foreach (var item in DataSource)
            {
                Items.Add(item);
            }            
		    			
			// If there are no items, no need to go on...
			if (!Items.Any())
			{
				return;
			}

            LinkedItems = new LinkedList<object>(Items);

			float controlSize;
			float dimension;
			float controlCenter;

			// controlCenter is the pivot position that centres one item. For example, an 800-wide
			// control with 160-wide items gives 400 - 80 = 320.
			if (IsVertical)
			{
				controlSize = ControlHeight;
				dimension = ItemHeight;

			    controlCenter = ControlYCenter - dimension/2f;
			}
			else
			{
				controlSize = ControlWidth;
				dimension = ItemWidth;

				controlCenter = ControlXCenter - dimension/2f;
			}

			// Convert.ToInt32 rounds half to even. The pool covers 1.5 viewports: for 800 / 160
			// the pool size is round(7.5) = 8.
			NumberOfVisibleItems = Convert.ToInt32(controlSize / dimension);
            var controlSpaceSize = Convert.ToInt32((controlSize * 1.5) / dimension);

		    if(controlSpaceSize < 3)
            {
                controlSpaceSize = 3;
            }

			// For a pool of 8, offset is 4. Prefabs i = 0..4 go at or after the centre slot, and i
			// = 5..7 go before it.
			var offset = controlSpaceSize / 2;

            int centerPosition;

            // A SelectionOffset from 0 to offset selects the slot that many places forward. A
            // negative value maps to a backward slot: with offset 4, -1 gives i = 5, the first
            // slot before the centre.
            if (SelectionOffset <= offset && SelectionOffset >= 0)
            {
                centerPosition = SelectionOffset;
            }
            else
            {
                centerPosition = offset - SelectionOffset;
            }

            // A previously selected item that is still in the new data keeps its index. Otherwise
            // the first item in display order is selected; with InvertOrder that is the last
            // source item, which has display index 0.
            _selectedIndex = IndexOfItem(_selectedItem);

            if (_selectedIndex < 0)
            {
                if (InvertOrder)
                {
                    _selectedItem = Items.Last();
                    _selectedIndex = 0;
                }
                else
                {
                    _selectedItem = Items.First();
                    _selectedIndex = 0;
                }
            }


            // Counts slots backward from the centre for the prefabs placed before it.
            var index = 1;
			       
			for (var i = 0; i < controlSpaceSize; i++)
			{
				var newPrefab = Instantiate(ItemPrefab);
				if (newPrefab == null)
				{
					continue;
				}

				// Matches this control's layer.
				newPrefab.layer = gameObject.layer;

				var item = newPrefab.GetComponent<Bindable>();

				int dataSourcePosition;
				Vector3 newPosition;

                // Forward slots show the selected index plus i, wrapped by repeated subtraction.
                // With 2 items, selected 1 and i = 4, the index goes 5, then 3, then 1.
                if (i <= offset)
				{
					dataSourcePosition = _selectedIndex + i;

					while (dataSourcePosition >= Items.Count)
                    {
                        dataSourcePosition -= Items.Count;
					}

                    var newOffset = dimension * i;

					if (IsVertical)
					{
                        newPosition = new Vector3(ItemOffset, controlCenter + newOffset, 0);
					}
					else
					{
						newPosition = new Vector3(controlCenter + newOffset, ItemOffset, 0);
					}

					// Appending forward slots and inserting backward slots at the front keeps
					// Prefabs in ascending position order.
					Prefabs.Add(newPrefab);
				}
				else
				{
                    // Backward slots show the selected index minus index, wrapped upward by
                    // repeated addition.
                    dataSourcePosition = _selectedIndex - index;

					while (dataSourcePosition < 0)
					{
                        dataSourcePosition += Items.Count;
					}

                    var newPosition2 = dimension * index;

					if (IsVertical)
					{
                        newPosition = new Vector3(ItemOffset, controlCenter - newPosition2, 0);
					}
					else
					{
                        newPosition = new Vector3(controlCenter - newPosition2, ItemOffset, 0);
					}

					index++;

					Prefabs.Insert(0, newPrefab);
				}

			    // ItemByIndex applies InvertOrder to the display index.
			    item.DataContext = ItemByIndex(dataSourcePosition);

				// false keeps the prefab's local values, so the localPosition set next is in
				// Content space.
				newPrefab.transform.SetParent(Content.transform, false);
				newPrefab.transform.localPosition = newPosition;

                // _selectedPrefab is updated on every build, but the selection point is recorded
                // only on the first one.
                if (i == centerPosition)
                {
                    if (!_isPositionInitialized)
                    {
                        _selectionPosition = newPrefab.transform.localPosition;

                        // Adding half an item on both axes turns the pivot into the far corner of
                        // the selection window. A prefab at (320, 0) with 160x160 items gives
                        // (400, 80).
                        _selectionPosition.x += ItemWidth/2;
                        _selectionPosition.y += ItemHeight/2;

                        _originalCentralItemPosition = _selectionPosition;

						if (IsVertical)
						{
                            _selectionPosition.y += ContentOffset;
						}
						else
						{
                            _selectionPosition.x += ContentOffset;
						}
                    }

                    _selectedPrefab = newPrefab;
                }

			}

			// Prefabs.First() is the lowest slot here, because of the ordering kept above.
			if (!_isPositionInitialized)
			{
                _firstItemPosition = Prefabs.First().transform.localPosition;

				if (IsVertical)
				{
                    _firstItemPosition.y += ContentOffset;
				}
				else
				{
                    _firstItemPosition.x += ContentOffset;
				}
			    _isPositionInitialized = true;
			}
			
			// Replaces the build positions with the layout from _firstItemPosition, then sets a
			// snap target toward SelectedIndex.
			SetInitialPosition();
		}

	    /// <summary>
	    /// Destroys the current pool and clears Items, and clears the cached equality method when
	    /// configured to.
	    /// </summary>
	    private void ResetDataSource()
	    {
	        if (RefreshEqualityComparerOnDatasourceSet)
	        {
	            _equalityChecker = null;
	            _equalityCheckerIsChecked = false;
	        }

            if (Prefabs == null || !Prefabs.Any())
            {
                return;
            }

            foreach (var prefab in Prefabs)
            {
                // Object.Destroy takes effect at the end of the frame, so GetComponent on the next
                // line still finds the Bindable.
                Destroy(prefab);
                var bindable = prefab.GetComponent<Bindable>();
                bindable.Dispose();
            }

	        Prefabs.Clear();
			Items.Clear();

	        // Tells the next OrderItems call to record the block position without recycling.
	        _isReset = true;
	    }

		#endregion
        #region Drag&Click
	    /// <summary>
	    /// Called by items when clicked
	    /// </summary>
	    public void ItemClicked(Bindable item)
	    {
            // A press made while the content is moving is blocked from selecting on release.
            ClickedItem = item;
	        _isClickBlocked = IsScrollMoving;
	    }

        /// <summary>
        /// Called by items when mouse button up.
        /// </summary>
        public void ItemClickedUp(Bindable item)
	    {
	        // A release that ends a drag does not select.
	        if (IsScrollDragging)
	        {
	            return;
	        }
            // Only if needed
            // Fixes scrolling when releasing the mouse
	        if (!IsScrollMoving && Scroll.enabled)
	        {
                // Setting SelectedPrefab updates SelectedItem and SelectedIndex, which sets a
                // target that brings the clicked item to the selection point.
                if (CheckDragDelta(_finalDragPosition))
                {
                    SelectedPrefab = ClickedItem.gameObject;
                }
	        }
	    }

        /// <summary>
        /// Cancels any snap in progress so the drag controls the content.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            IsScrollDragging = true;
            _isRepositioning = false;
            _initialDragPosition = eventData.position;
        }

	    public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (Scroll != null && !Scroll.enabled)
            {
                Scroll.enabled = true;
            }

            // Kept for the next CheckDragDelta call from ItemClickedUp.
            _finalDragPosition = eventData.position;
            IsScrollDragging = false;
            _isClickBlocked = false;
        }

        /// <summary>
        /// Returns false if the press was blocked and true when no drag is in progress. Otherwise
        /// it returns true only when the pointer moved less than 0.5 pixels along the axis: for
        /// example, 300 to 300.3 passes.
        /// </summary>
        private bool CheckDragDelta(Vector2 finalDragPosition)
        {
            if (_isClickBlocked)
            {
                return false;
            }

            if (!IsScrollDragging)
            {
                return true;
            }

            var initial = IsVertical ? _initialDragPosition.y : _initialDragPosition.x;
            var final = IsVertical ? finalDragPosition.y : finalDragPosition.x;

            var delta = initial - final;

            var valuesInRange = Mathf.Abs(delta) < 0.5;

            return valuesInRange;
        }

        /// <summary>
        /// Method called by Unity`s drag mechanism for each frame
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
        }
        #endregion

        #region Events

        /// <summary>
        /// Occurs when the selected Item changes.
        /// </summary>
        public event InfiniteScrollSelectionChangedHandler InfiniteScrollSelectionChanged;

        #endregion

        #region Movement
	    /// <summary>
	    /// Moves forward to the next Item in the list.
	    /// </summary>
	    public void Next()
	    {
	        Next(1);
	    }


        /// <summary>
        /// Moves to the previous Item in the list.
        /// </summary>
	    public void Previous()
        {
            Previous(1);
            
        }

	    /// <summary>
	    /// Wraps into 0..length-1, where length is counted by enumerating DataSource on each call.
	    /// With index 1, -3 moves and length 5, the result is -2, then 3. With index 4 and +3
	    /// moves, it is 7 % 5 = 2.
	    /// </summary>
	    public void Move(int moves)
	    {
	        var newIndex = SelectedIndex + moves;

	        var length = DataSource == null ? 0 : DataSource.Cast<object>().Count();

	        if (length == 0)
	        {
	            return;
	        }

	        while (newIndex < 0)
            {
                newIndex += length;
            }

            SelectedIndex = newIndex % length;
            
	    }
        /// <summary>
        /// Moves forward to the next Item in the list.
        /// </summary>
	    public void Next(uint moves)
	    {
	        Move((int)moves);
	    }

        /// <summary>
        /// Moves to the previous Item in the list.
        /// </summary>
	    public void Previous(uint moves)
	    {
	        Move(- (int)moves);
	    }
        #endregion

		#region Filtering

		/// <summary>
		/// Returns the item's position in display order, or -1 when it is null or absent. The first
		/// call looks for an IEquatable interface on the item's type, caches its Equals method, and
		/// recurses once with the flag set. Without such an interface, List.IndexOf is used.
		/// </summary>
		private int IndexOfItem(object item)
		{
		    if (item == null)
		    {
		        return -1;
		    }

            int index;
		    if (_equalityCheckerIsChecked)
		    {
                index = _equalityChecker == null ? Items.IndexOf(item) : ReflectedIndexOf(item);                
		    }
            else
            {
                Type type = item.GetType();
                Type iEquatable = type.GetInterfaces().FirstOrDefault(x => x.Name.StartsWith("IEquatable"));
                if (iEquatable != null)
                {
                   _equalityChecker = iEquatable.GetMethod("Equals");
                }
                _equalityCheckerIsChecked = true;
                return IndexOfItem(item);

            }


		    if (index < 0 || !InvertOrder)
		    {
		        return index;
		    }

            // Maps the source index into display order when InvertOrder is set. With Count 5,
            // index 1 becomes |1 - 4| = 3.
            return Math.Abs(index - (Items.Count - 1));
		}

	    /// <summary>
	    /// Calls the cached Equals on each element with the item as the argument, and the first
	    /// true wins. An exception can only occur before any match, so it always yields -1.
	    /// </summary>
	    private int ReflectedIndexOf(object item)
	    {
            int index = -1;
	        try
	        {
	            for(int i = 0 ; i < Items.Count; i++)
	            {
	                var current = Items[i];

	                var result = _equalityChecker.Invoke(current, new[] {item});

	                if (!(bool)result)
	                {
	                    continue;
	                }

	                index = i;
                    break;
	            }

	            return index;
	        }
            catch (Exception)
	        {

	        }
	        return index;
	    }

	    /// <summary>
	    /// Inverse of the InvertOrder mapping in IndexOfItem. With Count 5, display index 0 reads
	    /// Items[4].
	    /// </summary>
	    private object ItemByIndex(int index)
	    {
	        if (!InvertOrder)
	        {
	            return Items[index];
            }

	        var newIndex = Math.Abs(index - (Items.Count - 1));
	        return Items[newIndex];
	    }

        /// <summary>
        /// Finds the item currently at the selection point and turns its distance to SelectedIndex
        /// into a content offset in whole items. It sets that offset as the snap target, and
        /// PositionToClosest performs the motion.
        /// </summary>
        private void MoveToSelectedIndex()
        {

            var selectedObject = GetSelectedObject();
            if (selectedObject == null)
            {
                return;
            }

            var selectedGameObject = selectedObject.gameObject;
            var dataContext = selectedGameObject.GetComponent<Bindable>().DataContext;
            var newSelection = IndexOfItem(dataContext);

            // Positive when the displayed item is ahead of the target. Shifting the content by a
            // positive count of items brings lower indices to the centre.
            var moves = newSelection - SelectedIndex;

            int translationspace;

            // Takes the shorter way around the loop. With 5 items, displayed 0 and target 4, moves
            // is -4, which exceeds 2. The formula gives 0 + 4 - 4 - 1 = -1, negated to 1, so the
            // content moves one item toward index 4.
            if (Math.Abs(moves) <= Math.Floor(Items.Count/2d))
            {
                translationspace = moves;
            }
            else
            {                
                {
                    var lastIndex = Items.Count - 1;

                    if (newSelection < SelectedIndex)
                    {
                        translationspace = -(newSelection) + SelectedIndex - lastIndex - 1;
                    }
                    else
                    {
                        translationspace = (lastIndex - newSelection) + SelectedIndex + 1;
                    }
                    translationspace = -translationspace;
                }
            }
            
           
            
		    var g = ItemByIndex(_selectedIndex);
            
			// No move is needed if the distance is zero or the target's data already equals the
			// displayed item.
			if (translationspace == 0 || g.Equals(dataContext))
			{
				return;
			}

			// Starts from the grid-aligned position nearest the content, so the target lands
			// exactly on a slot.
			var newContainerPosition = CalculateClosestPosition(Content.anchoredPosition);

			if (IsVertical)
			{
				var offset = ItemHeight * translationspace;
				newContainerPosition.y += offset;
			}
			else
			{
				var offset = ItemWidth * translationspace;
				newContainerPosition.x += offset;
			}

            _closestPosition = newContainerPosition;
            _isRepositioning = true;
        }

		private void OrderItems(Vector2 containerPosition)
		{
		    OrderItems(containerPosition, false);
		}

        /// <summary>
        /// Recycles at most one prefab per call, and only when the rounded block position changes,
        /// unless force is set. For example, x = -250 with width 160 gives -1.5625, which rounds to
        /// -2.
        /// </summary>
        private void OrderItems(Vector2 containerPosition,bool force)
		{
		    var blockSpacePos = Convert.ToInt32(IsVertical ? containerPosition.y / ItemHeight : containerPosition.x / ItemWidth);

            if (blockSpacePos == _previousBlockSpacePos && !force)
            {
                return;
            }

			_previousBlockSpacePos = blockSpacePos;
		    // The first call after a rebind only records the block position.
		    if (!_isReset)
		    {
		        var headPrefab = Prefabs.First();
		        var tailPrefav = Prefabs.Last();

		        var headBinding = headPrefab.GetComponent<Bindable>();
		        var tailBinding = tailPrefav.GetComponent<Bindable>();

		        // When the content moves in the positive direction, the low end needs a new item.
		        // The tail prefab moves one slot before the head and is bound to the item before
		        // the head's item. With InvertOrder it is the item after, and the lookup wraps at
		        // the ends of Items.
		        if (ScrollVelocitySign)
		        {
					// move last item to start

					Prefabs.Remove(tailPrefav);
                    Prefabs.Insert(0, tailPrefav);

					var newHeadItemPosition = headPrefab.transform.localPosition;

					if (IsVertical)
					{
						newHeadItemPosition.y -= ItemHeight;
					}
					else
					{
						newHeadItemPosition.x -= ItemWidth;
					}

					tailPrefav.transform.localPosition = newHeadItemPosition;

		            var node = LinkedItems.Find(headBinding.DataContext);

		            if (InvertOrder)
		            {
		                tailBinding.DataContext = node.Next == null ? Items.First() : node.Next.Value;
		            }
		            else
		            {
		                tailBinding.DataContext = node.Previous == null ? Items.Last() : node.Previous.Value;
		            }
                    

                }
				else
				{
					// Send head item to last 
					Prefabs.Remove(headPrefab);
					Prefabs.Add(headPrefab);

					var newTailPosition = tailPrefav.transform.localPosition;

				 	if (IsVertical)
					{
						newTailPosition.y += ItemHeight;
					}
					else
					{
						newTailPosition.x += ItemWidth;
					}
					
					headPrefab.transform.localPosition = newTailPosition;
                    
				    var node = LinkedItems.Find(tailBinding.DataContext);

				    if (InvertOrder)
				    {
				        headBinding.DataContext = node.Previous == null ? Items.Last() : node.Previous.Value;
				    }
				    else
				    {
				        headBinding.DataContext = node.Next == null ? Items.First() : node.Next.Value;
				    }
				}
		    }
		    else
		    {
		        return;
		    }

			// Catches layouts that one recycle per step cannot keep up with.
			CheckInitialPositionCompromised();
		}

		/// <summary>
		/// Compares the head prefab with where SetInitialPosition would place it for the current
		/// content displacement, allowing half an item of tolerance. If it is outside, every prefab
		/// is laid out again contiguously, nudged half an item against the scroll direction. For
		/// example, with width 160, a first-item x of -480 and a displacement of -400, the accepted
		/// range is -960 to -800.
		/// </summary>
		private void CheckInitialPositionCompromised()
		{
            var headPrefab = Prefabs.First();

		    var expectedPosition = IsVertical ? ItemHeight/2f : ItemWidth/2f;

		    var displacement = OrientedPosition(GetContentDisplacement());
            
		    var headPosition = OrientedPosition(headPrefab.transform.localPosition);
		    var expectedHeadPosition = OrientedPosition(_firstItemPosition) + displacement;

		    var fora = headPosition > expectedHeadPosition + expectedPosition || headPosition < expectedHeadPosition - expectedPosition;

            if (!fora)
            {
                return;
            }

			for (var i = 0; i < Prefabs.Count; i++)
			{
				var prefab = Prefabs[i];

				var newPosition = _firstItemPosition;

				var newOffset = IsVertical ? ItemHeight * i : ItemWidth * i;
			    var negativeExpectedPosition = ScrollVelocitySign ? -expectedPosition : expectedPosition;
				if (IsVertical)
				{
				    newPosition.y += newOffset + negativeExpectedPosition + displacement;
				}
				else
				{
				    newPosition.x += newOffset + negativeExpectedPosition + displacement;
				}				

				prefab.transform.localPosition = newPosition;
			}
		}

	    private Vector3 GetContentDisplacement()
	    {
            // Moving the content right by d gives -d, so item positions inside the content shift
            // left by d and keep the same on-screen pattern.
            var displacement = _originalContainerPosition - Content.localPosition;
	        return displacement;
	    }

	    /// <summary>
	    /// Places prefabs in list order one item apart from the first-item position plus the
	    /// displacement. It then aims at SelectedIndex. This runs after each rebind and after each
	    /// finished snap.
	    /// </summary>
	    private void SetInitialPosition()
		{
			for (var i = 0; i < Prefabs.Count; i++)
			{
				var prefab = Prefabs[i];

			    var newPosition = _firstItemPosition;

			    var displacement = GetContentDisplacement();

				if (IsVertical)
				{
				    var offset = ItemHeight * i;
					newPosition.y += offset + displacement.y;
				}
				else
				{
				    var offset = ItemWidth * i;
					newPosition.x += offset + displacement.x;
				}

				prefab.transform.localPosition = newPosition;
			}

            MoveToSelectedIndex();
		}

        /// <summary>
        /// The velocity thresholds are in units per step. A drift between 0.2 and 0.5 starts a
        /// snap. Below 0.2, an offset of more than 1 from the last target either jumps straight
        /// there when it is under 2.5 units, or starts a snap.
        /// </summary>
        private void PositionToClosest(Vector2 containerPosition)
        {
            float diference;

	        var isAlmostStopped = (ScrollVelocity < 0.5f && ScrollVelocity > 0.2f);
	        var hasStopped = ScrollVelocity < 0.2f;

            if (IsVertical)
            {
                diference = Math.Abs(Content.anchoredPosition.y - _closestPosition.y);
            }
            else
            {
                diference = Math.Abs(Content.anchoredPosition.x - _closestPosition.x);
            }


            if (!_isRepositioning && !IsScrollDragging)
            {
                if (isAlmostStopped)
                {
                    StartReposition(containerPosition);
                }
                else if(hasStopped && diference > 1f)
                {
                    // OriginalScrollVelocity is the ScrollRect's own inertia along the axis,
                    // separate from the measured per-step displacement.
                    if (OriginalScrollVelocity == 0 || ScrollVelocity != 0)
                    {
                        if (diference <2.5)
                        {
                            Content.anchoredPosition = _closestPosition;                        
                        }
                        else
                        {
                            StartReposition(containerPosition);
                        }                        
                    }
                    else
                    {
                        StartReposition(containerPosition);
                    }                                        
                }
            }

            if (_isRepositioning)
            {
                // Eases a fixed fraction of the remaining distance each step, so the content slows
                // as it approaches the target.
                Content.anchoredPosition = Vector3.Lerp(containerPosition, _closestPosition, RepositionSpeed * Time.deltaTime);

                var veloc = ScrollVelocity;
                // diference was measured before this step's Lerp. Arrival sets the exact position,
                // reads the prefab at the selection point and writes the selection fields
                // directly, so the setters do not start another move and PreviouslySelectedItem is
                // not updated.
                if (veloc < 0.2f && diference < 2f)
                {
                    _isRepositioning = false;
                    Content.anchoredPosition = _closestPosition;

                    var selectedTransform = GetSelectedObject();

                    if (selectedTransform != null)
                    {
                        _selectedPrefab = selectedTransform.gameObject;
                        _selectedItem = _selectedPrefab.GetComponent<Bindable>().DataContext;

                        _selectedIndex = IndexOfItem(_selectedItem);
                        // Raised on every finished snap that finds a prefab at the selection
                        // point, even when the selection is unchanged.
                        OnInfiniteScrollSelectionChanged();
                    }

                    SetInitialPosition();
                }
            }

            _isReset = false;
        }

        /// <summary>
        /// Tests prefab pivots in the content's parent space (local position plus
        /// Content.anchoredPosition) against a window one item wide and high that ends at
        /// _selectionPosition, with 0.1 of slack. If two prefabs fall inside, the loop stops at the
        /// second and returns it. It returns null when none match.
        /// </summary>
        private Transform GetSelectedObject()
	    {
            var selectionStartPosition = new Vector2(_selectionPosition.x - ItemWidth, _selectionPosition.y - ItemHeight);

	        Transform result = null;
	        bool foundEnd = false;
            // Busca o item atualmente na posição central do scroll.
            for (var i = 0; i < Prefabs.Count; i++)
            {
                var prefab = Prefabs[i];

                var prefabPosition = prefab.transform.localPosition;

                var prefabContentPosition = new Vector2(prefabPosition.x + Content.anchoredPosition.x,
                                                        prefabPosition.y + Content.anchoredPosition.y);

                if (prefabContentPosition.x <= _selectionPosition.x + 0.1f
                    && prefabContentPosition.x >= selectionStartPosition.x - 0.1f
                    && prefabContentPosition.y <= _selectionPosition.y + 0.1f
                    && prefabContentPosition.y >= selectionStartPosition.y - 0.1f)
                {
                    result = prefab.transform;

                    if (foundEnd)
                    {
                        break;
                    }

                    foundEnd = true;
                }
            }

	        return result;
	    }

	    /// <summary>
		/// Raises the Infinite scroll selection changed event.
		/// </summary>
		protected virtual void OnInfiniteScrollSelectionChanged()
		{
			var handler = InfiniteScrollSelectionChanged;

			if (handler != null)
			{
				handler(this, new InfiniteScrollSelectionChangedEventArgs(SelectedItem, SelectedIndex));
			}
		}

        /// <summary>
        /// Also stops the ScrollRect's inertia, so it does not fight the Lerp.
        /// </summary>
        private void StartReposition(Vector2 containerPosition)
        {
            _closestPosition = CalculateClosestPosition(containerPosition);
            
			_isRepositioning = true;
			
		    Scroll.StopMovement();
        }

        /// <summary>
        /// Rounds to the nearest multiple of the item size, with exact halves going toward zero.
        /// With width 160: 250 gives 320, 200 gives 160, 240 gives 160 and -250 gives -320. C# %
        /// keeps the sign of the dividend, which makes negative positions work.
        /// </summary>
        private Vector2 CalculateClosestPosition(Vector2 containerPosition)
        {
			float item;
			float aux;
			float closest;
			var closestPosition = containerPosition;

            if (IsVertical)
            {
				item = containerPosition.y % ItemHeight;
				aux = containerPosition.y - item;
				closest = containerPosition.y > 0 ? aux + ItemHeight : aux - ItemHeight;
                closestPosition.y = (Math.Abs(containerPosition.y) - ItemHeight/2f) > Math.Abs(aux) ? closest : aux;
			}
            else
            {
				item = containerPosition.x % ItemWidth;
				aux = containerPosition.x - item;
				closest = containerPosition.x > 0 ? aux + ItemWidth : aux - ItemWidth;
				closestPosition.x = (Math.Abs(containerPosition.x) - ItemWidth/2f) > Math.Abs(aux) ? closest : aux;
			}

			return closestPosition;
        }

	    /// <summary>
	    /// If the previous x was 100 and the current x is 94, the raw value is -6, the speed 6 and
	    /// the sign false. It counts as moving because 6 &gt; 2.5.
	    /// </summary>
	    private void GetVelocityData(Vector2 currPos)
	    {
	        XVelocityRaw = currPos.x - _prevPosition.x;
	        YVelocityRaw = currPos.y - _prevPosition.y;

	        XVelocity = Mathf.Abs(XVelocityRaw);
	        YVelocity = Mathf.Abs(YVelocityRaw);

	        XVelocitySign = XVelocityRaw > 0;
	        YVelocitySign = YVelocityRaw > 0;

	        IsScrollMoving = (XVelocity > ScrollMoveSensivity || YVelocity > ScrollMoveSensivity);
            
	        _prevPosition = currPos;
	    }

		private float OrientedPosition(Vector2 v2)
		{
			return IsVertical ? v2.y : v2.x;
		}

		private float OrientedPosition(Vector3 v3)
		{
			return IsVertical ? v3.y : v3.x;
		}

		#endregion

		#region Unity Methods
		/// <summary>
		/// The ScrollRect's velocity along the active axis, as opposed to ScrollVelocity, which is
		/// the measured displacement per step.
		/// </summary>
		public float OriginalScrollVelocity
		{
			get
			{
				return  OrientedPosition(Scroll.velocity);
			}
		}

        public float ScrollVelocity
        {
			get
			{
				return IsVertical ? YVelocity : XVelocity;
			}
        }

        public float ScrollVelocityRaw
        {
			get
			{
				return IsVertical ? YVelocityRaw : XVelocityRaw;
			}
        }

        public bool ScrollVelocitySign
        {
			get
			{
				return IsVertical ? YVelocitySign : XVelocitySign;
			}
        }
		public void Awake()
		{
            Init();
		}

	    /// <summary>
	    /// Runs once: later calls return at once. It captures the control size and the original
	    /// content position, and sets Unrestricted movement so the content can travel indefinitely
	    /// without being clamped back.
	    /// </summary>
	    private void Init()
	    {
	        if (_isInitialized)
	        {
	            return;
	        }

            if (Items == null)
            {
               Items = new List<object>(); 
            }

            if (Prefabs == null)
            {
                Prefabs = new List<GameObject>();                
            }


            var rect = GetComponent<RectTransform>();
            Scroll = GetComponent<ScrollRect>();
            Scroll.movementType = ScrollRect.MovementType.Unrestricted;

            ControlWidth = rect.rect.width;
            ControlHeight = rect.rect.height;

            ControlXCenter = ControlWidth / 2;
            ControlYCenter = ControlHeight / 2;

            _originalContainerPosition = Content.localPosition;
	        _isInitialized = true;
	    }

        private GameObject _selectedPrefab;

        /// <summary>
        /// Gets or sets the selected prefab.
        /// </summary>
        public GameObject SelectedPrefab{
            get { return _selectedPrefab;}
            // Null or the same prefab is ignored. Otherwise the prefab's bound item becomes
            // SelectedItem, which updates SelectedIndex and sets a snap target.
            set
            {
                if (value == null || _selectedPrefab == value)
                {                                       
                   return; 
                }

                _selectedPrefab = value;
                var bindable = value.GetComponent<Bindable>();
                SelectedItem = bindable.DataContext;
            }
        }

	    /// <summary>
	    /// Only the SelectedItem setter updates it.
	    /// </summary>
	    public object PreviouslySelectedItem { get; set; }

	    private object _selectedItem;
        
		public object SelectedItem {
			get { return _selectedItem; }
            set
            {
				// == on object compares references, so an equal but distinct instance is treated
				// as a new selection.
				if (value == null || _selectedItem == value)
				{					
					return;
				}

                PreviouslySelectedItem = _selectedItem;
                _selectedItem = value;
                SelectedIndex = IndexOfItem(value);
            }
        }

        private int _selectedIndex;

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                // Setting the same index again still recomputes the target while the content is
                // moving, so a fling can be redirected to the current selection.
                if (_selectedIndex == value && !IsScrollMoving)
                {
                    return;
                }

                _selectedIndex = value;

                MoveToSelectedIndex();
            }
        }

		
        /// <summary>
        /// The order matters: velocity first, because OrderItems reads its sign and
        /// PositionToClosest reads its magnitude. It does nothing until a non-empty source has been
        /// bound.
        /// </summary>
        public void FixedUpdate()
		{		    
            if (Content == null || !Prefabs.Any())
            {
                return;
            }

			var position = Content.anchoredPosition;

			GetVelocityData(position);
			OrderItems(position);
			PositionToClosest(position);
		}
		#endregion

	}

    public delegate void InfiniteScrollSelectionChangedHandler(object sender, InfiniteScrollSelectionChangedEventArgs eventArgs);

    /// <summary>
    /// ItemIndex is in display order, so it is inverted when InvertOrder is set.
    /// </summary>
    public class InfiniteScrollSelectionChangedEventArgs : EventArgs
    {
        public InfiniteScrollSelectionChangedEventArgs(object item, int itemIndex)
        {
            Item = item;
            ItemIndex = itemIndex;

        }
        public object Item { get; private set; }
        public int ItemIndex { get; private set; }
    }


    /// <summary>
    /// Base class for item prefabs. When EnableItemClickBehaviour is set, pointer down and up call
    /// ItemClicked and ItemClickedUp by name through SendMessageUpwards. The InfiniteScroll must
    /// therefore be on this object or one of its ancestors.
    /// </summary>
    public abstract class InfiniteScrollItem<T> : Bindable<T>,
													IPointerDownHandler, IPointerUpHandler
	{
		#region Clickable Items

        public bool EnableItemClickBehaviour;


		public void OnPointerDown(PointerEventData eventData)
		{
			if (EnableItemClickBehaviour)
			{
				SendMessageUpwards("ItemClicked", this);
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (EnableItemClickBehaviour)
			{
				SendMessageUpwards("ItemClickedUp", this);
			}
		}
		#endregion
	}
}
