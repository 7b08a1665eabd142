using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using FENRIREX;

namespace FENRIREX
{
	/// <summary>
	/// Virtualised list: only rows whose position passes IsPositionInView have a live cell; all
	/// other rows exist only as entries in allCellPositions.
	/// </summary>
	public class TSTableView : MonoBehaviour
	{
		#region Public Properties
		public RectTransform TableViewRect
		{
			get { if (tableViewRect == null) tableViewRect = GetComponent<RectTransform> (); return tableViewRect; }
		}
		RectTransform tableViewRect = null;

		[SerializeField]
		[Tooltip ("Unity Scroll View object")]
		public ScrollRect scrollRect = null;

		[SerializeField]
		[Tooltip ("Cells will be created as childs of this gameObject")]
		public RectTransform cellContainer = null;
		
		[ReadOnly]
		[SerializeField]
		[Tooltip ("NOT SUPPORTED FOR UGUI. Can multiple cells be selected at the same time?")]
		bool allowMultipleSelection = false;
		
		[SerializeField]
		[Tooltip ("Padding between cells")]
		Vector3 cellSpacing = Vector3.zero;
		
		[SerializeField]
		bool useInfiniteList = false;

		[SerializeField]
		bool moveCellToCenter = false;

		[SerializeField]
		RectTransform centerRect = null;
		#endregion		

		RectTransform ScrollRectTransform
		{
			get { if (scrollRectTransform == null) scrollRectTransform = scrollRect.GetComponent<RectTransform> (); return scrollRectTransform; }
		}
		RectTransform scrollRectTransform = null;

		// Connect your handler to this TableView
		public TSTableViewHandler TableViewHandler
		{
			get { return tableViewHandler; }
			set { tableViewHandler = value; }
		}

		// assign this if you want keyboard navigation
		public TSTableViewNavigation Navigation
		{
			get { if (navigation == null) navigation = GetComponent<TSTableViewNavigation> (); return navigation; }
		}

		TSTableViewHandler tableViewHandler = null;
		TSTableViewNavigation navigation = null;

		/// <summary>
		/// Pool of inactive cells keyed by CellIdentifier, so a row can only reuse a cell built
		/// from a prefab with the same identifier.
		/// </summary>
		Dictionary<string, List<TSTableViewCell>> cellQueue = new Dictionary<string, List<TSTableViewCell>>();
		/// <summary>
		/// Maps row index to live cell; at most one entry per index is expected, as GetCellAtIndex
		/// returns the first match.
		/// </summary>
		List<ActiveCellContainer> activeCells = new List<ActiveCellContainer>();
		/// <summary>
		/// Content-space position of every row, indexed by row; its Count is the row count used to
		/// range-check selection and visibility.
		/// </summary>
		List<Vector3> allCellPositions = new List<Vector3>();

		List<int> selectedCells = new List<int>();
		public List<int> SelectedCellIndices
		{
			get { return new List<int> (selectedCells); }
		}

		public int SelectedCellIndex
		{
			get { if (selectedCells.Count > 0) return selectedCells[0]; else return -1; }
		}
		
		public event System.Action OnVisibleCellsChanged = delegate {};

		/// <summary>
		/// Rebuilds everything from the handler: pools all live cells, clears selection, lays rows
		/// out from zero and resets scroll and content position.
		/// </summary>
		public void ReloadData ()
		{
			if ( tableViewHandler == null )
			{
				FENRIREXDebug.LogWarning ("TSTableView::ReloadData called without TableViewHandler!", this);
				return;
			}

			// Calculate real cell container size
			Vector2 cellContainerSize = Vector2.zero;
			Vector3 newCellPosition = Vector3.zero;
			ScrollRectDirection svDirection = ScrollRectUtil.GetDirection (scrollRect);
			
			// Deselected while the old rows still stand, so the handler gets its deselect callbacks.
			DeselectAllCells();
			allCellPositions.Clear();
			infiniteOffset = Vector3.zero;
			
			// First we deque our current cells
			List<TSTableViewCell> allCells = new List<TSTableViewCell>( activeCells.Count );
			for ( int i = 0; i < activeCells.Count; i++ )
				allCells.Add( activeCells[i].cell );
			foreach ( var cell in allCells )
			{
				EnqueueCell ( cell );
			}
			
			// Load all cells
			uint LENGTH = tableViewHandler.GetNumberOfRows( this );
			for ( int i = 0; i < LENGTH; i++ )
			{
				Vector2 indexSizeDelta = tableViewHandler.GetSizeForRowAtIndex( this, i );
				// Visibility is tested before the position is advanced, so row i is placed at the
				// running offset of rows 0..i-1 plus spacing.
				if ( IsPositionInView (newCellPosition, i) )
				{
					LoadCellForIndex ( i, newCellPosition );
				}
				
				allCellPositions.Add( newCellPosition );
				// Only pure Vertical or Horizontal layouts advance the position; any other
				// direction leaves every row at zero and the content size at zero.
				if ( svDirection == ScrollRectDirection.Vertical )
				{
					// Vertical scrollview
					newCellPosition -= new Vector3(0, indexSizeDelta.y, 0) + cellSpacing;
					// Make sure to set width of content after each cell is positioned
					cellContainerSize = new Vector2 (indexSizeDelta.x, cellContainerSize.y + indexSizeDelta.y);
				}
				else if ( svDirection == ScrollRectDirection.Horizontal )
				{
					// Horizontal scrollview
					newCellPosition += new Vector3( indexSizeDelta.x, 0, 0) + cellSpacing;
					// Make sure to set width of content after each cell is positioned
					cellContainerSize = new Vector2 (cellContainerSize.x + indexSizeDelta.x, indexSizeDelta.y);
				}
			}
			
			// Upade scroll view position
			if ( svDirection == ScrollRectDirection.Vertical || svDirection == ScrollRectDirection.Both )
				scrollRect.verticalNormalizedPosition = 1;
			if (svDirection == ScrollRectDirection.Horizontal || svDirection == ScrollRectDirection.Both)
				scrollRect.horizontalNormalizedPosition = 0;
			
			// Seeds the Update change check; it is read from the scroll rect's transform here but
			// compared against the content's transform in Update.
			oldPosition = scrollRect.transform.localPosition;
			
			// Size our content
			UpdateRectSize (cellContainer, cellContainerSize);
			cellContainer.localPosition = Vector2.zero;
		}

		public int GetIndexForCell( TSTableViewCell cell )
		{
			for ( int i = 0; i < activeCells.Count; i++ )
			{
				if ( activeCells[i].cell == cell )
					return activeCells[i].index;
			}
			return -1;
		}

		void LoadCellForIndex ( int index, Vector3 cellPosition )
		{
			// Create new 
			TSTableViewCell newCell = tableViewHandler.GetCellForRowAtIndex ( this, index );
			if ( newCell == null )
			{
				FENRIREXDebug.LogError ("TSTableView::" + "ReloadData received null for CellForRowAtIndex, for index " + index, this);
				return;
			}
			
			newCell.gameObject.SetActive ( true );
			
			// Get size for our new cell
			Vector2 newSizeDelta = tableViewHandler.GetSizeForRowAtIndex ( this, index );
			
			// Position our new cell
			// Create new cell, and set position
			newCell.transform.localPosition = cellPosition;
			
			// Set selection state
			newCell.Selected = selectedCells.Contains (index);

			// Size cell new cell accordingly
			UpdateRectSize ( newCell.CellRectTransform, newSizeDelta );

			if ( !UGUIUtil.IsSelected ( newCell.gameObject ) && selectedCells.Contains( index ) )
				UGUIUtil.SetSelectedGameObject ( newCell.gameObject );

			// Add to list of current cells
			activeCells.Add ( new ActiveCellContainer() { index = index, cell = newCell } );
		}

		/// <summary>
		/// sizeDelta means absolute size only on non-stretched axes; on a stretched axis it is an
		/// offset from the anchors, so zero makes the rect fill them.
		/// </summary>
		void UpdateRectSize ( RectTransform rect, Vector2 newSize )
		{
			// If anchors not stretched
			if ( rect.anchorMin.Equals (rect.anchorMax) )
			{
				rect.sizeDelta = newSize;
			}
			else
			{
				Vector2 finalSize = newSize;
				if ( ! rect.anchorMin.x.Equals ( rect.anchorMax.x ) )
					finalSize.x = 0;
				if ( ! rect.anchorMin.y.Equals ( rect.anchorMax.y ) )
					finalSize.y = 0;
				
				rect.sizeDelta = finalSize;
			}
		}

		/// <summary>
		/// Position is in the scroll rect's local space with the top-left at origin and y growing
		/// downward as negative values.
		/// </summary>
		bool IsPositionInView ( Vector3 position, int index )
		{
			Vector2 cellSize = tableViewHandler.GetSizeForRowAtIndex (this, index);
			// Extends the window beyond the viewport so rows are loaded before they scroll in;
			// e.g. for 50-high rows in a 300-high view, y from 100 down to -400 counts as visible.
			float margin = 2f;
		
			float xMin = 0;
			float xMax = ScrollRectTransform.rect.width;
			float yMax = 0;
			float yMin = -ScrollRectTransform.rect.height;
			
			ScrollRectDirection direction = ScrollRectUtil.GetDirection ( scrollRect );
			if ( direction == ScrollRectDirection.Vertical )
			{
				yMax = cellSize.y * margin; 
				yMin = -ScrollRectTransform.rect.height - cellSize.y * margin;
			}
			else if ( direction == ScrollRectDirection.Horizontal )
			{
				// Horizontal padding is doubled again, so a 60-wide row gives a window from -240
				// to width+240.
				xMin = 2f * -cellSize.x * margin; 
				xMax = ScrollRectTransform.rect.width + 2f * cellSize.x * margin;
			}
			
			return ( position.x >= xMin && position.x < xMax ) && ( position.y <= yMax && position.y > yMin );
		}

		/// <summary>
		/// Returns a pooled cell when one exists, otherwise instantiates the prefab under
		/// cellContainer with a reset local transform.
		/// </summary>
		public TSTableViewCell DequeueCellWithPrefab ( TSTableViewCell cellPrefab, int index )
		{
			// Check if queue contains valid cells
			string cellIdentifier = cellPrefab.CellIdentifier;
			if ( !cellQueue.ContainsKey(cellIdentifier) || cellQueue[cellIdentifier].Count == 0 )
			{
				// The queue entry is created here so EnqueueCell later finds it.
				if ( !cellQueue.ContainsKey( cellIdentifier )) cellQueue.Add (cellPrefab.CellIdentifier, new List<TSTableViewCell>());

				// Queue for this cell type is empty. Instantiate and return new cell
				var newCell = GameObject.Instantiate (cellPrefab);
				newCell.transform.SetParent (cellContainer);
				newCell.transform.localPosition = Vector3.zero;
				newCell.transform.localRotation = Quaternion.identity;
				newCell.transform.localScale = Vector3.one;
				newCell.CellIndex = index;
				return newCell;
			}
			else
			{
				// Queue is not empty. Dequeu and return cell
				TSTableViewCell cell = cellQueue[cellIdentifier][0];
				cellQueue[cellIdentifier].RemoveAt( 0 );
				cell.CellIndex = index;
				return cell;
			}			
		}

		/// <summary>
		/// Generic variant with the same pooling rule; a pooled cell of a different type but the
		/// same identifier is left in the pool and a new cell is made.
		/// </summary>
		public T DequeueCellWithPrefab< T >(T cellPrefab, int index) where T : TSTableViewCell
		{
			string cellIdentifier = cellPrefab.CellIdentifier;
			if ( cellQueue.ContainsKey( cellIdentifier ) && cellQueue[cellIdentifier].Count != 0 && cellQueue[cellIdentifier][ 0 ] is T )
			{
				T cell = cellQueue[cellIdentifier][ 0 ] as T;
				cellQueue[cellIdentifier].RemoveAt( 0 );
				cell.CellIndex = index;
				return cell;
			}
			else
			{
				// Queue for this cell type is empty. Instantiate and return new cell
				var newCell = GameObject.Instantiate (cellPrefab);
				newCell.transform.SetParent (cellContainer);
				newCell.transform.localPosition = Vector3.zero;
				newCell.transform.localRotation = Quaternion.identity;
				newCell.transform.localScale = Vector3.one;
				newCell.CellIndex = index;
				return newCell;
			}			
		}
		
		/// <summary>
		/// Infinite mode: asks the handler to move its last data item to the front, then shifts the
		/// layout origin back one row step so the visible content stays in place.
		/// </summary>
		void ReorderLastToFirst ()
		{
			int sourceIndex = 0; // First index
			int destinationIndex = allCellPositions.Count - 1; // Last index
			tableViewHandler.InfiniteListReorderIndex ( this, destinationIndex, sourceIndex );
			
			// Alter current offset, to compensate for new index order			
			infiniteOffset -= (allCellPositions[1] - allCellPositions[0]); // Move 1 spot less than cellpos delta. Orientation agnostic.
			
			// Move one cell from first to last: remove active cells, and re-calculate cell positions and load las cell
			while ( activeCells.Count > 0 ) EnqueueCell ( activeCells[0].cell );
			
			Vector3 newPosition = infiniteOffset;
			ScrollRectDirection svDirection = ScrollRectUtil.GetDirection (scrollRect);
			
			allCellPositions.Clear();
			uint LENGTH = tableViewHandler.GetNumberOfRows( this );
			for ( int i = 0; i < LENGTH; i++ )
			{
				// Load cell and save poisition
				if ( IsPositionInView (newPosition, i) )
				{
					LoadCellForIndex ( i, newPosition );
				}
				
				Vector2 indexSizeDelta = tableViewHandler.GetSizeForRowAtIndex( this, i );
				allCellPositions.Add( newPosition );
				if ( svDirection == ScrollRectDirection.Vertical )
				{
					// Vertical scrollview
					newPosition -= new Vector3(0, indexSizeDelta.y, 0) + cellSpacing;
				}
				else if ( svDirection == ScrollRectDirection.Horizontal )
				{
					// Horizontal scrollview
					newPosition += new Vector3( indexSizeDelta.x, 0, 0) + cellSpacing;
				}
			}
		}
		
		/// <summary>
		/// Mirror of ReorderLastToFirst: moves the first data item to the end and shifts the origin
		/// forward one row step.
		/// </summary>
		void ReorderFirstToLast ()
		{
			int sourceIndex = 0; // First index
			int destinationIndex = allCellPositions.Count - 1; // Last index
			tableViewHandler.InfiniteListReorderIndex ( this, sourceIndex, destinationIndex );

			// Alter current offset, to compensate for new index order			
			infiniteOffset += (allCellPositions[1] - allCellPositions[0]); // Move 1 spot less than cellpos delta. Orientation agnostic.

			// Move one cell from first to last: remove active cells, and re-calculate cell positions and load las cell
			while ( activeCells.Count > 0 ) EnqueueCell ( activeCells[0].cell );
			
			Vector3 newPosition = infiniteOffset;
			ScrollRectDirection svDirection = ScrollRectUtil.GetDirection (scrollRect);
			
			allCellPositions.Clear();
			uint LENGTH = tableViewHandler.GetNumberOfRows( this );
			for ( int i = 0; i < LENGTH; i++ )
			{
				// Load cell and save poisition
				if ( IsPositionInView (newPosition, i) )
				{
					LoadCellForIndex ( i, newPosition );
				}

				Vector2 indexSizeDelta = tableViewHandler.GetSizeForRowAtIndex( this, i );
				allCellPositions.Add( newPosition );
				if ( svDirection == ScrollRectDirection.Vertical )
				{
					// Vertical scrollview
					newPosition -= new Vector3(0, indexSizeDelta.y, 0) + cellSpacing;
				}
				else if ( svDirection == ScrollRectDirection.Horizontal )
				{
					// Horizontal scrollview
					newPosition += new Vector3( indexSizeDelta.x, 0, 0) + cellSpacing;
				}
			}
		}

		Vector3 infiniteOffset = Vector3.zero;
		Vector3 oldPosition = Vector3.zero;
		int latestSelectedCellIndex = -1;

		void Update()
		{
			// Skips all work while the content has not moved since the last frame.
			if ( (cellContainer.transform.localPosition - oldPosition).sqrMagnitude == 0 ) return; // only run updates if we have new position

			if ( useInfiniteList )
			{
				// USE INFINITE MODE
				// 1. Calculate content pos
				Vector2 contentPosition = cellContainer.transform.localPosition;
				// 2. Calculate content size
				Vector2 contentSize = new Vector2( cellContainer.rect.width, cellContainer.rect.height );
				// 3. Calculate visible size
				Vector2 visibleSize = new Vector2( scrollRectTransform.rect.width, scrollRectTransform.rect.height );
				// 4. Determine scrollview orientation
				ScrollRectDirection direction = ScrollRectUtil.GetDirection (scrollRect);
	
				// Wrapping checks compare content position plus the accumulated infiniteOffset
				// against the content edges, rotating one row per frame at most per direction.
				if ( direction == ScrollRectDirection.Horizontal )
				{
					// View is scrolled past Xmin : Rotate last cell to first
					if ( contentPosition.x + infiniteOffset.x > 0 ) ReorderLastToFirst ();
					// If content Xmax is within visible width : Rotate first cell to last
					if ( contentPosition.x < visibleSize.x - contentSize.x - infiniteOffset.x ) ReorderFirstToLast ();
				}
				else if ( direction == ScrollRectDirection.Vertical )
				{
					// View is scrolled past Ymin : Rotate last cell to first
					if ( contentPosition.y + infiniteOffset.y < 0 ) ReorderLastToFirst ();
					// If content Ymax is within visible height : Rotate first cell to last
					if ( contentPosition.y > -(visibleSize.y - contentSize.y) - infiniteOffset.y ) ReorderFirstToLast ();
				}
			}

			// Update visible cells
			bool didChange = false;
			// Reconciles live cells with the padded view window: pools rows that left it and loads
			// rows that entered it.
			for ( int i = 0; i < allCellPositions.Count; i++ )
			{
				// Converts content-space row positions to scroll-rect space for IsPositionInView.
				Vector3 globalCellPosition = allCellPositions[i] + cellContainer.transform.localPosition;
				bool shouldBeActive = IsPositionInView ( globalCellPosition, i );
				TSTableViewCell cell = GetCellAtIndex (i);
				if ( shouldBeActive == false && cell != null )
				{
					EnqueueCell (cell);
					didChange = true;
				}
				
				if ( shouldBeActive == true && cell == null )
				{
					LoadCellForIndex ( i, allCellPositions[i] );
					didChange = true;
				}
			}

			if ( didChange )
			{
				if ( OnVisibleCellsChanged != null ) OnVisibleCellsChanged ();
			}

			oldPosition = cellContainer.transform.localPosition;
		}

		/// <summary>
		/// Removes the cell from activeCells, pools it under its identifier and deactivates it;
		/// pooling a cell not in activeCells still adds it to the queue.
		/// </summary>
		void EnqueueCell ( TSTableViewCell cell )
		{
			// Find and remove cell from activeCells
			for ( int i = 0; i < activeCells.Count; i++ )
			{
				if ( activeCells[i].cell == cell )
				{
					activeCells.RemoveAt( i );
					break;
				}
			}			

			// Find reuse queue, add cell
			if ( !cellQueue.ContainsKey( cell.CellIdentifier ) ) cellQueue.Add( cell.CellIdentifier, new List<TSTableViewCell>() );
			cellQueue[cell.CellIdentifier].Add ( cell );
			cell.gameObject.SetActive(false);
		}
		#region Selection
		public List<int> GetSelectedCellIndices ()
		{
			return new List<int> (selectedCells);
		}

		/// <summary>
		/// Returns false for an out-of-range index; Will/DidSelect are only raised when the index
		/// was not already selected.
		/// </summary>
		public bool SelectCell( int index )
		{
			if ( index < 0 || index >= allCellPositions.Count )
				return false;

			// allowMultipleSelection is read-only in the inspector, so single selection always
			// clears the previous one before selecting.
			if ( !allowMultipleSelection )
				DeselectAllCells();
			
			if ( !selectedCells.Contains( index ) )
			{
				tableViewHandler.WillSelectCellAtIndex (this, index);
				selectedCells.Add( index );
				
				TSTableViewCell cell = GetCellAtIndex (index);
				if ( cell != null )
				{
					cell.Selected = true;
					cell.OnCellSelect ();
				}
				
				tableViewHandler.DidSelectCellAtIndex (this, index);
			}
			else if (allowMultipleSelection)
			{
				// If we're trying to select an already selected cell, and multiple cells are allowed - Deselect the cell instead.
				DeselectCell (index);
			}

			return true;
		}

		/// <summary>
		/// Iterates a copy because DeselectCell removes from selectedCells.
		/// </summary>
		public void DeselectAllCells()
		{
			List<int> selectedCellCopy = new List<int>( selectedCells );
			foreach ( var cellIndex in selectedCellCopy )
			{
				DeselectCell (cellIndex);
			}
			selectedCells.Clear();
		}

		public void DeselectCell ( int index )
		{
			if ( index < 0 || index >= allCellPositions.Count )
				return;

			if ( selectedCells.Contains (index) )
			{
				tableViewHandler.WillDeselectCellAtIndex (this, index);
				selectedCells.Remove( index );
				
				TSTableViewCell cell = GetCellAtIndex (index);
				if ( cell != null )
				{
					cell.Selected = false;
					cell.OnCellDeselect ();
				}
				
				tableViewHandler.DidDeselectCellAtIndex (this, index);
			}
		}

		/// <summary>
		/// Visible means the row's rect lies fully inside the viewport, not partly; the y axis is
		/// flipped to make the Rect test work with downward rows.
		/// </summary>
		public bool IsCellVisible ( int index )
		{
			if ( index >= allCellPositions.Count )
				return false;

			// The content's position is already in the scroll rect's space.
			Vector3 localPosition = cellContainer.localPosition;
			Rect containerRect = new Rect (-localPosition.x, localPosition.y, ScrollRectTransform.rect.width, ScrollRectTransform.rect.height);

			Vector3 cellPosition = allCellPositions[index];
			Vector2 cellSize = tableViewHandler.GetSizeForRowAtIndex (this, index);
			Rect cellRect = new Rect (cellPosition.x, -cellPosition.y, cellSize.x, cellSize.y);

			RectContainResult result = containerRect.Contains (cellRect);

			return result == RectContainResult.Inside;
		}

		public TSTableViewCell GetCellAtIndex (int index)
		{
			for (int i = 0; i < activeCells.Count; i++)
			{
				if ( activeCells[i].index == index ) return activeCells[i].cell;
			}
			return null;
		}
		
		public T GetCellAtIndex<T>( int index ) where T : TSTableViewCell
		{
			for ( int i = 0; i < activeCells.Count; i++ )
			{
				if ( activeCells[i].index == index ) return (T)activeCells[i].cell;
			}
			return null;
		}
		#endregion

		/// <summary>
		/// In centre mode always recentres; otherwise scrolls only when the row is not fully
		/// visible and differs from the last selected one.
		/// </summary>
		public void EnsureCellIsVisible ( int index )
		{
			if ( index >= allCellPositions.Count )
				return;

			if ( moveCellToCenter )
			{
				MoveCellToCenter ( index );
				return;
			}

			if ( IsCellVisible (index) ) return;
			if ( activeCells.Count == 0 ) return;
			if ( index == latestSelectedCellIndex ) return;
			
			Vector3 newCellPos = cellContainer.localPosition;
			Vector3 indexCellPos = allCellPositions[index];
			Vector2 indexCellSize = tableViewHandler.GetSizeForRowAtIndex (this, index);
			Vector2 scrollRectSize = ScrollRectTransform.rect.size;
			
			// Rows after the previous selection are aligned to the viewport's bottom or right
			// edge, earlier rows to the top or left edge.
			bool newSelectionIsBelow = index > latestSelectedCellIndex;
			
			ScrollRectDirection direction = ScrollRectUtil.GetDirection ( scrollRect );
			bool animateMovement = false;
			if ( direction == ScrollRectDirection.Vertical )
			{
				if (newSelectionIsBelow)
					newCellPos.y = - (scrollRectSize.y + indexCellPos.y - indexCellSize.y);
				else
					newCellPos.y = - indexCellPos.y;
				
				// Animation
				animateMovement = true;
				if ( animateMovement )
				{
					if ( animatedCellMoveRoutine != null )
						StopCoroutine ( animatedCellMoveRoutine );

					animatedCellMoveRoutine = StartCoroutine ( AnimatedCellMoveRoutine(newCellPos) );
				} else
					cellContainer.localPosition = newCellPos; // simple set new pos
			}
			else if ( direction == ScrollRectDirection.Horizontal )
			{
				if (newSelectionIsBelow)
					newCellPos.x = - (indexCellPos.x - scrollRectSize.x + indexCellSize.x);
				else
					newCellPos.x = - indexCellPos.x;
				
				// Animation
				animateMovement = true;
				if ( animateMovement )
				{
					if ( animatedCellMoveRoutine != null )
						StopCoroutine ( animatedCellMoveRoutine );

					animatedCellMoveRoutine = StartCoroutine ( AnimatedCellMoveRoutine (newCellPos) );
				}
				else
					cellContainer.localPosition = newCellPos;
			}
			else
			{
				FENRIREXDebug.Log ("TSTableView::EnsureCellIsVisible does not (yet) support custom movement. Only vertical OR horizontal is supported.", false);
			}
		}

		/// <summary>
		/// Only the horizontal direction moves anything; vertical tables are left where they are.
		/// </summary>
		public void MoveCellToCenter ( int index )
		{
			if ( !moveCellToCenter ) return;
			if ( activeCells.Count == 0 ) return;

			Vector3 newCellPos = cellContainer.localPosition;
			// No range check here; an index at or beyond the row count throws.
			Vector3 indexCellPos = allCellPositions[index];
			Vector2 indexCellSize = tableViewHandler.GetSizeForRowAtIndex (this, index);
			Vector2 scrollRectSize = ScrollRectTransform.rect.size;
			
			ScrollRectDirection direction = ScrollRectUtil.GetDirection ( scrollRect );
			bool animateMovement = false;
			if ( direction == ScrollRectDirection.Vertical )
			{
			}
			else if ( direction == ScrollRectDirection.Horizontal )
			{
				Vector3 globalCellPos = indexCellPos + cellContainer.localPosition;
				
				// Shifts the content so the row's centre lands on centerRect's x; both branches
				// compute the same target.
				bool fromBelow = globalCellPos.x > centerRect.localPosition.x;
				Vector3 localCellSizeAddon = new Vector3(indexCellSize.x/2, 0);
				if ( fromBelow ) // if index is after the dead center: move one up, else move one down
					newCellPos = cellContainer.localPosition - localCellSizeAddon - (globalCellPos - centerRect.localPosition);
				else
					newCellPos = cellContainer.localPosition - (globalCellPos - centerRect.localPosition) - localCellSizeAddon;

				// Animation
				animateMovement = true;
				if ( animateMovement )
				{
					if ( animatedCellMoveRoutine != null )
						StopCoroutine ( animatedCellMoveRoutine );

					animatedCellMoveRoutine = StartCoroutine ( AnimatedCellMoveRoutine (newCellPos) );
				}
				else
					cellContainer.localPosition = newCellPos;
			}
			else
			{
				FENRIREXDebug.Log ("TSTableView::EnsureCellIsVisible does not (yet) support custom movement. Only vertical OR horizontal is supported.", false);
			}
		}

		Coroutine animatedCellMoveRoutine = null;
		Vector3 animatedCellMoveStartingPos = Vector3.zero;
		bool isAnimatingCellMovement = false;
		/// <summary>
		/// Keeps the first starting point when a new animation interrupts one in progress, so the
		/// slerp always runs from where the first move began.
		/// </summary>
		IEnumerator AnimatedCellMoveRoutine ( Vector3 newCellPos )
		{
			if ( ! isAnimatingCellMovement )
				animatedCellMoveStartingPos = cellContainer.localPosition;
			isAnimatingCellMovement = true;

			// Disable cell movement by key, while animating
			var navigation = new UnityEngine.UI.Navigation ();
			navigation.mode = UnityEngine.UI.Navigation.Mode.None;
			// Keyboard navigation is disabled only on cells live at the start; cells loaded during
			// the move keep their own settings.
			for ( int i = 0; i < activeCells.Count; i++ )
				activeCells[i].cell.SelectionButton.navigation = navigation;

			float animationTime = 0.2f;
			float currentTime = 0;

			// Runs about 0.2 seconds at frame rate, then snaps to the exact target.
			while ( currentTime <= animationTime )
			{
				float slerpfactor = currentTime / animationTime;
				cellContainer.localPosition = Vector3.Slerp ( animatedCellMoveStartingPos, newCellPos, slerpfactor );
				currentTime += Time.deltaTime;
				yield return null;
			}
			
			// Make sure we're at end position
			cellContainer.localPosition = newCellPos;

			// Re-enable movement by key, after animation is done, also on cells pooled meanwhile
			isAnimatingCellMovement = false;
			navigation.mode = UnityEngine.UI.Navigation.Mode.Automatic;
			for ( int i = 0; i < activeCells.Count; i++ )
				activeCells[i].cell.SelectionButton.navigation = navigation;
			foreach ( var queue in cellQueue.Values )
				for ( int i = 0; i < queue.Count; i++ )
					queue[i].SelectionButton.navigation = navigation;
		}
		
		// INTERNAL DELEGATE METHOD for TSTableViewCell
		// Informs tableview that user intends to select this cell (TableView may ignore this)
		public void OnCellSelected ( TSTableViewCell newlySelectedCell )
		{
			if ( SelectedCellIndex == -1 )
			{
				SelectCell (0);
				return;
			}
			
			int newSelection = newlySelectedCell.CellIndex;
			ScrollRectDirection direction = ScrollRectUtil.GetDirection ( scrollRect );
			if ( direction == ScrollRectDirection.Vertical )
			{
				SelectCell (newSelection);
			}
			else if ( direction == ScrollRectDirection.Horizontal )
			{
				SelectCell (newSelection);
			}
			else
			{
				FENRIREXDebug.LogError ("NOT SUPPORTED");
			}
			
			EnsureCellIsVisible ( SelectedCellIndex );
			// Recorded after scrolling, so EnsureCellIsVisible compares against the previous
			// selection to pick the scroll direction.
			latestSelectedCellIndex = newSelection;
		}
		// END INTERNAL ============================================================================================
		
		class ActiveCellContainer
		{
			public int index;
			public TSTableViewCell cell;
		}

	}	
}
