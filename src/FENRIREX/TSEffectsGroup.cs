/*
 * Plays a configured set of effects (tween prefabs, audio, legacy animations, particle systems and
 * custom playables) together when a chosen pointer, drag or selection event fires, on Start, or
 * when Play is called directly. Init gives each tween item a TSTweenFab instance, shared through a
 * static dictionary per target GameObject and prefab name so groups on the same target reuse one
 * instance. Play starts every item in one direction. Each frame while playing, Update advances
 * every item's start delay and raises onFinished once all items report done. OnDisable can raise
 * onFinished early, and the event handlers map triggerCondition and alsoPlayReverse to Play(true)
 * or Play(false).
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace FENRIREX
{
	[System.Serializable]
	public class TSEffectsGroup : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDropHandler, ISelectHandler, IDeselectHandler
	{
		/// <summary>
		/// Static, so it changes selection handling for every group at once; OnSelect and
		/// OnDeselect read it.
		/// </summary>
		public static bool SelectIsAlsoHover = false;

		/// <summary>
		/// The condition to start tweening.
		/// </summary>
		public enum CustomEventTriggerType
		{
			Manual,
			OnClick,
			OnHoverEnter,
			OnHoverExit,
			OnPress,
			OnRelease,
			OnSelect,
			OnDeselect,
			OnDrag,
			OnDrop,
			/// <summary>
			/// Handled only in Start, which plays forward once after Init.
			/// </summary>
			PlayOnStart
		}

		public enum ResetOnPlay
		{
			ContinueFromCurrent,
			RestartTween,
			RestartIfNotPlaying
		}

		[HideInInspector]
		public string groupName;

		[HideInInspector]
		public GameObject tweenTarget;

		/// <summary>
		/// What to do if the tweenTarget game object is currently disabled.
		/// </summary>
		[HideInInspector]
		public AnimationOrTween.EnableCondition ifTargetDisabledOnPlay = AnimationOrTween.EnableCondition.DoNothing;

		/// <summary>
		/// The condition to start tweening.
		/// </summary>
		[HideInInspector]
		public CustomEventTriggerType triggerCondition;

		/// <summary>
		/// Whether the tween will be reset to the start or end when activated. If not, it will continue from where it currently is.
		/// </summary>
		[HideInInspector]
		public ResetOnPlay onActivation = ResetOnPlay.RestartTween;

		/// <summary>
		/// What to do with the tweenTarget after the animation finishes.
		/// </summary>
		[HideInInspector]
		public AnimationOrTween.DisableCondition whenFinished = AnimationOrTween.DisableCondition.DoNotDisable;

		[HideInInspector]
		public bool raiseOnFinishedOnDisable = true;

		/// <summary>
		/// When set, the opposite event plays the group backwards, such as hover exit for an
		/// OnHoverEnter group; OnClick, Manual and PlayOnStart have no opposite event.
		/// </summary>
		[HideInInspector]
		public bool alsoPlayReverse;
		
		[SerializeField, Space]
		List<TSPlayableTweenObject> tweens = new List<TSPlayableTweenObject>();

		[SerializeField]
		List<TSPlayableAudioObject> audios = new List<TSPlayableAudioObject>();
		
		[SerializeField]
		List<TSPlayableAnimationObject> animations = new List<TSPlayableAnimationObject>();
		
		[SerializeField]
		List<TSPlayableParticleSystemObject> particleSystems = new List<TSPlayableParticleSystemObject>();

		[SerializeField]
		List<TSPlayableObject> customs = new List<TSPlayableObject>();

		public UnityEvent onFinished = new UnityEvent();

		public static TSEffectsGroup current;

		/// <summary>
		/// Gates all per-frame work in Update; set by Play and cleared when every item reports
		/// done, or by OnDisable.
		/// </summary>
		private bool isPlaying = false;
		private bool didTriggerFinished = false;
		private bool isInitialized = false;
		private bool activatedValue;
		
		[HideInInspector]
		public Guid editorGuid = Guid.NewGuid();

		/// <summary>
		/// Keyed by target GameObject, then by tween prefab name, so groups that share a target and
		/// list the same prefab drive one instance rather than each spawning its own.
		/// </summary>
		static Dictionary<GameObject, Dictionary<string, TSTweenFab>> tweenFabInstances = new Dictionary<GameObject, Dictionary<string, TSTweenFab>>();
		
		internal int mActive = 0;

		/// <summary>
		/// Init guards itself, so an earlier call made through Play or ResetTweensManual does not
		/// run it twice.
		/// </summary>
		void Start()
		{
			if (!isInitialized)
				Init();

			if(triggerCondition == CustomEventTriggerType.PlayOnStart)
				Play(true);
		}

		public void Init()
		{
			if(isInitialized)
				return;

			// The target must be set before the dictionary work below, since it is the key.
			if (tweenTarget == null)
				tweenTarget = gameObject;
			
			if (!tweenFabInstances.ContainsKey(tweenTarget))
				tweenFabInstances.Add(tweenTarget, new Dictionary<string, TSTweenFab>());
			
			for(int i = 0; i < tweens.Count; i++)
			{
				TSPlayableTweenObject tween = tweens[i];

				if(tween == null) continue;
				
				//look for existing tweenFab on tweenTarget
				string tweenFabName = tween.TweenFabName;
				TSTweenFab tweenFabToUse = null;
				// If an earlier group on this target already created this prefab's instance, it is
				// handed in; otherwise InitTweenFab creates one, which is registered here for
				// later groups.
				bool foundTargetTweenFab = tweenFabInstances[tweenTarget].TryGetValue(tweenFabName, out tweenFabToUse);
				
				TSTweenFab createdTweenFabInstance = tween.InitTweenFab(this, tweenFabToUse);
				
				//if tweenFab isn't a thing, make one.
				if(!foundTargetTweenFab)
					tweenFabInstances[tweenTarget].Add(tweenFabName, createdTweenFabInstance);
			}
			
			isInitialized = true;
		}

		/// <summary>
		/// The same forward flag goes to every item; tween items also apply their own tweenAction.
		/// </summary>
		public void Play(bool forward)
		{
			if(!isInitialized)
				Init();

			mActive = 0;
			// A target inactive in the hierarchy is handled by ifTargetDisabledOnPlay: PlayAnyway
			// carries on with it inactive, EnableThenPlay activates it first, and any other value
			// raises onFinished at once and plays nothing.
			if (!tweenTarget.activeInHierarchy)
			{
				if (ifTargetDisabledOnPlay != AnimationOrTween.EnableCondition.PlayAnyway)
				{
					if (ifTargetDisabledOnPlay == AnimationOrTween.EnableCondition.EnableThenPlay)
						tweenTarget.SetActive(true);
					else
					{
						onFinished.Invoke();
						return;
					}
				}
			}
			
			// With no tweens and a disabling whenFinished, the target is deactivated at once,
			// although audio and other items still get Play below.
			if (tweens.Count == 0)
			{
				if (whenFinished != AnimationOrTween.DisableCondition.DoNotDisable)
					tweenTarget.SetActive(false);
			}
			else
			{
				activated = false;

				for (int i = 0, imax = tweens.Count; i < imax; i++)
				{
					TSPlayableTweenObject tween = tweens[i];
					// Assigned rather than added, so replaying does not stack handlers on the same
					// item.
					tween.onTweenFinished = OnTweenFinished;
				}
			}

			// Reset before the items start so that Update reports this play's completion.
			didTriggerFinished = false;
			isPlaying = true;

			//trigger each item.
			for(int i = 0; i < tweens.Count; i++)
			{
				tweens[i].Play(forward);
			}
			
			for(int i = 0; i < audios.Count; i++)
			{
				audios[i].Play(forward);
			}
			
			for(int i = 0; i < animations.Count; i++)
			{
				animations[i].Play(forward);
			}
			
			for(int i = 0; i < particleSystems.Count; i++)
			{
				particleSystems[i].Play(forward);
			}
			
			for(int i = 0; i < customs.Count; i++)
			{
				customs[i].Play(forward);
			}
		}

		internal bool activated
		{
			get
			{
				return activatedValue;
			}
			set
			{
				activatedValue = value;
			}
		}

		/// <summary>
		/// Only tween items are reset; audio, animation, particle and custom items are left as they
		/// are. Init runs first so the shared instances exist.
		/// </summary>
		public void ResetTweensManual()
		{
			if(!isInitialized)
				Init();
			
			for(int i = 0; i < tweens.Count; i++)
			{
				tweens[i].ResetTweensManual();
			}
		}

		void Update()
		{
			if (isPlaying)
			{
				// In the editor outside play mode it returns early, so neither deactivation nor
				// item updates happen there.
				if (Application.isEditor && !Application.isPlaying) return;
				
				// Deactivates the target only when no tween instance is still enabled or waiting for
				// its delay, and every playDirection equals whenFinished as an integer, so the two
				// enums must keep matching values.
				if (whenFinished != AnimationOrTween.DisableCondition.DoNotDisable && tweens != null)
				{
					bool goTogether = true;
					bool shouldDisable = true;
					for (int i = 0; i < tweens.Count; i++)
					{
						TSPlayableTweenObject tween = tweens[i];
						// Any item still running or still waiting for its delay postpones the
						// whole decision to a later frame.
						if (tween.enabled || tween.IsWaiting)
						{
							goTogether = false;
							break;
						}
						if ((int)tween.playDirection != (int)whenFinished)
						{
							shouldDisable = false;
						}
					}
					if (goTogether)
					{
						if (shouldDisable)
							tweenTarget.SetActive(false);
					}
				}
				
				// Items are advanced before the done check, so a delay that runs out this frame
				// starts its item before that item is asked whether it has finished.
				for(int i=0; i < tweens.Count; i++)
				{
					tweens[i].Update();
				}
				
				for(int i=0; i < audios.Count; i++)
				{
					audios[i].Update();
				}
				
				for(int i=0; i < animations.Count; i++)
				{
					animations[i].Update();
				}
				
				for(int i=0; i < particleSystems.Count; i++)
				{
					particleSystems[i].Update();
				}
				
				for(int i=0; i < customs.Count; i++)
				{
					customs[i].Update();
				}
				
				if(!didTriggerFinished)
				{
					// Stops at the first item that is not done. With every list empty, done stays
					// true and onFinished fires on the first Update after Play.
					bool done = true;

					//ask each item if they are done.
					for(int i=0; i < tweens.Count; i++)
					{
						if (!done) break;
						done = tweens[i].IsDone();
					}
					for(int i=0; i < audios.Count; i++)
					{
						if (!done) break;
						done = audios[i].IsDone();
					}
					for(int i=0; i < animations.Count; i++)
					{
						if (!done) break;
						done = animations[i].IsDone();
					}
					for(int i=0; i < particleSystems.Count; i++)
					{
						if (!done) break;
						done = particleSystems[i].IsDone();
					}
					for(int i=0; i < customs.Count; i++)
					{
						if (!done) break;
						done = customs[i].IsDone();
					}
					
					if (done)
					{
						// isPlaying is cleared in the same step, so onFinished fires once per
						// Play; only a new Play can fire it again.
						isPlaying = false;
						didTriggerFinished = true;
						onFinished.Invoke();
					}
				}
			}
		}

		/// <summary>
		/// Runs when inspector values change and labels each item from its assigned object and list
		/// index; for example, an audio item at index 2 whose source is named Click becomes "Click
		/// (2)".
		/// </summary>
		void OnValidate()
		{
			if(Application.isEditor)
			{
				for(int i = 0; i < tweens.Count; i++)
				{
					tweens[i].UpdateName(i);
				}
				for(int i = 0; i < audios.Count; i++)
				{
					audios[i].UpdateName(i);
				}
				for(int i = 0; i < animations.Count; i++)
				{
					animations[i].UpdateName(i);
				}
				for(int i = 0; i < particleSystems.Count; i++)
				{
					particleSystems[i].UpdateName(i);
				}
				for(int i = 0; i < customs.Count; i++)
				{
					customs[i].UpdateName(i);
				}
			}
		}

		/// <summary>
		/// By default, disabling mid-play still raises onFinished so listeners waiting on it are
		/// not left hanging; an idle group raises nothing.
		/// </summary>
		void OnDisable()
		{
			if(raiseOnFinishedOnDisable && isPlaying)
			{
				isPlaying = false;
				didTriggerFinished = true;
				onFinished.Invoke();
			}
		}

		/// <summary>
		/// With triggerCondition OnDrag, starting a drag plays forward and a drop plays backwards;
		/// an OnDrop group swaps these, with the reverse half only when alsoPlayReverse is set. The
		/// hover and press handlers below pair their events the same way.
		/// </summary>
		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (triggerCondition == CustomEventTriggerType.OnDrag) Play(true);
			else if (alsoPlayReverse && triggerCondition == CustomEventTriggerType.OnDrop) Play(false);
		}

		public virtual void OnDrop(PointerEventData eventData)
		{
			if (triggerCondition == CustomEventTriggerType.OnDrag) Play(false);
			else if (alsoPlayReverse && triggerCondition == CustomEventTriggerType.OnDrop) Play(true);
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			if (triggerCondition == CustomEventTriggerType.OnHoverEnter) Play(true);
			else if (alsoPlayReverse && triggerCondition == CustomEventTriggerType.OnHoverExit) Play(false);
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			if (triggerCondition == CustomEventTriggerType.OnHoverExit) Play(true);
			else if (alsoPlayReverse && triggerCondition == CustomEventTriggerType.OnHoverEnter) Play(false);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (triggerCondition == CustomEventTriggerType.OnPress) Play(true);
			else if (alsoPlayReverse && triggerCondition == CustomEventTriggerType.OnRelease) Play(false);
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (triggerCondition == CustomEventTriggerType.OnRelease) Play(true);
			else if (alsoPlayReverse && triggerCondition == CustomEventTriggerType.OnPress) Play(false);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (triggerCondition == CustomEventTriggerType.OnClick) Play(true);
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
			if (SelectIsAlsoHover)
			{
				// With SelectIsAlsoHover, selecting an OnHoverEnter group also plays it forward,
				// giving selection the same result as pointer hover.
				if (triggerCondition == CustomEventTriggerType.OnSelect || triggerCondition == CustomEventTriggerType.OnHoverEnter) Play(true);
				else if (alsoPlayReverse && triggerCondition == CustomEventTriggerType.OnDeselect || triggerCondition == CustomEventTriggerType.OnHoverEnter) Play(false);
			}
			else
			{
				if (triggerCondition == CustomEventTriggerType.OnSelect) Play(true);
				else if (alsoPlayReverse && triggerCondition == CustomEventTriggerType.OnDeselect) Play(false);
			}
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
			if (SelectIsAlsoHover)
			{
				// Likewise, deselection plays OnSelect and OnHoverEnter groups backwards when
				// alsoPlayReverse is set.
				if (alsoPlayReverse && (triggerCondition == CustomEventTriggerType.OnSelect || triggerCondition == CustomEventTriggerType.OnHoverEnter)) Play(false);
				else if (triggerCondition == CustomEventTriggerType.OnDeselect) Play(true);
			}
			else
			{
				if (alsoPlayReverse && triggerCondition == CustomEventTriggerType.OnSelect) Play(false);
				else if (triggerCondition == CustomEventTriggerType.OnDeselect) Play(true);
			}
		}
		
		void OnTweenFinished()
		{
			if (--mActive == 0 && current == null)
			{
				current = this;
				current = null;
			}
		}
	}
}
