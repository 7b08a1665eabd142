using UnityEngine;

/// <summary>
/// Fades the CanvasRenderer on its object or its nearest parent from one alpha to another.
/// </summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	CanvasRenderer mRenderer;

	CanvasRenderer cachedRenderer
	{
		get
		{
			if (mRenderer == null)
				mRenderer = GetComponentInParent<CanvasRenderer>();
			return mRenderer;
		}
	}

	public override void SetStartToCurrentValue()
	{
		from = cachedRenderer.GetAlpha();
	}

	public override void SetEndToCurrentValue()
	{
		to = cachedRenderer.GetAlpha();
	}

	protected override void OnUpdate(float factor)
	{
		cachedRenderer.SetAlpha(Mathf.Lerp(from, to, factor));
	}
}
