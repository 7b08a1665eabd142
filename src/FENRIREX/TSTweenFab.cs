using UnityEngine;

namespace FENRIREX
{
	/// <summary>
	/// A prefab of UITweeners that a TSPlayableTweenObject copies under its group's tweenTarget.
	/// It is enabled while its tweens play and disables itself once they have finished.
	/// </summary>
	public class TSTweenFab : MonoBehaviour
	{
		TSEffectsGroup owner;
		AnimationOrTween.Direction playDirection = AnimationOrTween.Direction.Forward;
		UITweener[] tweens = new UITweener[0];

		internal void Init(TSEffectsGroup owner, AnimationOrTween.Direction playDirection)
		{
			this.owner = owner;
			this.playDirection = playDirection;
			tweens = GetComponentsInChildren<UITweener>(true);
		}

		/// <summary>
		/// True once it has disabled itself, so that it agrees with `enabled`, which its owner's
		/// whenFinished check reads.
		/// </summary>
		internal bool IsFinished => !enabled;

		internal void PlayInternal(AnimationOrTween.TweenAction action, bool forward)
		{
			for (int i = 0; i < tweens.Length; i++)
			{
				UITweener tween = tweens[i];

				switch (action)
				{
					case AnimationOrTween.TweenAction.Play:
						// Like TSPlayTween.Play: an inactive target is activated once per play.
						if (!owner.activated && !owner.tweenTarget.activeSelf)
						{
							owner.activated = true;
							owner.tweenTarget.SetActive(true);
						}

						enabled = true;
						if (playDirection == AnimationOrTween.Direction.Toggle)
						{
							tween.Toggle();
							break;
						}

						bool playForward = playDirection == AnimationOrTween.Direction.Reverse ? !forward : forward;
						if (owner.onActivation == TSEffectsGroup.ResetOnPlay.RestartTween || (owner.onActivation == TSEffectsGroup.ResetOnPlay.RestartIfNotPlaying && !tween.enabled))
						{
							tween.Play(playForward);
							tween.ResetToBeginning();
						}
						tween.Play(playForward);
						break;

					case AnimationOrTween.TweenAction.Stop:
						tween.enabled = false;
						break;

					case AnimationOrTween.TweenAction.ResetToBeginning:
						tween.ResetToBeginning();
						break;

					case AnimationOrTween.TweenAction.SetStartToCurrentValue:
						tween.SetStartToCurrentValue();
						break;

					case AnimationOrTween.TweenAction.SetEndToCurrentValue:
						tween.SetEndToCurrentValue();
						break;
				}
			}
		}

		internal void ResetTween()
		{
			for (int i = 0; i < tweens.Length; i++)
				tweens[i].ResetToBeginning();
		}

		/// <summary>
		/// Disables itself once none of its tweens is still playing.
		/// </summary>
		void Update()
		{
			for (int i = 0; i < tweens.Length; i++)
			{
				if (tweens[i].enabled)
					return;
			}
			enabled = false;
		}
	}
}
