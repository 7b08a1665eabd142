using System.Collections.Generic;
using System.Linq;
using FENRIREX;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace FENRIREX.Tests
{
	public class ScreensTests : SceneTest
	{
		/// <summary>A screen that records its appear and disappear callbacks and its input frames.</summary>
		class Screen : TSViewController
		{
			public List<string> calls;
			public int inputs;

			public override void ViewWillAppear(bool animated) { calls.Add(name + " WillAppear"); }
			public override void ViewDidAppear(bool animated) { calls.Add(name + " DidAppear"); base.ViewDidAppear(animated); }
			public override void ViewWillDisappear(bool animated) { calls.Add(name + " WillDisappear"); }
			public override void ViewDidDisappear(bool animated) { calls.Add(name + " DidDisappear"); }
			public override void HandleInput() { inputs++; base.HandleInput(); }
		}

		readonly List<string> calls = new List<string>();
		readonly EventSystem eventSystem;
		Canvas canvas;
		GraphicRaycaster raycaster;
		TSNavigationController navigation;
		Screen root, a, b, c;

		public ScreensTests()
		{
			eventSystem = NewEventSystem();
		}

		/// <summary>A Canvas with a GraphicRaycaster and a navigation controller whose root R shows; A, B and C hidden.</summary>
		void Build()
		{
			GameObject canvasObject = Inactive("Canvas");
			canvas = canvasObject.AddComponent<Canvas>();
			raycaster = canvasObject.AddComponent<GraphicRaycaster>();
			navigation = Navigation(canvasObject, root = NewScreen("R", canvasObject.transform, true));
			a = NewScreen("A", canvasObject.transform);
			b = NewScreen("B", canvasObject.transform);
			c = NewScreen("C", canvasObject.transform);
			canvasObject.SetActive(true);
		}

		TSNavigationController Navigation(GameObject go, TSViewController rootViewController)
		{
			TSNavigationController controller = go.AddComponent<TSNavigationController>();
			Set(controller, "canvas", canvas);
			controller.rootViewController = rootViewController;
			return controller;
		}

		Screen NewScreen(string name, Transform parent, bool shown = false)
		{
			GameObject go = Child(name, parent);
			go.AddComponent<CanvasGroup>().alpha = shown ? 1f : 0f;
			Screen screen = go.AddComponent<Screen>();
			screen.calls = calls;
			go.SetActive(shown);
			return screen;
		}

		string[] Stack(TSNavigationController controller)
		{
			return controller.NavigationStack.Select(screen => screen.name).ToArray();
		}

		[Fact]
		public void TSViewController_FadesItsCanvasGroupOverAFifthOfASecondOrSetsItAtOnce()
		{
			Build();

			a.StartTransitionIn(true);
			Assert.True(a.gameObject.activeSelf);
			RunFrames(2);
			Assert.Equal(0.25f, a.ViewControllerPanel.alpha);
			RunFrames(4);
			Assert.Equal(1f, a.ViewControllerPanel.alpha);

			a.StartTransitionOut(true);
			RunFrames(6);
			Assert.Equal(0f, a.ViewControllerPanel.alpha);
			Assert.True(a.gameObject.activeSelf);

			b.StartTransitionIn(false);
			Assert.Equal(1f, b.ViewControllerPanel.alpha);
			b.StartTransitionOut(false);
			Assert.Equal(0f, b.ViewControllerPanel.alpha);
			Assert.False(b.gameObject.activeSelf);
		}

		TSEffectsGroup AnimationGroup(Transform parent, float length)
		{
			GameObject go = Child("Effect", parent);
			Animation animation = go.AddComponent<Animation>();
			animation.clip = new AnimationClip { length = length };
			TSEffectsGroup group = go.AddComponent<TSEffectsGroup>();
			TSPlayableAnimationObject item = new TSPlayableAnimationObject();
			Set(item, "animation", animation);
			Get<List<TSPlayableAnimationObject>>(group, "animations").Add(item);
			return group;
		}

		[Fact]
		public void TSViewController_ATransitionThroughEffectGroupsEndsWhenEveryGroupHasFinished()
		{
			Build();
			a.gameObject.SetActive(true);
			List<TSEffectsGroup> transitionIn = Get<List<TSEffectsGroup>>(a, "transitionInTween");
			transitionIn.Add(AnimationGroup(a.transform, 0.1f));
			transitionIn.Add(AnimationGroup(a.transform, 0.3f));
			transitionIn.Add(null);
			a.gameObject.SetActive(false);

			navigation.PushViewController(a);
			RunFrames(10);
			Assert.Contains("A WillAppear", calls);
			Assert.DoesNotContain("A DidAppear", calls);
			RunFrames(6);
			Assert.Contains("A DidAppear", calls);
		}

		[Fact]
		public void PushAndPop_HideAndShowTheScreensInOrderWithInputOffDuringTheTransition()
		{
			Build();
			GameObject button = Child("Button", a.transform);
			a.SetDefaultSelected(button);

			navigation.PushViewController(a);
			Assert.False(raycaster.enabled);
			RunFrames(12);
			Assert.Equal(new[] { "R WillDisappear", "R DidDisappear", "A WillAppear", "A DidAppear" }, calls);
			Assert.False(root.gameObject.activeSelf);
			Assert.Equal(1f, a.ViewControllerPanel.alpha);
			Assert.True(raycaster.enabled);
			Assert.Same(button, eventSystem.currentSelectedGameObject);

			calls.Clear();
			navigation.PopViewController();
			RunFrames(12);
			Assert.Equal(new[] { "A WillDisappear", "A DidDisappear", "R WillAppear", "R DidAppear" }, calls);
			Assert.False(a.gameObject.activeSelf);
			Assert.True(root.gameObject.activeSelf);
			Assert.Equal(1f, root.ViewControllerPanel.alpha);
			Assert.Empty(navigation.NavigationStack);
			Assert.Same(root, navigation.TopViewController);

			raycaster.enabled = false;
			navigation.PushViewController(b, false);
			Assert.False(raycaster.enabled);
		}

		[Fact]
		public void PopToViewControllerPopAndPushAndPopToRoot_LeaveTheStackAsTheirNamesSay()
		{
			Build();
			navigation.PushViewController(a, false);
			navigation.PushViewController(b, false);
			navigation.PushViewController(c, false);

			navigation.PopToViewController(a, false);
			Assert.Equal(new[] { "A" }, Stack(navigation));
			Assert.True(a.gameObject.activeSelf);
			Assert.False(c.gameObject.activeSelf);

			navigation.PopAndPushViewController(b, false);
			Assert.Equal(new[] { "B" }, Stack(navigation));
			Assert.True(b.gameObject.activeSelf);
			Assert.False(a.gameObject.activeSelf);

			navigation.PopToRootViewController(false);
			RunFrames(1);
			Assert.Empty(navigation.NavigationStack);
			Assert.True(root.gameObject.activeSelf);
			Assert.False(b.gameObject.activeSelf);
		}

		[Fact]
		public void Transitions_RequestedDuringATransitionAreQueuedInOrderOrRefusedWithoutQueueing()
		{
			Build();

			navigation.PushViewController(a);
			Assert.Null(navigation.PushViewController(b));
			Assert.Null(navigation.PopViewController());
			RunFrames(40);
			Assert.Equal(new[] { "A WillAppear", "B WillAppear", "A WillAppear" }, calls.Where(call => call.EndsWith("WillAppear")));
			Assert.Equal(new[] { "A" }, Stack(navigation));

			navigation.allowTransitionQueueing = false;
			navigation.PushViewController(b);
			navigation.PushViewController(c);
			RunFrames(20);
			Assert.Contains("Error: Cannot start transition during another transition!", log.ToString());
			Assert.Equal(new[] { "A", "B" }, Stack(navigation));
		}

		[Fact]
		public void Transitions_AQueuedRequestRefusedWhenReplayedIsSkippedAndTheNextOneRuns()
		{
			Build();

			navigation.PushViewController(a);
			navigation.PushNavigationController(null, true);
			navigation.PushViewController(b);
			RunFrames(30);

			Assert.Equal(new[] { "A", "B" }, Stack(navigation));
		}

		[Fact]
		public void Push_AScreenOnTheStackOrOnAnotherStackChangesNothingAndPoppingAnEmptyStackWarns()
		{
			FENRIREXDebug.DebugLevel = DebugLogLevels.All;
			Build();
			Screen otherRoot = NewScreen("R2", canvas.transform, true);
			TSNavigationController other = Navigation(new GameObject("Other"), otherRoot);
			other.PushViewController(c, false);
			navigation.PushViewController(a, false);

			navigation.PushViewController(a, false);
			navigation.PushViewController(c, false);
			Assert.Equal(new[] { "A" }, Stack(navigation));
			Assert.Equal(new[] { "C" }, Stack(other));
			Assert.Contains("Warning: Pushed viewController is already on the stack!", log.ToString());
			Assert.Contains("Warning: Attempting to push a viewController that is already on a different navigationStack!", log.ToString());

			navigation.PopViewController(false);
			navigation.PopViewController(false);
			Assert.Contains("Warning: Attempting to pop viewController with nothing on the stack!", log.ToString());
			Assert.False(navigation.IsInTransition);
			Assert.True(raycaster.enabled);
			Assert.True(root.gameObject.activeSelf);
		}

		[Fact]
		public void BackKey_MakesTheTopScreenGoBackUnlessItsInputIsDisabled()
		{
			Build();
			navigation.PushViewController(a, false);
			Set(a, "DisableInput", true);

			EngineHost.PressKey(KeyCode.Escape);
			RunFrames(1);
			Assert.Equal(new[] { "A" }, Stack(navigation));
			Assert.Equal(1, a.inputs);
			Assert.Equal(0, root.inputs);

			Set(a, "DisableInput", false);
			EngineHost.PressKey(KeyCode.Escape);
			RunFrames(12);
			Assert.Empty(navigation.NavigationStack);
			Assert.True(root.gameObject.activeSelf);
			Assert.NotEqual(0, root.inputs);
		}

		TSNavigationController Nested(out Screen nestedRoot)
		{
			GameObject nestedObject = Inactive("Nested", canvas.transform);
			nestedRoot = NewScreen("R2", nestedObject.transform);
			TSNavigationController nested = Navigation(nestedObject, nestedRoot);
			nestedObject.SetActive(true);
			return nested;
		}

		[Fact]
		public void NestedNavigation_PushAndPopANavigationControllerThroughItsOwnStack()
		{
			Build();
			TSNavigationController nested = Nested(out Screen nestedRoot);
			navigation.PushViewController(a, false);

			navigation.PushNavigationController(nested, true);
			Assert.False(raycaster.enabled);
			RunFrames(12);
			Assert.False(a.gameObject.activeSelf);
			Assert.Equal(1f, nestedRoot.ViewControllerPanel.alpha);
			Assert.Same(nestedRoot, navigation.TopViewController);

			nested.PushViewController(c);
			RunFrames(12);
			Assert.Same(c, navigation.TopViewController);
			Assert.Same(a, navigation.LocalTopViewController);
			Assert.Equal(new[] { "R2", "C" }, Stack(nested));

			navigation.PopViewController();
			RunFrames(12);
			Assert.Equal(new[] { "R2" }, Stack(nested));
			Assert.Same(nestedRoot, navigation.TopViewController);
			Assert.True(nestedRoot.gameObject.activeSelf);

			nested.PopNavigationController();
			RunFrames(12);
			Assert.False(c.gameObject.activeSelf);
			Assert.True(a.gameObject.activeSelf);
			Assert.Equal(1f, a.ViewControllerPanel.alpha);
			Assert.Equal(new[] { "A" }, Stack(navigation));
			Assert.Null(nested.NavigationController);
		}

		[Fact]
		public void NestedNavigation_RequestsOnTheOuterControllerWaitForANestedPopAndAQueuedNestedPushKeepsItsFlags()
		{
			Build();
			TSNavigationController nested = Nested(out Screen nestedRoot);
			navigation.PushNavigationController(nested, true, false);
			nested.PushViewController(c, false);
			calls.Clear();

			nested.PopNavigationController();
			navigation.PushViewController(c);
			RunFrames(30);
			Assert.Equal(new[] { "C WillDisappear", "C DidDisappear", "R WillAppear", "R DidAppear", "R WillDisappear", "R DidDisappear", "C WillAppear", "C DidAppear" }, calls);
			Assert.Equal(new[] { "C" }, Stack(navigation));
			Assert.True(raycaster.enabled);

			navigation.PopViewController();
			navigation.PushNavigationController(nested, true, false);
			RunFrames(15);
			Assert.Same(nestedRoot, navigation.TopViewController);
			Assert.False(root.gameObject.activeSelf);
			Assert.Equal(1f, nestedRoot.ViewControllerPanel.alpha);
		}

		/// <summary>A page view controller over Page_1 to Page_3, with previous and next buttons and end selections.</summary>
		class Pages
		{
			public TSPageViewController controller;
			public CanvasRenderer[] pages;
			public Button previous, next;
			public GameObject nextEnd;
			public List<int> changes = new List<int>();
		}

		Pages PageScene()
		{
			Pages scene = new Pages();
			GameObject go = Inactive("Pages controller");
			go.AddComponent<CanvasGroup>();
			scene.controller = go.AddComponent<TSPageViewController>();
			Transform container = Child("Pages", go.transform).transform;
			scene.pages = Enumerable.Range(1, 3).Select(i => Child("Page_" + i, container).AddComponent<CanvasRenderer>()).ToArray();
			scene.pages[1].gameObject.SetActive(false);
			scene.pages[2].gameObject.SetActive(false);
			scene.previous = Child("Previous", go.transform).AddComponent<Button>();
			scene.next = Child("Next", go.transform).AddComponent<Button>();
			scene.nextEnd = Child("Next end", go.transform);
			Set(scene.controller, "numberOfPages", 3);
			Set(scene.controller, "pagesContainer", container);
			Set(scene.controller, "prevPageButton", scene.previous);
			Set(scene.controller, "nextPageButton", scene.next);
			Set(scene.controller, "nextButtonEndSelection", scene.nextEnd);
			scene.controller.OnPageChanged += scene.changes.Add;
			go.SetActive(true);
			return scene;
		}

		[Fact]
		public void TSPageViewController_SelectNextPageFadesTheOldPageOutAndTheNewOneIn()
		{
			Pages scene = PageScene();
			Assert.False(scene.previous.gameObject.activeSelf);

			scene.controller.SelectNextPage();
			Assert.True(scene.controller.HasPreviousPage);
			Assert.True(scene.previous.gameObject.activeSelf);
			RunFrames(6);
			Assert.False(scene.pages[0].gameObject.activeSelf);
			Assert.Empty(scene.changes);
			RunFrames(6);
			Assert.True(scene.pages[1].gameObject.activeSelf);
			Assert.Equal(1f, scene.pages[1].GetAlpha());
			Assert.Equal(new[] { 1 }, scene.changes);

			scene.controller.SelectPage(1, true);
			RunFrames(12);
			Assert.True(scene.pages[1].gameObject.activeSelf);
			Assert.Equal(new[] { 1, 1 }, scene.changes);
		}

		[Fact]
		public void TSPageViewController_InstantSelectionAndTheEndsOfThePages()
		{
			Pages scene = PageScene();

			scene.controller.SelectPage(2, false);
			Assert.Equal(new[] { false, false, true }, scene.pages.Select(page => page.gameObject.activeSelf));
			Assert.Equal(1f, scene.pages[2].GetAlpha());
			Assert.Equal(new[] { 2 }, scene.changes);
			Assert.False(scene.next.gameObject.activeSelf);

			scene.controller.SelectNextPage();
			scene.controller.SelectPage(-1, false);
			Assert.Same(scene.nextEnd, eventSystem.currentSelectedGameObject);
			Assert.Equal(new[] { 2 }, scene.changes);
			Assert.True(scene.pages[2].gameObject.activeSelf);

			Set(scene.controller, "disableButtonInteractionOnEnd", true);
			Set(scene.controller, "disableButtonGameObjectOnEnd", false);
			scene.controller.SelectPage(0, false);
			Assert.False(scene.previous.interactable);
			Assert.True(scene.previous.gameObject.activeSelf);
			Assert.True(scene.next.interactable);
		}

		[Fact]
		public void TSPageViewController_OutOfPlayModeUpdateShowsOnlyTheSelectedPage()
		{
			Application.isEditor = true;
			Application.isPlaying = false;
			Pages scene = PageScene();
			Set(scene.controller, "selectedPage", 1);

			RunFrames(1);

			Assert.Equal(new[] { false, true, false }, scene.pages.Select(page => page.gameObject.activeSelf));
		}
	}
}
