/*
 * Playable item that starts a legacy Animation component and counts as finished once it stops
 * playing; with no Animation assigned it plays nothing and is done at once.
 */
using System;
using UnityEngine;

namespace FENRIREX
{
	[Serializable]
	public class TSPlayableAnimationObject : TSPlayableObject
	{
		[SerializeField]
		Animation animation = null;

		internal override void UpdateName(int index)
		{
			if (animation != null)
			{
				if (animation.clip != null)
					dynamicName = string.Format("{0} - {1} ({2})", animation.name, animation.clip.name, index);
				else
					dynamicName = string.Format("{0} ({1})", animation.name, index);
			}
			else
				base.UpdateName(index);
        	}

		/// <summary>
		/// The direction is ignored; the component's default clip always plays.
		/// </summary>
		protected override void PlayInternal(bool forward)
		{
			if (animation != null)
				animation.Play();
		}

		internal override bool IsFinished()
		{
			if (animation != null)
				return !animation.isPlaying;
			
			return true;
		}
	}
}
