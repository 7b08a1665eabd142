/*
 * Playable item backed by a TSTweenFab prefab. InitTweenFab, called from the owning group's Init,
 * either adopts an instance already shared on the target or instantiates the prefab under the
 * target and initializes it with the owner and playDirection. Play passes tweenAction and
 * direction to that instance, and enabled and IsFinished read its state.
 */
using System;
using UnityEngine;

namespace FENRIREX
{
	[Serializable]
	public class TSPlayableTweenObject : TSPlayableObject
	{
		[SerializeField]
		TSTweenFab tweenFab = null;

		[SerializeField]
		public AnimationOrTween.TweenAction tweenAction = AnimationOrTween.TweenAction.Play;
		
		[SerializeField]
		public AnimationOrTween.Direction playDirection = AnimationOrTween.Direction.Forward;

		internal TSEffectsGroup owner;
		
		[HideInInspector]
		public Action onTweenFinished;

		TSTweenFab tweenFabInstanceValue;
		
		public TSTweenFab tweenFabInstance { get => tweenFabInstanceValue; private set => tweenFabInstanceValue = value; }
		
		/// <summary>
		/// False until InitTweenFab has set an instance; the group's Update uses it to tell whether
		/// the tween is still running.
		/// </summary>
		public bool enabled => tweenFabInstance != null && tweenFabInstance.enabled;

		/// <summary>
		/// This prefab name is the key the group uses to share instances on a target.
		/// </summary>
		public string TweenFabName => tweenFab.name;

		internal override void UpdateName(int index)
		{
			if (tweenFab != null)
				dynamicName = string.Format("{0} ({1})", tweenFab.name, index);
			else
				base.UpdateName(index);
        	}

		protected override void PlayInternal(bool forward)
		{
			if (tweenFabInstance != null)
				tweenFabInstance.PlayInternal(tweenAction, forward);
		}

		internal override bool IsFinished()
		{
			if (tweenFabInstance == null)
				return true;
			
			return tweenFabInstance.IsFinished;
		}

		/// <summary>
		/// A shared instance that is handed in always replaces the current one; otherwise a copy is
		/// made only if none exists yet, so repeated calls do not create duplicates. The group
		/// stores the returned instance for sharing.
		/// </summary>
		internal TSTweenFab InitTweenFab(TSEffectsGroup owner, TSTweenFab instance)
		{
			this.owner = owner;
			
			if(instance != null)
				tweenFabInstance = instance;
			else
			{
				if (tweenFabInstance == null)
				{
					tweenFabInstance = UnityEngine.Object.Instantiate<TSTweenFab>(tweenFab, owner.tweenTarget.transform);
					tweenFabInstance.Init(owner, playDirection);
				}
			}
			
			return tweenFabInstance;
		}

		internal void ResetTweensManual()
		{
			if (tweenFabInstance != null)
				tweenFabInstance.ResetTween();
		}
	}
}
