/*
 * Ranks log verbosity from None (1) through Normal (2) to All (3).
 */
using UnityEngine;

namespace FENRIREX
{
	public enum DebugLogLevels
	{
		None = 1,
		Normal = 2,
		All = 3
	}
}
