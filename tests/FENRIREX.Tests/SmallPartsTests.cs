/*
 * Checks a set of small FENRIREX helpers in a live scene: the debug log level filter, GameObject
 * and Rect extensions, cached coroutine waits, scroll direction lookup, colour components, key
 * navigation and radio button groups. Each test builds its own objects, acts on them, and reads
 * the result back from the log buffer, the components or the event system. The two radio button
 * tests share RadioGroup, which wires three toggles into one group and records each index the
 * group reports.
 */
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace FENRIREX.Tests
{
	public class SmallPartsTests : SceneTest
	{
		/// <summary>
		/// Opaque red, distinct from the blue the tests also use, so a match shows which colour was
		/// applied.
		/// </summary>
		static readonly Color Red = new Color(1f, 0f, 0f, 1f);

		[Fact]
		public void Logging_AtTheStartLevelPrintsErrorsAndNormalMessagesOnly()
		{
			// DebugLevel is left as the test starts. At that level, errors, exceptions and
			// messages logged with true as the second argument reach the log, while warnings and
			// plain Log calls are filtered out.
			FENRIREXDebug.LogError("broken");
			FENRIREXDebug.LogException(new System.InvalidOperationException("thrown"));
			FENRIREXDebug.Log("normal", true);
			FENRIREXDebug.LogWarning("careful");
			FENRIREXDebug.Log("verbose");

			string output = log.ToString();
			Assert.Contains("Error: broken", output);
			Assert.Contains("thrown", output);
			Assert.Contains("normal", output);
			Assert.DoesNotContain("careful", output);
			Assert.DoesNotContain("verbose", output);
		}

		[Theory]
		[InlineData(DebugLogLevels.All, true, true)]
		[InlineData(DebugLogLevels.None, false, false)]
		public void Logging_LevelsAboveAndBelowNormal(DebugLogLevels level, bool warningPrints, bool errorPrints)
		{
			// All lets the warning through as well as the error, and None suppresses both, so the
			// level filters both kinds of message.
			FENRIREXDebug.DebugLevel = level;

			FENRIREXDebug.LogWarning("careful");
			FENRIREXDebug.LogError("broken");

			Assert.Equal(warningPrints, log.ToString().Contains("Warning: careful"));
			Assert.Equal(errorPrints, log.ToString().Contains("Error: broken"));
		}

		[Fact]
		public void Extensions_SetLayerAndSetLayerRecursivelyReachEveryChild()
		{
			GameObject root = new GameObject("Root");
			// The middle object is inactive, so both calls must also reach inactive children and
			// their descendants.
			GameObject hidden = Inactive("Hidden", root.transform);
			GameObject grandchild = Child("Grandchild", hidden.transform);

			root.SetLayer(5);
			Assert.Equal(new[] { 5, 5, 5 }, new[] { root.layer, hidden.layer, grandchild.layer });

			root.SetLayerRecursively(8);
			Assert.Equal(new[] { 8, 8, 8 }, new[] { root.layer, hidden.layer, grandchild.layer });
		}

		[Fact]
		public void Extensions_FindChildWithNameSearchesDepthFirstAndTheTypedFormSkipsObjectsWithoutTheComponent()
		{
			GameObject root = new GameObject("Root");
			// Two objects share the name "Target": the outer one under "First" has no component,
			// and the inner one gets a CanvasRenderer. The untyped search must return the outer
			// one, while the typed form passes over it and returns the inner one's renderer.
			GameObject plain = Child("Target", Child("First", root.transform).transform);
			GameObject rendered = Child("Target", plain.transform);
			CanvasRenderer renderer = rendered.AddComponent<CanvasRenderer>();

			Assert.Same(plain, root.FindChildWithName("Target"));
			Assert.Same(renderer, root.FindChildWithName<CanvasRenderer>("Target"));
			Assert.Same(renderer, FENRIREXExtensions.FindChildWithName<CanvasRenderer>(root.transform, "Target"));
			// A name that no descendant has yields null.
			Assert.Null(root.FindChildWithName("Missing"));
		}

		[Fact]
		public void CoroutineUtil_HandsOutOneSharedInstructionPerWait()
		{
			// Same instances show the waits are cached per duration. Equal durations share one
			// object, while 0.5 and 0.25 get separate ones.
			Assert.Same(CoroutineUtil.WaitForEndOfFrame, CoroutineUtil.WaitForEndOfFrame);
			Assert.Same(CoroutineUtil.WaitForSeconds(2), CoroutineUtil.WaitForSeconds(2));
			Assert.Same(CoroutineUtil.WaitForSeconds(0.5f), CoroutineUtil.WaitForSeconds(0.5f));
			Assert.NotSame(CoroutineUtil.WaitForSeconds(0.5f), CoroutineUtil.WaitForSeconds(0.25f));
		}

		[Theory]
		[InlineData(10f, 10f, 20f, 20f, RectContainResult.Inside)]
		[InlineData(90f, 10f, 20f, 20f, RectContainResult.Partial)]
		[InlineData(100f, 10f, 20f, 20f, RectContainResult.Outside)]
		public void Extensions_RectContainsTellsInsidePartialAndOutside(float x, float y, float width, float height, RectContainResult expected)
		{
			// Against a 100 by 100 rect at the origin, a 20-wide rect at x 10 lies inside, and at
			// x 90 it spans 90 to 110 across the right edge. At x 100 it starts exactly on the
			// edge and counts as Outside, so merely touching the border is not overlap.
			Assert.Equal(expected, new Rect(0f, 0f, 100f, 100f).Contains(new Rect(x, y, width, height)));
		}

		[Theory]
		[InlineData(true, false, ScrollRectDirection.Vertical)]
		[InlineData(false, true, ScrollRectDirection.Horizontal)]
		[InlineData(true, true, ScrollRectDirection.Both)]
		[InlineData(false, false, ScrollRectDirection.None)]
		public void ScrollRectUtil_GetDirectionFollowsTheScrollRectsAxes(bool vertical, bool horizontal, ScrollRectDirection expected)
		{
			// Each case sets both axes, and the four combinations map one-to-one onto the four
			// directions.
			ScrollRect scrollRect = new GameObject("Scroll").AddComponent<ScrollRect>();
			scrollRect.vertical = vertical;
			scrollRect.horizontal = horizontal;

			Assert.Equal(expected, ScrollRectUtil.GetDirection(scrollRect));
		}

		[Fact]
		public void AnimatedColor_TintsItsRendererOnEnableAndEveryLateUpdate()
		{
			// The component is added while the object is inactive, so the colour can be set before
			// OnEnable runs; activation must then tint the renderer at once. The test never adds
			// the CanvasRenderer it reads back.
			GameObject go = Inactive("Tinted");
			AnimatedColor animatedColor = go.AddComponent<AnimatedColor>();
			animatedColor.color = Red;

			go.SetActive(true);
			Assert.Equal(Red, go.GetComponent<CanvasRenderer>().GetColor());

			// A later colour change is only expected to show after a frame has run.
			animatedColor.color = Color.blue;
			RunFrames(1);
			Assert.Equal(Color.blue, go.GetComponent<CanvasRenderer>().GetColor());
		}

		[Fact]
		public void TSSelectionColourer_SelectingItsObjectAppliesSelectedColorAndDoesNothingWithoutARenderer()
		{
			EventSystem eventSystem = NewEventSystem();
			GameObject button = new GameObject("Button");
			TSSelectionColourer colourer = button.AddComponent<TSSelectionColourer>();
			colourer.selectionObject = button.AddComponent<CanvasRenderer>();
			colourer.selectedColor = Red;
			GameObject plain = new GameObject("Plain");
			// This colourer has no selectionObject. Selecting its object afterwards must leave the
			// button red, even though the button has lost the selection.
			plain.AddComponent<TSSelectionColourer>().selectedColor = Color.blue;

			eventSystem.SetSelectedGameObject(button);
			eventSystem.SetSelectedGameObject(plain);

			Assert.Equal(Red, button.GetComponent<CanvasRenderer>().GetColor());
		}

		[Fact]
		public void TSKeyNavigation_SelectsItselfOnEnableAndItsOnClickObjectOnClickOrSubmit()
		{
			EventSystem eventSystem = NewEventSystem();
			GameObject button = Inactive("Button");
			TSKeyNavigation navigation = button.AddComponent<TSKeyNavigation>();
			GameObject target = new GameObject("Target");
			// Both fields are written before activation, so startsSelected is already in place
			// when the object is enabled.
			Set(navigation, "startsSelected", true);
			Set(navigation, "onClick", target);

			button.SetActive(true);
			Assert.Same(button, eventSystem.currentSelectedGameObject);

			// A pointer click moves the event system's selection to the onClick object.
			navigation.OnPointerClick(new PointerEventData(eventSystem));
			Assert.Same(target, eventSystem.currentSelectedGameObject);

			eventSystem.SetSelectedGameObject(button);
			// With the onClick object inactive, submitting must leave the selection on the button.
			target.SetActive(false);
			navigation.OnSubmit(new BaseEventData(eventSystem));
			Assert.Same(button, eventSystem.currentSelectedGameObject);
		}

		/// <summary>
		/// Creates a group object holding a TSRadioButtonGroup and a ToggleGroup, plus three child
		/// options. Each option's toggle feeds its OnValueChanged, joins the ToggleGroup and is
		/// listed in the group. Every index raised through OnOptionSelected is appended to
		/// selections in order.
		/// </summary>
		TSRadioButtonGroup RadioGroup(out Toggle[] toggles, List<int> selections)
		{
			GameObject groupObject = new GameObject("Options");
			TSRadioButtonGroup group = groupObject.AddComponent<TSRadioButtonGroup>();
			ToggleGroup toggleGroup = groupObject.AddComponent<ToggleGroup>();
			toggles = new Toggle[3];
			for (int i = 0; i < toggles.Length; i++)
			{
				// The Toggle is fetched rather than added, so it must come with TSRadioButton.
				TSRadioButton radioButton = Child("Option " + i, groupObject.transform).AddComponent<TSRadioButton>();
				radioButton.toggle = toggles[i] = radioButton.GetComponent<Toggle>();
				radioButton.buttonGroup = group;
				toggles[i].group = toggleGroup;
				toggles[i].onValueChanged.AddListener(radioButton.OnValueChanged);
				group.radioButtons.Add(radioButton);
			}
			group.OnOptionSelected += selections.Add;
			return group;
		}

		[Fact]
		public void RadioButtons_ATogglesTurnedOnOrSetByCodeSelectsItsIndexAndTurnsTheOthersOff()
		{
			List<int> selections = new List<int>();
			TSRadioButtonGroup group = RadioGroup(out Toggle[] toggles, selections);

			// Turning toggle 1 on through isOn raises index 1 once. SetSelectedIndex(2) then
			// raises 2 and leaves only that toggle on.
			toggles[1].isOn = true;
			Assert.Equal(new[] { 1 }, selections);
			Assert.Equal(new[] { false, true, false }, new[] { toggles[0].isOn, toggles[1].isOn, toggles[2].isOn });

			group.SetSelectedIndex(2);
			Assert.Equal(new[] { 1, 2 }, selections);
			Assert.Equal(new[] { false, false, true }, new[] { toggles[0].isOn, toggles[1].isOn, toggles[2].isOn });
		}

		[Fact]
		public void RadioButtons_AnIndexOutOfRangeLogsAndTheCurrentIndexRaisesNothing()
		{
			List<int> selections = new List<int>();
			TSRadioButtonGroup group = RadioGroup(out Toggle[] toggles, selections);
			group.SetSelectedIndex(0);

			// Indices 3 and -1 fall outside the three options and log the error. Index 0 is
			// already current, so none of the three calls adds to selections, and toggle 0 stays
			// on.
			group.SetSelectedIndex(3);
			group.SetSelectedIndex(-1);
			group.SetSelectedIndex(0);

			Assert.Contains("Error: TSRadioButtonGroup:SetSelectedIndex: IndexOutOfBounds", log.ToString());
			Assert.Equal(new[] { 0 }, selections);
			Assert.Equal(new[] { true, false, false }, new[] { toggles[0].isOn, toggles[1].isOn, toggles[2].isOn });
		}
	}
}
