// A plain stand-in for the Unity engine, not the engine: the event system's selection, event data
// and handler interfaces. A host raises pointer events by calling the handlers.
using System;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

	public class BaseEventData
	{
		readonly EventSystem eventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			this.eventSystem = eventSystem;
		}

		public GameObject selectedObject { get { return eventSystem.currentSelectedGameObject; } }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}
	}

	/// <summary>
	/// Unlike Unity's, this EventSystem has no Update that runs input modules, so pointer events
	/// come only from direct handler calls.
	/// </summary>
	public class EventSystem : MonoBehaviour
	{
		GameObject selected;

		public static EventSystem current { get; set; }

		public GameObject currentSelectedGameObject { get { return selected; } }

		void OnEnable()
		{
			if (current == null)
				current = this;
		}

		void OnDisable()
		{
			if (current == this)
				current = null;
		}

		/// <summary>Sends OnDeselect to the old selection's handlers and OnSelect to the new one's.</summary>
		public void SetSelectedGameObject(GameObject selection)
		{
			if (selection == selected)
				return;
			BaseEventData eventData = new BaseEventData(this);
			Send<IDeselectHandler>(selected, handler => handler.OnDeselect(eventData));
			selected = selection;
			Send<ISelectHandler>(selected, handler => handler.OnSelect(eventData));
		}

		static void Send<T>(GameObject target, Action<T> send)
		{
			if (target == null)
				return;
			foreach (Component component in target.components.ToArray())
				if (component is T handler && (!(component is Behaviour behaviour) || behaviour.live))
					send(handler);
		}
	}
}
