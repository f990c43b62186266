// Stand-in for the engine's UI and event system (UnityEngine.UI, UnityEngine.EventSystems): the
// widgets keep their state; the host fires their wiring and pointer events.
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public Sprite overrideSprite;
	}

	public class Selectable : Behaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public UnityEvent onClick = new UnityEvent();
	}

	public class Toggle : Selectable
	{
		public bool isOn;
		public UnityEvent onValueChanged = new UnityEvent();
	}

	public class InputField : Selectable
	{
		public UnityEvent onValueChanged = new UnityEvent();
		string sText = string.Empty;
		// As in the engine, a script that changes the text is reported to onValueChanged.
		public string text
		{
			get => sText;
			set { if (sText == value) return; sText = value; onValueChanged.Invoke(value); }
		}
		public UnityEvent onEndEdit = new UnityEvent();
	}

	public class Slider : Selectable
	{
		public float minValue = 0, maxValue = 1;
		public UnityEvent onValueChanged = new UnityEvent();
		float fValue;
		public float value { get => fValue; set => fValue = Mathf.Clamp(value, minValue, maxValue); }
	}

	public class Scrollbar : Selectable
	{
		public int numberOfSteps;
		public UnityEvent onValueChanged = new UnityEvent();
		float fValue;
		// With steps set, the value lands on the nearest step.
		public float value
		{
			get => numberOfSteps > 1 ? Mathf.Round(fValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : fValue;
			set => fValue = Mathf.Clamp01(value);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

	public class EventSystem : Behaviour
	{
		/// <summary>Set by the host while a pointer is held on a UI object.</summary>
		public static bool bPointerOverUI;
		public bool IsPointerOverGameObject() => bPointerOverUI;
		public bool IsPointerOverGameObject(int pointerId) => bPointerOverUI;
	}

	public class PointerEventData
	{
		public PointerEventData(EventSystem eventSystem) { }
		public Vector2 position;
		public bool dragging;
	}
}
