/*
 * Small uGUI helpers that route selection through the current EventSystem and classify a
 * ScrollRect's scroll axes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FENRIREX
{
	public enum ScrollRectDirection
	{
		None,
		Horizontal,
		Vertical,
		Both
	}

	public enum PivotEnum
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight
	}

	public static class UGUIUtil
	{
		/// <summary>
		/// Makes the object the current EventSystem's selection; without an EventSystem nothing
		/// can be selected.
		/// </summary>
		public static void SetSelectedGameObject(GameObject gameObject)
		{
			if (EventSystem.current != null)
				EventSystem.current.SetSelectedGameObject(gameObject);
		}

		/// <summary>
		/// Returns false whenever no EventSystem exists, even when asked about null.
		/// </summary>
		public static bool IsSelected(GameObject gameObject)
		{
			return EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject;
		}
	}

	public static class ScrollRectUtil
	{
		/// <summary>
		/// Both is tested first; otherwise a ScrollRect with both axes enabled would report
		/// Vertical.
		/// </summary>
		public static ScrollRectDirection GetDirection(ScrollRect scrollRect)
		{
			if (scrollRect.vertical && scrollRect.horizontal)
				return ScrollRectDirection.Both;
			if (scrollRect.vertical)
				return ScrollRectDirection.Vertical;
			if (scrollRect.horizontal)
				return ScrollRectDirection.Horizontal;
			return ScrollRectDirection.None;
		}
	}
}
