using System;
using UnityEngine;

namespace FENRIREX
{
	// A static class for when we need to log errors by the FENRIREX framework.
	public static class FENRIREXDebug
	{
		/// <summary>
		/// Starts at Normal, so errors, exceptions and messages marked normal are printed; warnings
		/// and verbose messages need All.
		/// </summary>
		private static DebugLogLevels debugLevel = DebugLogLevels.Normal;

		public static DebugLogLevels DebugLevel { get => debugLevel; internal set => debugLevel = value; }
		
		// Do debug output for object 'message'.
		// 'isNormal' specifies whether the message should only be
		// output on normal debug level, or only on verbose debug level.
		// It is ok to use Debug.Log as long as you don't want to support debug levels.
		public static void Log(object message, bool isNormal = false)
		{
			// Verbose-only messages need a level above Normal; messages marked isNormal already
			// print above None.
			if (FENRIREXDebug.DebugLevel > DebugLogLevels.Normal
			    || (isNormal && FENRIREXDebug.DebugLevel > DebugLogLevels.None))
				Debug.Log(message);
		}
		
		public static void Log(object message, UnityEngine.Object context, bool isNormal)
		{
			if (FENRIREXDebug.DebugLevel > DebugLogLevels.Normal
			    || (isNormal && FENRIREXDebug.DebugLevel > DebugLogLevels.None))
				Debug.Log(message, context);
		}
		
		public static void LogWarning(object message)
		{
			// Warnings print only above Normal, which is stricter than errors.
			if (FENRIREXDebug.DebugLevel > DebugLogLevels.Normal)
				Debug.LogWarning(message);
		}
		
		public static void LogWarning(object message, UnityEngine.Object context)
		{
			if (FENRIREXDebug.DebugLevel > DebugLogLevels.Normal)
				Debug.LogWarning(message, context);
		}
		
		public static void LogError(object message)
		{
			// Errors and exceptions print at any level above None.
			if (FENRIREXDebug.DebugLevel > DebugLogLevels.None)
				Debug.LogError(message);
		}
		
		public static void LogError(object message, UnityEngine.Object context)
		{
			if (FENRIREXDebug.DebugLevel > DebugLogLevels.None)
				Debug.LogError(message, context);
		}
		
		public static void LogException(Exception exception)
		{
			if (FENRIREXDebug.DebugLevel > DebugLogLevels.None)
				Debug.LogException(exception);
		}

		public static void LogException(Exception exception, UnityEngine.Object context)
		{
			if (FENRIREXDebug.DebugLevel > DebugLogLevels.None)
				Debug.LogException(exception, context);
		}
	}
}
