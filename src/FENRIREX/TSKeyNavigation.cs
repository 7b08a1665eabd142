/*
 * Moves UI selection through UGUIUtil.SetSelectedGameObject: when enabled it can select its own
 * GameObject, and a pointer click or submit on it selects the GameObject set in onClick.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace FENRIREX
{
	[AddComponentMenu("FENRIREX/TS Key Navigation")]
	public class TSKeyNavigation : MonoBehaviour,
	IPointerClickHandler, ISubmitHandler //to detect when this gets selected
	{
		[Tooltip("When this object is activated, it will be the newly selected object.")]
		[SerializeField]
		bool startsSelected = false;
		
		[Tooltip("Which object will get selected on click.")]
		[SerializeField]
		GameObject onClick = null;
		
		protected virtual void OnEnable()
		{
			if (startsSelected)
				UGUIUtil.SetSelectedGameObject(gameObject);
		}

		/// <summary>
		/// Selection only moves when this object and the target are both active in the hierarchy; a
		/// null target does nothing.
		/// </summary>
		protected virtual void OnClick(BaseEventData eventData)
		{
			if (gameObject.activeInHierarchy && onClick != null && onClick.activeInHierarchy)
				UGUIUtil.SetSelectedGameObject(onClick);
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			OnClick(eventData);
		}

		public void OnSubmit(BaseEventData eventData)
		{
			OnClick(eventData);
		}
	}
}
