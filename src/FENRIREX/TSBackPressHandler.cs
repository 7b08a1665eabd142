using UnityEngine;

namespace FENRIREX
{
	public static class TSBackPressHandler
	{
		/// <summary>
		/// True in the frame in which the back key went down; Escape is also Android's back button.
		/// </summary>
		public static bool DidPressBack()
		{
			return Input.GetKeyDown(KeyCode.Escape);
		}
	}
}
