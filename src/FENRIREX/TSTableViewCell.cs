using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace FENRIREX
{
	[PropertyReferenceDrawer (PropertyReferenceDrawerAttribute.DisplayMode.FENRIREXMode)]
	public class TSTableViewCell : MonoBehaviour, ISelectHandler
	{
		public bool OnSelectEnabled = true;

		[Header ("Table View Cell")]
		public string cellIdentifier = string.Empty;
		
		public int CellIndex
		{
			get { return cellIndex; }
			set { cellIndex = value; }
		}
		int cellIndex;

		public string CellIdentifier
		{
			// Falls back to the type name, so cells of one type without an identifier share one
			// pool.
			get {	if ( !string.IsNullOrEmpty (cellIdentifier) ) return cellIdentifier; else return this.GetType().ToString(); }
		}

		public bool Selected
		{
			get { return isSelected; }
			set { isSelected = value; }
		}
		bool isSelected = false;

		// Fetch RectTransform
		public RectTransform CellRectTransform
		{
			get { if (cellRectTransform == null) cellRectTransform = GetComponent<RectTransform> (); return cellRectTransform; }
		}
		RectTransform cellRectTransform = null;

		// Fetch Unity Selectable
		public Button SelectionButton
		{
			get { if (button == null) button = GetComponent<Button> (); return button; }
		}
		Button button = null;

		// Internal reference to parent TableView
		public TSTableView ParentTableView
		{
			get { if (parentTableView == null) parentTableView = GetComponentInParent<TSTableView> (); return parentTableView; }
		}
		TSTableView parentTableView = null;

		// Automatically connect OnClick on Button to internal SelectRow method
		public virtual void Start ()
		{
			// Listener is added once per cell instance; pooled cells are reused, not restarted, so
			// it is not added again.
			SelectionButton.onClick.AddListener (SelectCell);
		}

		/// <summary>
		/// Index comes from the table's live-cell list; -1 if this cell is pooled, which SelectCell
		/// rejects.
		/// </summary>
		internal void SelectCell ()
		{
			// inform tableview that we'd like to select this cell
			int indexForCell = ParentTableView.GetIndexForCell( this );
			CellIndex = indexForCell;
			ParentTableView.SelectCell ( indexForCell );
		}
		public virtual void OnCellSelect(){}

		internal void DeselectCell ()
		{
			// inform tableview that we'd like to deselect this cell
			int indexForCell = ParentTableView.GetIndexForCell( this );
			ParentTableView.DeselectCell ( indexForCell );
		}
		public virtual void OnCellDeselect(){}

		// OnSelect method - automatically emitted from built in Unity Selectable when this cell is OnSelect:ed.
		public void OnSelect (BaseEventData eventData)
		{
            if ( ! OnSelectEnabled ) return;
            // Ignores select events raised in the editor outside play mode.
            if ( Application.isEditor && ! Application.isPlaying ) return; // Fix for select cause odd select of scroll: cull OnEnable in editor
			// Only reacts when this cell's own GameObject is the selected object in the event.
			if ( eventData.selectedObject == this.gameObject )
				ParentTableView.OnCellSelected ( this );
		}

		public void OnDeselect (BaseEventData eventData)
		{
		}
	}
}
