using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FENRIREX
{
	/// <summary>
	/// Which axes a scroll rect moves along; Both covers two axes together.
	/// </summary>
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
}
