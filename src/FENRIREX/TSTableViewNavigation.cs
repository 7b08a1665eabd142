using UnityEngine;

namespace FENRIREX 
{
	/// <summary>
	/// Navigation only works alongside a TSTableView on the same object; the property below relies
	/// on that.
	/// </summary>
	[RequireComponent(typeof(TSTableView))]
	public class TSTableViewNavigation : TSKeyNavigation 
	{
		public bool attemptToSelectOverridesWhenEmpty = true;

		private TSTableView tableView = null;
		public TSTableView TableView
		{
			get
			{
				// Looked up lazily so OnSelect works even if called before Awake-time caching.
				if (tableView == null)
					tableView = GetComponent<TSTableView>();
				return tableView;
			}
		}

		/// <summary>
		/// Ignores deselection; on selection picks the first row if none is chosen, then makes the
		/// selected cell current in the EventSystem and scrolls to it.
		/// </summary>
		public void OnSelect(bool selected)
		{
			if (false == selected) return;

			// With no rows and the flag set, nothing happens here, so focus is left to other
			// handlers.
			if (TableView.TableViewHandler.GetNumberOfRows(TableView) == 0 && attemptToSelectOverridesWhenEmpty)
			{
			}
			else
			{
				TSTableViewCell cell;
				if (TableView.SelectedCellIndex == -1)
				{
					// Stops if row 0 cannot be selected, so nothing below runs with index -1.
					if (false == TableView.SelectCell(0)) return;

					cell = TableView.GetCellAtIndex(TableView.SelectedCellIndex);
					if (cell != null)
					{
						UGUIUtil.SetSelectedGameObject(cell.gameObject); // Hook up the EventSystem with the selected cell
					}

					// Scrolling happens after the EventSystem hookup even when no cell object
					// exists yet.
					TableView.EnsureCellIsVisible(TableView.SelectedCellIndex);
				}
				else if (TableView.IsCellVisible(TableView.SelectedCellIndex))
				{
					// Visible, so select it
					cell = TableView.GetCellAtIndex(TableView.SelectedCellIndex);
					if (cell != null)
					{
						cell.Selected = true; // Select it internally
						UGUIUtil.SetSelectedGameObject(cell.gameObject); // Hook up the EventSystem with the selected cell
					}					
					else if (cell == null)
					{
						FENRIREXDebug.LogWarning("TSTableViewNavigation: Technically, this error shouldn't occur. But it might. So here's a debug message to inform you.", this);
						TableView.EnsureCellIsVisible(TableView.SelectedCellIndex);
					}
				}
				else
				{
					// The cell may be null while off screen, so only the scroll below is
					// guaranteed.
					cell = TableView.GetCellAtIndex(TableView.SelectedCellIndex);
					if (cell != null)
					{
                        cell.Selected = true; // Select it internally
                        UGUIUtil.SetSelectedGameObject(cell.gameObject); // Hook up the EventSystem with the selected cell
                    }

					// Not visible, so attempt to make it visible
					TableView.EnsureCellIsVisible(TableView.SelectedCellIndex);
				}
			}
		}
	}
}
