/*
 * Base for every item an effects group plays: Play either calls PlayInternal at once or, with a
 * nonzero startDelay, arms a countdown. The owner calls Update every frame to run that countdown
 * down before playing in the stored direction. Subclasses override PlayInternal, IsFinished and
 * UpdateName.
 */
using System;
using UnityEngine;

namespace FENRIREX
{
	[Serializable]
	public class TSPlayableObject
	{
		[SerializeField, HideInInspector]
		protected string dynamicName = null;
		
		[SerializeField]
		float startDelay = 0f;

		[SerializeField]
		bool unscaledTime = false;

		float timeToPlay;
		bool playAfterTime;
		bool cachedPlayDirection;
		
		protected virtual void PlayInternal(bool forward)
		{
			
		}

		internal virtual bool IsFinished()
		{
			return true;
		}

		/// <summary>
		/// True while a play waits for its startDelay.
		/// </summary>
		internal bool IsWaiting => playAfterTime;

		/// <summary>
		/// An item waiting for its startDelay is not finished, whatever IsFinished says.
		/// </summary>
		internal bool IsDone() => !IsWaiting && IsFinished();

		
		internal virtual void UpdateName(int index)
		{
			dynamicName = string.Format("Element ({0})", index);
		}

		/// <summary>
		/// A second Play during the delay restarts the countdown and replaces the stored direction.
		/// </summary>
		internal void Play(bool forward)
		{
			if (startDelay == 0f)
			{
				PlayInternal(forward);
			}
			else
			{
				timeToPlay = startDelay;
				cachedPlayDirection = forward;
				playAfterTime = true;
			}
		}
		
		/// <summary>
		/// With startDelay 0.5 at 60 fps (about 0.0167 s a frame), the item plays once the
		/// remaining time drops below zero, after about 30 frames. unscaledTime makes the countdown
		/// ignore Time.timeScale.
		/// </summary>
		internal void Update()
		{
			if (playAfterTime)
			{
				if (unscaledTime)
					timeToPlay -= Time.unscaledDeltaTime;
				else
					timeToPlay -= Time.deltaTime;

				if (timeToPlay < 0f)
				{
					playAfterTime = false;
					PlayInternal(cachedPlayDirection);
				}
			}
		}
	}
}
