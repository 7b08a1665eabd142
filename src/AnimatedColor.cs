/*
 * Copies the public color to the CanvasRenderer on enable and every LateUpdate, also in edit mode.
 */
using UnityEngine;


[ExecuteInEditMode()]
[RequireComponent( typeof(CanvasRenderer) )]
public class AnimatedColor : MonoBehaviour {
	CanvasRenderer	canvasRenderer;

	public Color color = Color.white;

	
	void OnEnable()
	{
		canvasRenderer = GetComponent<CanvasRenderer>();
		LateUpdate();
	}
	
	
	void LateUpdate()
	{
		canvasRenderer.SetColor( color );
	}
}
