/*
 * Tints the assigned canvas renderer with selectedColor when the event system selects this object,
 * and does nothing when no renderer is assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TSSelectionColourer : MonoBehaviour, ISelectHandler
{
	public CanvasRenderer selectionObject = null;
	public Color normalColor = Color.blue;
	public Color selectedColor = Color.blue;

	public void OnSelect (BaseEventData eventData)
	{
        if (selectionObject == null) return;
		selectionObject.SetColor ( selectionObject ? selectedColor : normalColor );
	}
}
