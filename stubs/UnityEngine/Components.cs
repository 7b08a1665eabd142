// A plain stand-in for the Unity engine, not the engine: the built-in components that the
// framework uses. Nothing is drawn; animation, audio and particles play for a set length of
// frame time and then stop.
using System;

namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);

		/// <summary>The size comes from sizeDelta, and on a stretched axis also from the parent's size.</summary>
		public Rect rect
		{
			get
			{
				Vector2 parentSize = parent is RectTransform rectParent ? rectParent.rect.size : Vector2.zero;
				return new Rect(0f, 0f, sizeDelta.x + parentSize.x * (anchorMax.x - anchorMin.x), sizeDelta.y + parentSize.y * (anchorMax.y - anchorMin.y));
			}
		}
	}

	public sealed class CanvasRenderer : Component
	{
		[SerializeField]
		Color color = Color.white;

		public void SetColor(Color value) { color = value; }
		public Color GetColor() { return color; }
		public void SetAlpha(float alpha) { color.a = alpha; }
		public float GetAlpha() { return color.a; }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}

	public sealed class Canvas : Behaviour
	{
	}

	/// <summary>What an animation, audio source or particle system shares: it plays for a length of time.</summary>
	public class Playable : Behaviour
	{
		float endTime = float.NegativeInfinity;

		internal void PlayFor(float length) { endTime = Time.time + length; }
		public bool isPlaying { get { return Time.time < endTime; } }
	}

	public sealed class AnimationClip : Object
	{
		/// <summary>Seconds; set by the host.</summary>
		public float length;
	}

	public sealed class Animation : Playable
	{
		public AnimationClip clip;

		public bool Play()
		{
			PlayFor(clip != null ? clip.length : 0f);
			return clip != null;
		}
	}

	public sealed class AudioSource : Playable
	{
		/// <summary>Seconds the sound plays; set by the host.</summary>
		public float length;

		public void Play() { PlayFor(length); }
	}

	public sealed class ParticleSystem : Playable
	{
		/// <summary>Seconds the system plays; set by the host.</summary>
		public float length;

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem system in withChildren ? GetComponentsInChildren<ParticleSystem>(false) : new[] { this })
				system.PlayFor(system.length);
		}
	}
}
