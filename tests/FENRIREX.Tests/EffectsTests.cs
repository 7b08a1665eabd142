using System.Collections.Generic;
using System.Linq;
using FENRIREX;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Direction = AnimationOrTween.Direction;
using EnableCondition = AnimationOrTween.EnableCondition;

namespace FENRIREX.Tests
{
	public class EffectsTests : SceneTest
	{
		static readonly PointerEventData Pointer = new PointerEventData(null);

		/// <summary>A fade from 0 to 1, waiting for a trigger as a scene's tweens do.</summary>
		static TweenAlpha Fade(GameObject go, float duration)
		{
			TweenAlpha tween = go.AddComponent<TweenAlpha>();
			tween.from = 0f;
			tween.duration = duration;
			tween.enabled = false;
			return tween;
		}

		static float Alpha(Component component)
		{
			return component.GetComponent<CanvasRenderer>().GetAlpha();
		}

		TSPlayTween PlayTween(out TweenAlpha[] tweens, out int[] finished)
		{
			GameObject target = new GameObject("Target");
			target.AddComponent<CanvasRenderer>();
			GameObject inner = Child("Inner", target.transform);
			inner.AddComponent<CanvasRenderer>();
			tweens = new[] { Fade(target, 0.1f), Fade(inner, 0.2f) };

			TSPlayTween playTween = new GameObject("Trigger").AddComponent<TSPlayTween>();
			playTween.tweenTarget = target;
			playTween.tweenGroups.AddRange(tweens);
			playTween.triggerCondition = TSPlayTween.CustomEventTriggerType.OnHoverEnter;
			int[] count = finished = new int[1];
			playTween.onFinished.AddListener(() => count[0]++);
			return playTween;
		}

		[Fact]
		public void TSPlayTween_HoverPlaysForwardAndBackAndRaisesOnFinishedOnceBothHaveEnded()
		{
			TSPlayTween playTween = PlayTween(out TweenAlpha[] tweens, out int[] finished);

			playTween.OnPointerEnter(Pointer);
			RunFrames(3);
			Assert.Equal(1f, Alpha(tweens[0]));
			Assert.Equal(0f, finished[0]);
			RunFrames(2);
			Assert.Equal(1f, Alpha(tweens[1]));
			Assert.Equal(1, finished[0]);

			playTween.OnPointerExit(Pointer);
			RunFrames(3);
			Assert.Equal(0f, Alpha(tweens[0]));
			Assert.Equal(1, finished[0]);
			RunFrames(2);
			Assert.Equal(new[] { Direction.Reverse, Direction.Reverse }, new[] { tweens[0].direction, tweens[1].direction });
			Assert.Equal(0f, Alpha(tweens[1]));
			Assert.Equal(2, finished[0]);
		}

		[Fact]
		public void TSPlayTween_ReverseFlipsTheEventsToggleTogglesAndRestartTweenStartsOver()
		{
			TSPlayTween playTween = PlayTween(out TweenAlpha[] tweens, out _);
			playTween.playDirection = Direction.Reverse;
			playTween.OnPointerEnter(Pointer);
			Assert.Equal(Direction.Reverse, tweens[0].direction);
			RunFrames(1);

			playTween.playDirection = Direction.Toggle;
			playTween.OnPointerEnter(Pointer);
			Assert.Equal(Direction.Forward, tweens[0].direction);
			RunFrames(5);
			playTween.OnPointerEnter(Pointer);
			Assert.Equal(Direction.Reverse, tweens[0].direction);
			RunFrames(5);

			playTween.playDirection = Direction.Forward;
			playTween.OnPointerEnter(Pointer);
			RunFrames(5);
			playTween.OnPointerEnter(Pointer);
			Assert.Equal(1f, Alpha(tweens[0]));
			Set(playTween, "onActivation", 1);
			playTween.OnPointerEnter(Pointer);
			Assert.Equal(0f, Alpha(tweens[0]));
		}

		[Fact]
		public void TSPlayTween_DisableAfterForwardDeactivatesTheTargetAfterAForwardPlayOnly()
		{
			TSPlayTween playTween = PlayTween(out _, out _);
			playTween.whenFinished = AnimationOrTween.DisableCondition.DisableAfterForward;
			RunFrames(1);
			Assert.True(playTween.tweenTarget.activeSelf);

			playTween.OnPointerExit(Pointer);
			RunFrames(5);
			Assert.True(playTween.tweenTarget.activeSelf);

			playTween.OnPointerEnter(Pointer);
			RunFrames(5);
			Assert.False(playTween.tweenTarget.activeSelf);
		}

		[Fact]
		public void TSPlayTween_ADisabledTargetIsEnabledWithEnableThenPlayAndLeftAloneOtherwise()
		{
			TSPlayTween playTween = PlayTween(out TweenAlpha[] tweens, out _);
			playTween.tweenTarget.SetActive(false);

			playTween.OnPointerEnter(Pointer);
			Assert.False(playTween.tweenTarget.activeSelf);
			Assert.False(tweens[0].enabled);

			playTween.ifTargetDisabledOnPlay = EnableCondition.EnableThenPlay;
			playTween.OnPointerEnter(Pointer);
			Assert.True(playTween.tweenTarget.activeSelf);
			Assert.True(tweens[0].enabled);
		}

		/// <summary>
		/// A group on its own object whose target has a CanvasRenderer, with one item of each kind:
		/// a tween prefab fading the target in over 0.1 s, audio of 0.2 s after a 0.2 s delay, so
		/// that it starts after the others have ended, an animation of 0.1 s, a particle system of
		/// 0.1 s and a custom item.
		/// </summary>
		class Effects
		{
			public TSEffectsGroup group;
			public GameObject target;
			public TSTweenFab prefab;
			public AudioSource audio;
			public Animation animation;
			public ParticleSystem particles;
			public int finished;
		}

		Effects Group(TSEffectsGroup.CustomEventTriggerType trigger = TSEffectsGroup.CustomEventTriggerType.OnClick, TSTweenFab prefab = null, GameObject target = null)
		{
			Effects effects = new Effects();
			effects.target = target ?? new GameObject("Target");
			if (target == null)
				effects.target.AddComponent<CanvasRenderer>().SetAlpha(0f);
			effects.prefab = prefab ?? FadeInPrefab();

			GameObject groupObject = Inactive("Group");
			effects.group = groupObject.AddComponent<TSEffectsGroup>();
			effects.group.tweenTarget = effects.target;
			effects.group.triggerCondition = trigger;
			effects.group.onFinished.AddListener(() => effects.finished++);

			effects.audio = Child("Audio", groupObject.transform).AddComponent<AudioSource>();
			effects.audio.length = 0.2f;
			effects.animation = Child("Animation", groupObject.transform).AddComponent<Animation>();
			effects.animation.clip = new AnimationClip { name = "Open", length = 0.1f };
			effects.particles = Child("Particles", groupObject.transform).AddComponent<ParticleSystem>();
			effects.particles.length = 0.1f;

			Get<List<TSPlayableTweenObject>>(effects.group, "tweens").Add(Item<TSPlayableTweenObject>("tweenFab", effects.prefab));
			TSPlayableAudioObject audio = Item<TSPlayableAudioObject>("audioSource", effects.audio);
			Set(audio, "startDelay", 0.2f);
			Get<List<TSPlayableAudioObject>>(effects.group, "audios").Add(audio);
			Get<List<TSPlayableAnimationObject>>(effects.group, "animations").Add(Item<TSPlayableAnimationObject>("animation", effects.animation));
			Get<List<TSPlayableParticleSystemObject>>(effects.group, "particleSystems").Add(Item<TSPlayableParticleSystemObject>("particleSystem", effects.particles));
			Get<List<TSPlayableObject>>(effects.group, "customs").Add(new TSPlayableObject());
			groupObject.SetActive(true);
			return effects;
		}

		/// <summary>A tween prefab fading its target in over 0.1 s.</summary>
		static TSTweenFab FadeInPrefab()
		{
			TSTweenFab prefab = Prefab("Fade in").AddComponent<TSTweenFab>();
			Fade(prefab.gameObject, 0.1f);
			return prefab;
		}

		static T Item<T>(string field, object value) where T : TSPlayableObject, new()
		{
			T item = new T();
			Set(item, field, value);
			return item;
		}

		[Fact]
		public void TSEffectsGroup_ClickPlaysEveryItemAfterItsDelayAndRaisesOnFinishedOnceWhenTheLastEnds()
		{
			Effects effects = Group();
			RunFrames(1);

			effects.group.OnPointerClick(Pointer);
			Assert.True(effects.animation.isPlaying);
			Assert.True(effects.particles.isPlaying);
			Assert.False(effects.audio.isPlaying);

			RunFrames(5);
			Assert.Equal(1f, effects.target.GetComponent<CanvasRenderer>().GetAlpha());
			Assert.True(effects.audio.isPlaying);
			Assert.Equal(0, effects.finished);

			RunFrames(5);
			Assert.Equal(1, effects.finished);
			RunFrames(4);
			Assert.Equal(1, effects.finished);
		}

		[Fact]
		public void TSEffectsGroup_PlayOnStartAndPlayByCodePlayTheItems()
		{
			Effects onStart = Group(TSEffectsGroup.CustomEventTriggerType.PlayOnStart);
			Effects manual = Group(TSEffectsGroup.CustomEventTriggerType.Manual);

			RunFrames(1);
			Assert.True(onStart.animation.isPlaying);
			Assert.False(manual.animation.isPlaying);

			manual.group.Play(true);
			Assert.True(manual.animation.isPlaying);
		}

		[Fact]
		public void TSEffectsGroup_GroupsOnOneTargetShareTheTweenCopyAndResetTweensManualRewindsIt()
		{
			Effects first = Group();
			Effects second = Group(prefab: first.prefab, target: first.target);
			first.group.Init();
			second.group.Init();
			Assert.Single(first.target.GetComponentsInChildren<TSTweenFab>(true));

			second.group.Play(true);
			RunFrames(4);
			Assert.Equal(1f, first.target.GetComponent<CanvasRenderer>().GetAlpha());

			first.group.ResetTweensManual();
			Assert.Equal(0f, first.target.GetComponent<CanvasRenderer>().GetAlpha());
		}

		[Fact]
		public void TSEffectsGroup_ATweenItemsActionStopsResetsOrTakesTheCurrentValue()
		{
			Effects effects = Group(TSEffectsGroup.CustomEventTriggerType.Manual);
			TSPlayableTweenObject item = Get<List<TSPlayableTweenObject>>(effects.group, "tweens")[0];
			CanvasRenderer renderer = effects.target.GetComponent<CanvasRenderer>();
			effects.group.Play(true);
			RunFrames(1);
			Assert.Equal(0.5f, renderer.GetAlpha());

			item.tweenAction = AnimationOrTween.TweenAction.Stop;
			effects.group.Play(true);
			RunFrames(2);
			Assert.Equal(0.5f, renderer.GetAlpha());

			item.tweenAction = AnimationOrTween.TweenAction.SetStartToCurrentValue;
			effects.group.Play(true);
			renderer.SetAlpha(1f);
			item.tweenAction = AnimationOrTween.TweenAction.ResetToBeginning;
			effects.group.Play(true);
			Assert.Equal(0.5f, renderer.GetAlpha());
		}

		[Fact]
		public void TSEffectsGroup_AudioWithoutASourceGoesToTheHookAndReverseAudioIsSilent()
		{
			GameObject groupObject = Inactive("Group");
			TSEffectsGroup group = groupObject.AddComponent<TSEffectsGroup>();
			Get<List<TSPlayableAudioObject>>(group, "audios").Add(Item<TSPlayableAudioObject>("audioName", "click"));
			int finished = 0;
			group.onFinished.AddListener(() => finished++);
			groupObject.SetActive(true);
			List<string> played = new List<string>();
			TSPlayableAudioObject.onPlayAudio = played.Add;
			try
			{
				group.Play(false);
				group.Play(true);
				RunFrames(1);
			}
			finally
			{
				TSPlayableAudioObject.onPlayAudio = null;
			}

			Assert.Equal(new[] { "click" }, played);
			Assert.Equal(1, finished);
		}

		[Fact]
		public void TSEffectsGroup_AnInactiveTargetIsHandledAsIfTargetDisabledOnPlaySays()
		{
			Effects effects = Group();
			effects.target.SetActive(false);

			effects.group.Play(true);
			Assert.Equal(1, effects.finished);
			Assert.False(effects.animation.isPlaying);

			effects.group.ifTargetDisabledOnPlay = EnableCondition.PlayAnyway;
			effects.group.Play(true);
			Assert.True(effects.animation.isPlaying);

			effects.target.SetActive(false);
			effects.group.ifTargetDisabledOnPlay = EnableCondition.EnableThenPlay;
			effects.group.Play(true);
			Assert.True(effects.target.activeSelf);
		}

		[Fact]
		public void TSEffectsGroup_DisableAfterForwardDeactivatesTheTargetOnceADelayedTweenItemHasFinished()
		{
			// Tween-only groups, one sitting on its own target and one beside it, each fading the
			// target in over 0.1 s after a delay of 0.1 s.
			GameObject[] targets = { Inactive("Target"), Inactive("Target") };
			GameObject[] groupObjects = { targets[0], Inactive("Group") };
			int finished = 0;
			for (int i = 0; i < 2; i++)
			{
				targets[i].AddComponent<CanvasRenderer>().SetAlpha(0f);
				TSPlayableTweenObject item = Item<TSPlayableTweenObject>("tweenFab", FadeInPrefab());
				Set(item, "startDelay", 0.1f);
				TSEffectsGroup group = groupObjects[i].AddComponent<TSEffectsGroup>();
				group.tweenTarget = targets[i];
				group.whenFinished = AnimationOrTween.DisableCondition.DisableAfterForward;
				group.onFinished.AddListener(() => finished++);
				Get<List<TSPlayableTweenObject>>(group, "tweens").Add(item);
				targets[i].SetActive(true);
				groupObjects[i].SetActive(true);
				group.Play(true);
			}

			RunFrames(4);
			Assert.Equal(new[] { true, true }, new[] { targets[0].activeSelf, targets[1].activeSelf });
			Assert.Equal(0.5f, targets[0].GetComponent<CanvasRenderer>().GetAlpha());
			Assert.Equal(0, finished);

			RunFrames(4);
			Assert.Equal(1f, targets[1].GetComponent<CanvasRenderer>().GetAlpha());
			Assert.Equal(new[] { false, false }, new[] { targets[0].activeSelf, targets[1].activeSelf });
			Assert.Equal(2, finished);
		}

		[Fact]
		public void TSEffectsGroup_DisablingMidPlayRaisesOnFinishedWhenSetTo()
		{
			Effects raising = Group();
			Effects quiet = Group();
			quiet.group.raiseOnFinishedOnDisable = false;
			raising.group.Play(true);
			quiet.group.Play(true);

			raising.group.enabled = false;
			quiet.group.enabled = false;

			Assert.Equal(1, raising.finished);
			Assert.Equal(0, quiet.finished);
		}

		[Fact]
		public void TSEffectsGroup_AlsoPlayReverseMakesTheOppositeEventPlayInReverse()
		{
			Effects once = Group(TSEffectsGroup.CustomEventTriggerType.OnHoverEnter);
			Effects both = Group(TSEffectsGroup.CustomEventTriggerType.OnHoverEnter);
			Effects select = Group(TSEffectsGroup.CustomEventTriggerType.OnSelect);
			Effects deselect = Group(TSEffectsGroup.CustomEventTriggerType.OnDeselect);
			both.group.alsoPlayReverse = true;
			once.group.onActivation = both.group.onActivation = TSEffectsGroup.ResetOnPlay.ContinueFromCurrent;
			once.group.OnPointerEnter(Pointer);
			both.group.OnPointerEnter(Pointer);
			select.group.OnSelect(Pointer);
			deselect.group.OnSelect(Pointer);
			RunFrames(3);

			once.group.OnPointerExit(Pointer);
			both.group.OnPointerExit(Pointer);
			select.group.OnDeselect(Pointer);
			deselect.group.OnDeselect(Pointer);
			RunFrames(3);

			Assert.Equal(new[] { 1f, 0f, 1f, 1f }, new[] { once, both, select, deselect }.Select(effects => effects.target.GetComponent<CanvasRenderer>().GetAlpha()));
		}

		[Fact]
		public void TSEffectsGroup_OnValidateInTheEditorNamesEachElementAfterItsObjectAndIndex()
		{
			Effects effects = Group();
			Application.isEditor = true;

			EngineHost.Validate(effects.group);

			string NameOf<T>(string list) => Get<string>(Get<List<T>>(effects.group, list)[0], "dynamicName");
			Assert.Equal("Fade in (0)", NameOf<TSPlayableTweenObject>("tweens"));
			Assert.Equal("Audio (0)", NameOf<TSPlayableAudioObject>("audios"));
			Assert.Equal("Animation - Open (0)", NameOf<TSPlayableAnimationObject>("animations"));
			Assert.Equal("Particles (0)", NameOf<TSPlayableParticleSystemObject>("particleSystems"));
			Assert.Equal("Element (0)", NameOf<TSPlayableObject>("customs"));
		}
	}
}
