/*
 * Playable item that plays a ParticleSystem, with its child systems if playWithChildrenParticles
 * is set, and is finished once the system stops playing; direction is ignored and a missing system
 * plays nothing.
 */
using System;
using UnityEngine;

namespace FENRIREX
{
	[Serializable]
	public class TSPlayableParticleSystemObject : TSPlayableObject
	{
		[SerializeField]
		ParticleSystem particleSystem = null;

		[SerializeField]
		bool playWithChildrenParticles = false;
		
		internal override void UpdateName(int index)
		{
			if(particleSystem != null)
				dynamicName = string.Format("{0} ({1})", particleSystem.name, index);
			else
				base.UpdateName(index);
        }

		protected override void PlayInternal(bool forward)
		{
			if(particleSystem != null)
				particleSystem.Play(playWithChildrenParticles);
		}

		internal override bool IsFinished()
		{
			if (particleSystem != null)
				return !particleSystem.isPlaying;
			
			return true;
		}
	}
}
