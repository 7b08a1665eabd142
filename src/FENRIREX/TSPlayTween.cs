using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace FENRIREX
{
	/// <summary>
	/// Plays UITweener components in response to UI events, pairing each trigger with its opposite
	/// event for reverse play.
	/// </summary>
	[AddComponentMenu("FENRIREX/Interaction/TS Play Tween")]
	public class TSPlayTween : MonoBehaviour,
	IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDropHandler, ISelectHandler, IDeselectHandler
	{
		#region enums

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
			OnDrop
		}


		enum ResetOnPlay
		{
			ContinueFromCurrent,
			RestartTween,
			RestartIfNotPlaying
		}

		#endregion

		public static TSPlayTween current;

		/// <summary>
		/// If there are multiple tweens, you can choose which ones get activated by changing their group.
		/// </summary>
		[Tooltip("If there are multiple tweens, you can choose which ones get activated by changing their group.")]
		public List<UITweener> tweenGroups = new List<UITweener>();


		/// <summary>
		/// Target on which there is one or more tween.
		/// </summary>
		[Tooltip("Target on which there is one or more tween.")]
		public GameObject tweenTarget;


		/// <summary>
		/// Direction to tween in.
		/// </summary>
		[Tooltip("Direction to tween in.")]
		public AnimationOrTween.Direction playDirection = AnimationOrTween.Direction.Forward;


		/// <summary>
		/// What to do if the tweenTarget game object is currently disabled.
		/// </summary>
		[Tooltip("What to do if the tweenTarget game object is currently disabled.")]
		public AnimationOrTween.EnableCondition ifTargetDisabledOnPlay = AnimationOrTween.EnableCondition.DoNothing;


		/// <summary>
		/// Whether the tween will be reset to the start or end when activated. If not, it will continue from where it currently is.
		/// </summary>
		[Tooltip("Whether the tween will be reset to the start or end when activated. If not, it will continue from where it currently is.")]
		[SerializeField]
		ResetOnPlay onActivation = ResetOnPlay.ContinueFromCurrent;

		/// <summary>
		/// What to do with the tweenTarget after the tween finishes.
		/// </summary>
		[Tooltip("What to do with the tweenTarget after the tween finishes.")]
		public AnimationOrTween.DisableCondition whenFinished = AnimationOrTween.DisableCondition.DoNotDisable;


		/// <summary>
		/// The condition to start tweening.
		/// </summary>
		[Tooltip("The condition to start tweening.")]
		public CustomEventTriggerType triggerCondition;


		/// <summary>
		/// Event delegates called when the animation finishes.
		/// </summary>
		[Tooltip("Event delegates called when the animation finishes.")]
		public UnityEvent onFinished = new UnityEvent();
		

		int mActive = 0;

		// Set by Play and cleared when Update deactivates the target, so nothing is deactivated
		// before a play has finished.
		bool mPlayed = false;


		void Start()
		{
			if (tweenTarget == null)
				tweenTarget = gameObject;
		}

		/// <summary>
		/// Allows tweens to play without any trigger condition.
		/// </summary>
		public void Play(bool forward)
		{
			mActive = 0;
			// Play may run before Start, so the null target is resolved here as well.
			GameObject go = tweenTarget == null ? gameObject : tweenTarget;

			if (!go.activeInHierarchy)
			{
				// Unlike TSEffectsGroup, any value other than EnableThenPlay just returns without
				// raising onFinished.
				if (ifTargetDisabledOnPlay != AnimationOrTween.EnableCondition.EnableThenPlay)
					return;

				go.SetActive(true);
			}

			mPlayed = true;
			if (tweenGroups.Count == 0)
			{
				// No tween groups -- disable the game object.
				if (whenFinished != AnimationOrTween.DisableCondition.DoNotDisable)
					go.SetActive(false);
			}
			else
			{
				bool activated = false;

				//only reverse the tween, when weve selected Forward, or Reverse. Not Toggle.
				if (playDirection == AnimationOrTween.Direction.Reverse)
					forward = !forward;

				// Run through all existing tweens
				for (int i = 0, imax = tweenGroups.Count; i < imax; i++)
				{
					UITweener tween = tweenGroups[i];

					// If the tween is disabled, re-enable it for the duration of the tween
					if (!activated && !go.activeSelf)
					{
						activated = true;
						go.SetActive(true);
					}

					// Counts the tweens started in this call; OnFinished raises onFinished when it
					// drops back to zero. The listener is added below once per play, so an earlier
					// play's is removed first.
					tween.onFinished.RemoveListener(OnFinished);
					++mActive;

					if (playDirection == AnimationOrTween.Direction.Toggle)
					{
						// Ensure that when the animation finishes, the toggle counter is reset
						tween.onFinished.AddListener(OnFinished);
						tween.Toggle();
					}
					else
					{
						if (onActivation == ResetOnPlay.RestartTween || (onActivation == ResetOnPlay.RestartIfNotPlaying && !tween.enabled))
						{
							// Play is called before ResetToBeginning so the tween's direction is
							// set first, which makes the reset jump to the matching start or end.
							tween.Play(forward);
							tween.ResetToBeginning();
						}

						// Ensure that when the animation finishes, the toggle counter is reset
						tween.onFinished.AddListener(OnFinished);
						tween.Play(forward);
					}
				}
			}
		}
		
		#region UIEvents

		void OnFinished(UITweener tween)
		{
			// current exposes the sender to onFinished listeners, and the null check keeps nested
			// finishes from re-entering.
			if (--mActive == 0 && current == null)
			{
				current = this;
				onFinished.Invoke();
				current = null;
			}
		}

		/// <summary>
		/// Every pair of events is symmetric here: the opposite event always plays in reverse, with
		/// no alsoPlayReverse option.
		/// </summary>
		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (triggerCondition == CustomEventTriggerType.OnDrag) Play(true);
			else if (triggerCondition == CustomEventTriggerType.OnDrop) Play(false);
		}

		public virtual void OnDrop(PointerEventData eventData)
		{
			if (triggerCondition == CustomEventTriggerType.OnDrag) Play(false);
			else if (triggerCondition == CustomEventTriggerType.OnDrop) Play(true);
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			if (triggerCondition == CustomEventTriggerType.OnHoverEnter) Play(true);
			else if (triggerCondition == CustomEventTriggerType.OnHoverExit) Play(false);
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			if (triggerCondition == CustomEventTriggerType.OnHoverExit) Play(true);
			else if (triggerCondition == CustomEventTriggerType.OnHoverEnter) Play(false);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (triggerCondition == CustomEventTriggerType.OnPress) Play(true);
			else if (triggerCondition == CustomEventTriggerType.OnRelease) Play(false);
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (triggerCondition == CustomEventTriggerType.OnRelease) Play(true);
			else if (triggerCondition == CustomEventTriggerType.OnPress) Play(false);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (triggerCondition == CustomEventTriggerType.OnClick) Play(true);
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
			if (triggerCondition == CustomEventTriggerType.OnSelect) Play(true);
			else if (triggerCondition == CustomEventTriggerType.OnDeselect) Play(false);
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
			if (triggerCondition == CustomEventTriggerType.OnSelect) Play(false);
			else if (triggerCondition == CustomEventTriggerType.OnDeselect) Play(true);
		}
		#endregion

		void Update()
		{
			if (Application.isEditor && !Application.isPlaying) return;
			
			// This runs every frame once something was played, so once all tweens are idle and
			// their direction matches whenFinished, the target is deactivated.
			if(mPlayed && whenFinished != AnimationOrTween.DisableCondition.DoNotDisable && tweenGroups != null)
			{
				// Disable the game object if all animations are finished
				bool goTogether = true;
				bool shouldDisable = true;
				//we need 'Toggle'/Direction all tweens together for the object to disable.
				for (int i = 0, imax = tweenGroups.Count; i < imax; i++)
				{
					UITweener tween = tweenGroups[i];
					// If there is an animation active, don't do anything
					if (tween.enabled)
					{
						goTogether = false;
						break;
					}
					
					//only disable when all tweens 'Finished Direction' match
					if ((int)tween.direction != (int)whenFinished)
					{
						shouldDisable = false;
					}
					
				}
				if (goTogether)
				{
					if (shouldDisable)
					{
						tweenTarget.SetActive(false);
						mPlayed = false;
					}
				}
			}
		}
	}
}
