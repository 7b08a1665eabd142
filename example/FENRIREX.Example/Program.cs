/*
 * Builds a small UI scene in code and drives it through EngineHost as Unity would. The scene has
 * an event system, an inactive canvas carrying a TSNavigationController, a home screen as its
 * root, a hidden list screen whose TSTableView is fed by FruitHandler, and an inactive holder for
 * the cell prefab. Everything is wired while the canvas is inactive and only then activated, so no
 * component wakes before its fields are set. Main then runs frames of 1/60 s, pushes the list,
 * clicks the third row through its button and presses Escape. It prints the navigation stack and
 * each screen's alpha and visibility at the start, after the push and after going back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FENRIREX;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Does the host's part that Unity plays in a game: builds a small scene in code, runs frames,
/// pushes the list screen, selects a row and presses Escape to go back.
/// </summary>
public static class Program
{
	/// <summary>
	/// Serves its rows from a list and dequeues cells from one cell prefab.
	/// </summary>
	class FruitHandler : TSTableViewHandler
	{
		/// <summary>
		/// The rows the table shows, by index; GetNumberOfRows and GetCellForRowAtIndex both read
		/// it, and Main fills it before the canvas is activated.
		/// </summary>
		public List<string> rows = new List<string>();
		public TSTableViewCell cellPrefab;

		/// <summary>
		/// Runs in the first frame in which the Table's behaviours are live; the list screen starts
		/// inactive, so that waits until it becomes active, by which time rows already holds all
		/// ten fruits.
		/// </summary>
		void Start()
		{
			defaultCellSize = new Vector2(300f, 40f);
			TSTableView tableView = GetComponent<TSTableView>();
			tableView.TableViewHandler = this;
			tableView.ReloadData();
		}

		/// <summary>
		/// A list count is never negative, so the cast to uint cannot wrap.
		/// </summary>
		public override uint GetNumberOfRows(TSTableView tableView) { return (uint)rows.Count; }

		public override TSTableViewCell GetCellForRowAtIndex(TSTableView tableView, int index)
		{
			TSTableViewCell cell = tableView.DequeueCellWithPrefab(cellPrefab, index);
			// Component.name renames the cell's game object, so each cell object carries its
			// fruit: index 2 gives "Cherry".
			cell.name = rows[index];
			return cell;
		}

		public override void DidSelectCellAtIndex(TSTableView tableView, int index)
		{
			Console.WriteLine("  selected row " + index + ": " + rows[index]);
		}
	}

	public static void Main()
	{
		// The event system is created active, so its OnEnable runs at once and, with no other
		// event system, makes it EventSystem.current.
		new GameObject("EventSystem").AddComponent<EventSystem>();

		// As a scene loads: objects are built inactive, their fields set, then they are activated.
		GameObject canvasObject = new GameObject("Canvas");
		// Deactivated before any component is added, so AddComponent calls no Awake or OnEnable on
		// the canvas, or on anything parented under it, until the canvas is activated further
		// down.
		canvasObject.SetActive(false);
		Canvas canvas = canvasObject.AddComponent<Canvas>();
		canvasObject.AddComponent<GraphicRaycaster>();
		TSNavigationController navigation = canvasObject.AddComponent<TSNavigationController>();
		// The navigation controller's canvas field is private, so reflection sets it the way a
		// serialized value would be loaded.
		Set(navigation, "canvas", canvas);

		// Both screens are parented under the inactive canvas, so neither wakes until the canvas
		// is activated.
		TSViewController home = Screen("Home", canvasObject.transform);
		navigation.rootViewController = home;
		TSViewController list = Screen("Fruit list", canvasObject.transform);
		// The list starts inactive and fully transparent, while home, the root, stays active with
		// its CanvasGroup at the default alpha of 1.
		list.gameObject.SetActive(false);
		list.ViewControllerPanel.alpha = 0f;

		GameObject prefabs = new GameObject("Prefabs");
		// The holder stays inactive, so the cell prefab under it never wakes or updates, while the
		// cell object's own active flag stays true.
		prefabs.SetActive(false);
		GameObject cellObject = new GameObject("Cell");
		cellObject.transform.SetParent(prefabs.transform);
		cellObject.AddComponent<RectTransform>();
		TSTableViewCell cellPrefab = cellObject.AddComponent<TSTableViewCell>();
		cellObject.AddComponent<Button>();

		GameObject tableObject = new GameObject("Table");
		tableObject.transform.SetParent(list.transform);
		// 300 by 120: three rows of the 40-high defaultCellSize set in FruitHandler.Start fit in
		// it, out of ten rows.
		tableObject.AddComponent<RectTransform>().sizeDelta = new Vector2(300f, 120f);
		ScrollRect scrollRect = tableObject.AddComponent<ScrollRect>();
		scrollRect.horizontal = false;
		GameObject content = new GameObject("Content");
		content.transform.SetParent(tableObject.transform);
		TSTableView tableView = tableObject.AddComponent<TSTableView>();
		tableView.scrollRect = scrollRect;
		// Adding a RectTransform replaces Content's plain Transform; Main later looks for the
		// table's cells among Content's children.
		tableView.cellContainer = content.AddComponent<RectTransform>();
		FruitHandler handler = tableObject.AddComponent<FruitHandler>();
		handler.rows.AddRange(new[] { "Apple", "Banana", "Cherry", "Date", "Elderberry", "Fig", "Grape", "Kiwi", "Lemon", "Mango" });
		handler.cellPrefab = cellPrefab;

		// Activation walks the tree: each behaviour on an object now active in the hierarchy runs
		// Awake, then OnEnable; Start waits for the next RunFrame. The list and its table stay
		// asleep because the list is still inactive.
		canvasObject.SetActive(true);
		RunFrames(2);
		Print("Start", navigation, home, list);

		Console.WriteLine("Push the fruit list");
		navigation.PushViewController(list);
		RunFrames(30);
		Print("Pushed", navigation, home, list);
		// Passing false leaves out cells on inactive objects, so only the cells that are shown are
		// listed, by CellIndex.
		Console.WriteLine("  cells made for rows: " + string.Join(", ", content.GetComponentsInChildren<TSTableViewCell>(false).Select(cell => cell.CellIndex)));

		Console.WriteLine("Click the row 'Cherry'");
		// Index 2 in rows is "Cherry"; invoking the button's onClick directly does what a click
		// would, since no pointer input reaches the button otherwise.
		tableView.GetCellAtIndex(2).SelectionButton.onClick.Invoke();
		Console.WriteLine("  selected row index: " + tableView.SelectedCellIndex);

		Console.WriteLine("Press Escape");
		// Input.GetKeyDown(Escape) is true only during the first of the 30 frames that follow.
		EngineHost.PressKey(KeyCode.Escape);
		RunFrames(30);
		Print("Back", navigation, home, list);
	}

	static TSViewController Screen(string name, Transform parent)
	{
		GameObject screen = new GameObject(name);
		screen.transform.SetParent(parent);
		screen.AddComponent<CanvasGroup>();
		return screen.AddComponent<TSViewController>();
	}

	static void RunFrames(int count)
	{
		// Each frame advances Time.time by 1/60 s, so 30 frames cover half a second.
		for (int i = 0; i < count; i++)
			EngineHost.RunFrame(1f / 60f);
	}

	static void Print(string step, TSNavigationController navigation, params TSViewController[] screens)
	{
		Console.WriteLine(step + ": stack [" + string.Join(", ", navigation.NavigationStack.Select(screen => screen.name)) + "], top " + navigation.TopViewController.name);
		foreach (TSViewController screen in screens)
			Console.WriteLine("  " + screen.name + ": alpha " + screen.ViewControllerPanel.alpha.ToString("0.00") + (screen.gameObject.activeSelf ? ", shown" : ", hidden"));
	}

	/// <summary>
	/// Sets a private [SerializeField] field as a scene file would.
	/// </summary>
	static void Set(object target, string field, object value)
	{
		// GetField with NonPublic does not find private fields declared on a base class, so each
		// type up the chain is searched with DeclaredOnly. A name found on several levels is set
		// on each of them, and a name found nowhere is silently ignored.
		for (Type type = target.GetType(); type != null; type = type.BaseType)
			type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)?.SetValue(target, value);
	}
}
