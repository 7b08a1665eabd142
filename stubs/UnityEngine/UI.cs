// A plain stand-in for the Unity engine, not the engine: the UI components that the framework uses.
// Nothing is drawn or laid out; a host drives them through their members.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public struct Navigation
	{
		public enum Mode
		{
			None = 0,
			Horizontal = 1,
			Vertical = 2,
			Automatic = 3,
			Explicit = 4
		}

		public Mode mode;
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
		public Navigation navigation = new Navigation { mode = Navigation.Mode.Automatic };

		public bool IsInteractable()
		{
			return interactable;
		}
	}

	public class Button : Selectable
	{
		public UnityEvent onClick = new UnityEvent();
	}

	/// <summary>Setting isOn raises onValueChanged; in a ToggleGroup, turning one on turns the others off.</summary>
	public class Toggle : Selectable
	{
		[SerializeField]
		bool m_IsOn;

		public ToggleGroup group;
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value)
					return;
				m_IsOn = value;
				if (value && group != null)
					group.NotifyToggleOn(this);
				onValueChanged.Invoke(value);
			}
		}
	}

	public class ToggleGroup : MonoBehaviour
	{
		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (Behaviour behaviour in Engine.behaviours.ToArray())
				if (behaviour is Toggle other && other != toggle && other.group == this)
					other.isOn = false;
		}
	}

	public class ScrollRect : MonoBehaviour
	{
		public bool horizontal = true;
		public bool vertical = true;
		public float horizontalNormalizedPosition;
		public float verticalNormalizedPosition;
	}

	public class GraphicRaycaster : MonoBehaviour
	{
	}
}
