/*
 * Drives TSTableView through a scroll rect built in code, with RowHandler as its data source.
 * Build wires up the scroll rect, content container, table and handler. Each test then moves the
 * content, selects rows or calls table methods, and checks which cells exist, where they sit and
 * which handler callbacks ran. RowHandler's rows list stands for the data, so its order shows how
 * the infinite list reorders rows. LiveRows reads back the sorted row indices of active cells,
 * while the counts taken with GetComponentsInChildren(true) also include cells held back for
 * reuse.
 */
using System.Collections.Generic;
using System.Linq;
using FENRIREX;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace FENRIREX.Tests
{
	public class TableViewTests : SceneTest
	{
		/// <summary>
		/// Serves numbered rows of one size from a cell prefab, or, when it has a header prefab,
		/// every third row from that prefab and twice as high; records its callbacks.
		/// </summary>
		class RowHandler : TSTableViewHandler
		{
			/// <summary>
			/// The count of rows is the table's row count, and the reorder callback moves entries
			/// within it. calls records selection callbacks and reorders as strings, in call order.
			/// </summary>
			public List<int> rows = new List<int>();
			public List<string> calls = new List<string>();
			public TSTableViewCell cellPrefab, headerPrefab;

			/// <summary>
			/// Write-only access to defaultCellSize, which the layout assertions show ordinary rows
			/// taking from the base size method.
			/// </summary>
			public Vector2 CellSize { set { defaultCellSize = value; } }

			/// <summary>
			/// Rows 0, 3, 6 and so on are headers, but only when a header prefab is set.
			/// </summary>
			bool IsHeader(int index) { return headerPrefab != null && index % 3 == 0; }

			public override uint GetNumberOfRows(TSTableView tableView) { return (uint)rows.Count; }

			public override Vector2 GetSizeForRowAtIndex(TSTableView tableView, int index)
			{
				// A header keeps the default width and doubles the height, for example 300 by 80
				// in the vertical layout.
				return IsHeader(index) ? new Vector2(defaultCellSize.x, 2f * defaultCellSize.y) : base.GetSizeForRowAtIndex(tableView, index);
			}

			public override TSTableViewCell GetCellForRowAtIndex(TSTableView tableView, int index)
			{
				// Headers and ordinary rows dequeue from different prefabs, so the table must keep
				// their cells apart by identifier, as the reload test checks.
				if (IsHeader(index))
					return tableView.DequeueCellWithPrefab<TSTableViewCell>(headerPrefab, index);
				return tableView.DequeueCellWithPrefab(cellPrefab, index);
			}

			public override void WillSelectCellAtIndex(TSTableView tableView, int index) { calls.Add("WillSelect " + index); }
			public override void DidSelectCellAtIndex(TSTableView tableView, int index) { calls.Add("DidSelect " + index); }
			public override void WillDeselectCellAtIndex(TSTableView tableView, int index) { calls.Add("WillDeselect " + index); }
			public override void DidDeselectCellAtIndex(TSTableView tableView, int index) { calls.Add("DidDeselect " + index); }

			public override void InfiniteListReorderIndex(TSTableView tableView, int oldIndex, int newIndex)
			{
				// The stored row value moves, not just an index, so after "Reorder 9 to 0" the
				// list begins 9, 0, 1.
				calls.Add("Reorder " + oldIndex + " to " + newIndex);
				int row = rows[oldIndex];
				rows.RemoveAt(oldIndex);
				rows.Insert(newIndex, row);
			}
		}

		/// <summary>
		/// Set by Build and read by every test.
		/// </summary>
		TSTableView table;
		RowHandler handler;
		RectTransform content;
		EventSystem eventSystem;

		/// <summary>
		/// A scroll rect of 300 by 200 with rows of 300 by 40 when vertical; of 300 by 40 with rows
		/// of 60 by 40 when horizontal; with headers, every third row is a header from the cell
		/// prefab "Header".
		/// </summary>
		void Build(int rowCount, bool vertical = true, bool reload = true, bool headers = false)
		{
			eventSystem = NewEventSystem();

			GameObject scroll = Inactive("Scroll");
			// The scroll object's rect bounds the view. At 200 high it fits five 40-high rows; at
			// 300 wide it fits five 60-wide rows.
			scroll.AddComponent<RectTransform>().sizeDelta = vertical ? new Vector2(300f, 200f) : new Vector2(300f, 40f);
			ScrollRect scrollRect = scroll.AddComponent<ScrollRect>();
			scrollRect.vertical = vertical;
			scrollRect.horizontal = !vertical;
			content = Child("Content", scroll.transform).AddComponent<RectTransform>();
			table = scroll.AddComponent<TSTableView>();
			table.scrollRect = scrollRect;
			table.cellContainer = content;
			handler = scroll.AddComponent<RowHandler>();
			handler.cellPrefab = CellPrefab("Cell");
			if (headers)
			{
				handler.headerPrefab = CellPrefab("Header");
				// Only the header prefab is given an identifier, so the two prefabs pool
				// separately.
				handler.headerPrefab.cellIdentifier = "Header";
			}
			handler.rows.AddRange(Enumerable.Range(0, rowCount));
			handler.CellSize = vertical ? new Vector2(300f, 40f) : new Vector2(60f, 40f);
			// The handler is attached before activation, and reloading is optional, so a test can
			// change fields such as useInfiniteList before the first load.
			table.TableViewHandler = handler;
			scroll.SetActive(true);
			if (reload)
				table.ReloadData();
			// One frame runs so that per-frame work has happened before any test asserts.
			RunFrames(1);
		}

		static TSTableViewCell CellPrefab(string name)
		{
			GameObject cell = Prefab(name);
			cell.AddComponent<RectTransform>();
			cell.AddComponent<Button>();
			return cell.AddComponent<TSTableViewCell>();
		}

		int[] LiveRows()
		{
			return content.GetComponentsInChildren<TSTableViewCell>(false).Select(cell => cell.CellIndex).OrderBy(index => index).ToArray();
		}

		[Fact]
		public void ReloadData_LaysOutEachRowsSizeMakesCellsOnlyForRowsInViewAndPoolsThemPerIdentifier()
		{
			Build(50, headers: true);

			// Headers 0 and 3 are 80 high and the rest 40, so row 3 starts at 80 + 40 + 40 = 160
			// and row 4 at 160 + 80 = 240. The content holds 17 headers (rows 0 to 48 in steps of
			// three) and 33 ordinary rows: 1360 + 1320 = 2680 high.
			Assert.Equal(new[] { 0, 1, 2, 3, 4, 6 }, LiveRows());
			Assert.Equal(new[] { -160f, -240f }, new[] { table.GetCellAtIndex(3).transform.localPosition.y, table.GetCellAtIndex(4).transform.localPosition.y });
			Assert.Equal(new Vector2(300f, 80f), table.GetCellAtIndex(3).CellRectTransform.sizeDelta);
			Assert.Equal(new Vector2(300f, 40f), table.GetCellAtIndex(4).CellRectTransform.sizeDelta);
			Assert.Equal(new Vector2(300f, 17 * 80f + 33 * 40f), content.sizeDelta);

			// A second reload reuses the same six cells instead of adding more.
			table.ReloadData();
			Assert.Equal(new[] { 0, 1, 2, 3, 4, 6 }, LiveRows());
			Assert.Equal(6, content.GetComponentsInChildren<TSTableViewCell>(true).Length);

			// With no rows, reload makes no live cells. Dequeuing from each prefab then hands back
			// a cell with that prefab's identifier, and the total stays six, so both come from the
			// pool.
			handler.rows.Clear();
			table.ReloadData();
			TSTableViewCell row = table.DequeueCellWithPrefab(handler.cellPrefab, 0);
			TSTableViewCell header = table.DequeueCellWithPrefab<TSTableViewCell>(handler.headerPrefab, 1);
			Assert.Equal(new[] { "", "Header" }, new[] { row.cellIdentifier, header.cellIdentifier });
			Assert.Equal(6, content.GetComponentsInChildren<TSTableViewCell>(true).Length);
		}

		[Fact]
		public void ReloadData_WithoutAHandlerWarnsAndMakesNothing()
		{
			// All is needed because warnings are filtered at the starting level.
			FENRIREXDebug.DebugLevel = DebugLogLevels.All;
			Build(50, reload: false);
			table.TableViewHandler = null;

			table.ReloadData();

			Assert.Contains("Warning: TSTableView::ReloadData called without TableViewHandler!", log.ToString());
			Assert.Empty(content.GetComponentsInChildren<TSTableViewCell>(true));
		}

		[Fact]
		public void Scrolling_PoolsRowsThatLeftTheViewLoadsThoseThatEnteredAndRaisesOnVisibleCellsChanged()
		{
			Build(50);
			int changes = 0;
			table.OnVisibleCellsChanged += () => changes++;

			// Moving the content up 200 scrolls five rows out of the top. Rows 3 to 11 are then
			// expected live, with nine cells in total, so no cells beyond the live ones exist. The
			// event fires once for the move and not again on a frame without scrolling.
			content.localPosition = new Vector3(0f, 200f, 0f);
			RunFrames(1);

			Assert.Equal(Enumerable.Range(3, 9), LiveRows());
			Assert.Equal(9, content.GetComponentsInChildren<TSTableViewCell>(true).Length);
			Assert.Equal(1, changes);
			RunFrames(1);
			Assert.Equal(1, changes);
		}

		[Fact]
		public void Selection_SelectCellDeselectsThePreviousOneWithTheHandlersCallbacks()
		{
			Build(50);

			// Selecting row 4 while row 3 is selected runs row 3's deselect callbacks before row
			// 4's select callbacks.
			Assert.True(table.SelectCell(3));
			Assert.True(table.SelectCell(4));

			Assert.Equal(new[] { "WillSelect 3", "DidSelect 3", "WillDeselect 3", "DidDeselect 3", "WillSelect 4", "DidSelect 4" }, handler.calls);
			Assert.Equal(4, table.SelectedCellIndex);
			Assert.False(table.GetCellAtIndex(3).Selected);
			Assert.True(table.GetCellAtIndex(4).Selected);

			// Row 50 is past the last row, so SelectCell returns false and the selection stays on
			// row 4.
			Assert.False(table.SelectCell(50));
			Assert.Equal(4, table.SelectedCellIndex);
			table.DeselectAllCells();
			Assert.Equal(-1, table.SelectedCellIndex);
			Assert.False(table.GetCellAtIndex(4).Selected);
		}

		[Fact]
		public void IsCellVisible_OnlyForARowWhollyInView()
		{
			Build(50);
			// With the content up 20, row 0 (0 to 40) sticks 20 above the top edge, and row 5 (200
			// to 240) sticks 20 below the bottom edge. Both are therefore not wholly visible,
			// while row 1 (40 to 80) is. Moving the table itself by 100 does not change this.
			table.transform.localPosition = new Vector3(0f, 100f, 0f);
			content.localPosition = new Vector3(0f, 20f, 0f);

			Assert.True(table.IsCellVisible(1));
			Assert.False(table.IsCellVisible(0));
			Assert.False(table.IsCellVisible(5));
			Assert.False(table.IsCellVisible(50));
		}

		[Fact]
		public void Selection_AButtonClickOrEventSystemSelectionOfACellSelectsItsRow()
		{
			Build(50);

			// Both a button click and an event system selection select the cell's row.
			table.GetCellAtIndex(2).SelectionButton.onClick.Invoke();
			Assert.Equal(2, table.SelectedCellIndex);

			eventSystem.SetSelectedGameObject(table.GetCellAtIndex(5).gameObject);
			Assert.Equal(5, table.SelectedCellIndex);

			table.DeselectAllCells();
			eventSystem.SetSelectedGameObject(table.GetCellAtIndex(3).gameObject);
			Assert.Equal(0, table.SelectedCellIndex);
		}

		[Fact]
		public void EnsureCellIsVisible_MovesTheContentSoTheRowMeetsTheBottomOrTheTopEdge()
		{
			// Twelve 40-high rows make 480 of content. Row 10 spans 400 to 440, so bringing its
			// bottom to the 200-high view's bottom edge needs an offset of 440 − 200 = 240. The
			// move is animated: the offset is partway there after one frame and settled after five
			// more. Row 2 (80 to 120) then lies above the view, so the content moves back to 80,
			// putting it at the top edge.
			Build(12);
			table.SelectCell(0);

			table.EnsureCellIsVisible(10);
			RunFrames(1);
			Assert.InRange(content.localPosition.y, 1f, 239f);
			RunFrames(5);
			Assert.Equal(240f, content.localPosition.y);
			Assert.All(content.GetComponentsInChildren<Button>(true), button => Assert.Equal(Navigation.Mode.Automatic, button.navigation.mode));

			eventSystem.SetSelectedGameObject(table.GetCellAtIndex(10).gameObject);
			table.EnsureCellIsVisible(2);
			RunFrames(6);
			Assert.Equal(80f, content.localPosition.y);
			Assert.True(table.IsCellVisible(2));
		}

		[Fact]
		public void MoveCellToCenter_BringsAHorizontalRowsCentreToCenterRect()
		{
			// Cells are 60 wide, so row 5 spans x 300 to 360 with its centre at 330. With
			// centerRect at x 150, the content must shift to 150 − 330 = −180.
			Build(20, vertical: false);
			RectTransform center = Child("Center", table.transform).AddComponent<RectTransform>();
			center.localPosition = new Vector3(150f, 0f, 0f);
			Set(table, "centerRect", center);
			Set(table, "moveCellToCenter", true);

			table.EnsureCellIsVisible(5);
			RunFrames(6);

			Assert.Equal(-180f, content.localPosition.x);
		}

		[Fact]
		public void TSTableViewNavigation_OnSelectWithNothingSelectedSelectsRowZeroAndItsCell()
		{
			Build(50);
			TSTableViewNavigation navigation = table.gameObject.AddComponent<TSTableViewNavigation>();

			// With no row selected, OnSelect picks row 0 and passes event system selection to its
			// cell.
			navigation.OnSelect(true);

			Assert.Equal(0, table.SelectedCellIndex);
			Assert.Same(table.GetCellAtIndex(0).gameObject, eventSystem.currentSelectedGameObject);
		}

		[Fact]
		public void InfiniteList_ScrollingPastEitherEndReordersTheRowsAndLaysThemOutAgain()
		{
			// useInfiniteList is set before the first reload. Pulling ten rows' content 10 below
			// the top moves row 9 to the front, and the positions are laid out again with the
			// first entry at y 40.
			Build(10, reload: false);
			Set(table, "useInfiniteList", true);
			table.ReloadData();

			content.localPosition = new Vector3(0f, -10f, 0f);
			RunFrames(1);
			Assert.Equal(new[] { "Reorder 9 to 0" }, handler.calls);
			Assert.Equal(40f, Get<List<Vector3>>(table, "allCellPositions")[0].y);
			Assert.Equal(new[] { 9, 0, 1 }, handler.rows.Take(3));

			// After a fresh reload, the same pull reorders again.
			table.ReloadData();
			content.localPosition = new Vector3(0f, -10f, 0f);
			RunFrames(1);
			Assert.Equal(new[] { "Reorder 9 to 0", "Reorder 9 to 0" }, handler.calls);
			Assert.Equal(40f, Get<List<Vector3>>(table, "allCellPositions")[0].y);

			// Moving the content to 250 goes past the far end of 400 − 200 = 200, so row 0 moves
			// to the back and the first position returns to 0.
			content.localPosition = new Vector3(0f, 250f, 0f);
			RunFrames(1);
			Assert.Equal(new[] { "Reorder 9 to 0", "Reorder 9 to 0", "Reorder 0 to 9" }, handler.calls);
			Assert.Equal(0f, Get<List<Vector3>>(table, "allCellPositions")[0].y);
		}
	}
}
