/*
 * Playable item for sound: it plays an assigned AudioSource or, without one, passes audioName to
 * the handler registered on the static onPlayAudio delegate.
 */
using System;
using UnityEngine;

namespace FENRIREX
{
	[Serializable]
	public class TSPlayableAudioObject : TSPlayableObject
	{
		public delegate void OnPlayAudio(string audioClipName);
		public static OnPlayAudio onPlayAudio;
		
		[SerializeField]
		string audioName = null;
		[SerializeField]
		AudioSource audioSource = null;
		
		internal override void UpdateName(int index)
		{
			if (audioSource != null)
				dynamicName = string.Format("{0} ({1})", audioSource.name, index);
			else if(!string.IsNullOrEmpty(audioName))
				dynamicName = string.Format("{0} ({1})", audioName, index);
			else
				base.UpdateName(index);
        }

		/// <summary>
		/// Sound only plays forward; a reverse play does nothing.
		/// </summary>
		protected override void PlayInternal(bool forward)
		{
			if (!forward)
				return;
			
			if (audioSource != null)
				audioSource.Play();
			else if(onPlayAudio != null)
				onPlayAudio.Invoke(audioName);
		}

		/// <summary>
		/// Only a directly assigned AudioSource can be tracked; sound sent through onPlayAudio is
		/// reported finished at once.
		/// </summary>
		internal override bool IsFinished()
		{
			if (audioSource != null)
				return !audioSource.isPlaying;
			else if(!string.IsNullOrEmpty(audioName))
				return true;
			
			return true;
		}
	}
}
