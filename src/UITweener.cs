using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Moves a factor from 0 to 1 over duration seconds of frame time, or back, and hands it to the
/// subclass to apply. It is enabled while it plays.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;

	public UnityEvent<UITweener> onFinished = new UnityEvent<UITweener>();

	float factor = 0f;
	AnimationOrTween.Direction mDirection = AnimationOrTween.Direction.Forward;

	/// <summary>
	/// The way it plays, or last played.
	/// </summary>
	public AnimationOrTween.Direction direction
	{
		get { return mDirection; }
	}

	/// <summary>
	/// Plays from where it is toward the end, or back toward the start.
	/// </summary>
	public void Play(bool forward)
	{
		mDirection = forward ? AnimationOrTween.Direction.Forward : AnimationOrTween.Direction.Reverse;
		enabled = true;
	}

	/// <summary>
	/// Plays the other way from where it is; from the start that is forward.
	/// </summary>
	public void Toggle()
	{
		Play(factor <= 0f || mDirection == AnimationOrTween.Direction.Reverse);
	}

	/// <summary>
	/// Jumps to the start of its current direction: 0 forward, 1 in reverse.
	/// </summary>
	public void ResetToBeginning()
	{
		factor = mDirection == AnimationOrTween.Direction.Forward ? 0f : 1f;
		OnUpdate(factor);
	}

	public abstract void SetStartToCurrentValue();

	public abstract void SetEndToCurrentValue();

	protected abstract void OnUpdate(float factor);

	void Update()
	{
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		bool forward = mDirection == AnimationOrTween.Direction.Forward;
		factor += forward ? step : -step;
		factor = factor > 1f ? 1f : (factor < 0f ? 0f : factor);
		OnUpdate(factor);

		if (factor == (forward ? 1f : 0f))
		{
			enabled = false;
			onFinished.Invoke(this);
		}
	}
}
