using UnityEngine;

namespace FENRIREX
{
	/// <summary>
	/// What a navigation stack holds: a screen or a nested navigation controller.
	/// </summary>
	public class TSBaseViewController : MonoBehaviour
	{
		private TSNavigationController navigationController = null;
		private bool isInTransition = false;

		/// <summary>
		/// The navigation controller whose stack holds this one; it sets and clears this.
		/// </summary>
		public TSNavigationController NavigationController
		{
			get { return navigationController; }
			internal set { navigationController = value; }
		}

		public bool IsInTransition
		{
			get { return isInTransition; }
		}

		public virtual void SetIsInTransition(bool value)
		{
			isInTransition = value;
		}

		/// <summary>
		/// Pops the top of its navigation controller; without one there is nothing to go back from.
		/// </summary>
		public void Back()
		{
			if (NavigationController != null)
				NavigationController.PopViewController();
		}
	}
}
