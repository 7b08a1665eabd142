/*
 * Hands out shared yield instructions for coroutines so that repeated waits reuse one object
 * instead of allocating a new one each time. End-of-frame and fixed-update waits are single static
 * instances. Timed waits are created on the first request for a given duration, stored, and
 * returned on every later request for that same duration.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FENRIREX
{
	internal class CoroutineUtil
	{
		private static UnityEngine.WaitForEndOfFrame endOfFrame = new UnityEngine.WaitForEndOfFrame();
		private static UnityEngine.WaitForFixedUpdate fixedUpdate = new UnityEngine.WaitForFixedUpdate();
        
        /// <summary>
        /// Integer and float durations live in separate caches, so WaitForSeconds(2) and
        /// WaitForSeconds(2f) each create their own instance.
        /// </summary>
        private static Dictionary<int, UnityEngine.WaitForSeconds> WaitForSecondsICache = new Dictionary<int, WaitForSeconds>();
        /// <summary>
        /// Float keys match only on exact equality, so 0.5f and 0.50001f are separate entries.
        /// </summary>
        private static Dictionary<float, UnityEngine.WaitForSeconds> WaitForSecondsFCache = new Dictionary<float, WaitForSeconds>();

		internal static WaitForEndOfFrame WaitForEndOfFrame { get { return endOfFrame; } }
		internal static WaitForFixedUpdate WaitForFixedUpdate { get { return fixedUpdate; } }

		internal static WaitForSeconds WaitForSeconds(int seconds)
		{
            // Nothing is ever removed, so each distinct duration keeps its entry for the life of
            // the process.
            if (WaitForSecondsICache.ContainsKey(seconds))
                return WaitForSecondsICache[seconds];
            else
            {
                WaitForSeconds newWaitForSeconds = new WaitForSeconds(seconds);
                WaitForSecondsICache.Add(seconds, newWaitForSeconds);
                return newWaitForSeconds;
            }
		}

        internal static WaitForSeconds WaitForSeconds(float seconds)
        {
            if (WaitForSecondsFCache.ContainsKey(seconds))
                return WaitForSecondsFCache[seconds];
            else
            {
                WaitForSeconds newWaitForSeconds = new WaitForSeconds(seconds);
                WaitForSecondsFCache.Add(seconds, newWaitForSeconds);
                return newWaitForSeconds;
            }
        }
	}
}
