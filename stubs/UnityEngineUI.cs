// Stand-in for Unity's UI modules: UnityEngine.Events (UnityEvent), UnityEngine.UI (uGUI widgets)
// and UnityEngine.EventSystems (pointer handlers, EventSystem). Nothing is drawn: widgets hold their
// values and fire their events as the game expects. Only the members the game and the host call.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	// Persistent listeners are the ones a scene wires (the host adds them with AddPersistentListener);
	// runtime listeners come from AddListener. Invoke calls persistent, then runtime ones; one that
	// throws is logged and the rest still run.
	[Serializable]
	public abstract class UnityEventBase
	{
		readonly List<Delegate> persistent = new List<Delegate>(), runtime = new List<Delegate>();
		public int GetPersistentEventCount() => persistent.Count;
		public void RemoveAllListeners() => runtime.Clear();
		protected void Add(Delegate d, bool isPersistent) => (isPersistent ? persistent : runtime).Add(d);
		protected void Remove(Delegate d) => runtime.Remove(d);
		protected void Call(Action<Delegate> call)
		{
			var all = new List<Delegate>(persistent);
			all.AddRange(runtime);
			foreach (var d in all)
				try { call(d); } catch (Exception e) { Debug.LogException(e); }
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => Add(call, false);
		public void RemoveListener(UnityAction call) => Remove(call);
		public void AddPersistentListener(UnityAction call) => Add(call, true);
		public void Invoke() => Call(d => ((UnityAction)d)());
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => Add(call, false);
		public void RemoveListener(UnityAction<T0> call) => Remove(call);
		public void AddPersistentListener(UnityAction<T0> call) => Add(call, true);
		public void Invoke(T0 arg0) => Call(d => ((UnityAction<T0>)d)(arg0));
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public GameObject pointerPress { get; set; }
		public Vector2 position { get; set; }
		public Camera pressEventCamera { get; set; }
	}

	// One instance that always exists (no scene object to lose on a scene change).
	public class EventSystem
	{
		public static EventSystem current { get; } = new EventSystem();
		// Set by the host when a command says the pointer is over the interface.
		public bool pointerOverUI;
		public GameObject currentSelectedGameObject { get; internal set; }
		public bool IsPointerOverGameObject() => pointerOverUI;
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public RectTransform rectTransform => transform as RectTransform;
		public virtual void SetNativeSize() { }
	}

	public class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		float fill = 1;
		public Sprite sprite { get; set; }
		public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
		// The sprite's size in pixels; a placeholder sprite (no size) leaves the size as it is.
		public override void SetNativeSize() { if (sprite != null && sprite.rect.width > 0) rectTransform.sizeDelta = sprite.rect.size; }
	}

	public class Selectable : Behaviour
	{
		public bool interactable { get; set; } = true;
		public virtual void Select() => EventSystem.current.currentSelectedGameObject = gameObject;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		bool on = true;
		ToggleGroup toggleGroup;
		public ToggleGroup group
		{
			get => toggleGroup;
			set { toggleGroup = value; if (on && value != null) value.TurnOthersOff(this); }
		}
		public bool isOn
		{
			get => on;
			set
			{
				if (on == value) return;
				on = value;
				if (on && group != null) group.TurnOthersOff(this);
				onValueChanged.Invoke(on);
			}
		}
		public void SetIsOnWithoutNotify(bool value) => on = value;
	}

	public class ToggleGroup : Behaviour
	{
		// The group's toggles are the active ones that name it as their group.
		internal void TurnOthersOff(Toggle on)
		{
			foreach (var t in FindObjectsOfType<Toggle>())
				if (t != on && t.group == this) t.isOn = false;
		}
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		public float minValue { get; set; } = 0;
		public float maxValue { get; set; } = 1;
		float current;
		public float value
		{
			get => current;
			set
			{
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (v == current) return;
				current = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	// Nothing is drawn, so there is no view to move; the game forwards a child's drags here.
	public class ScrollRect : Behaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
	{
		public virtual void OnBeginDrag(PointerEventData eventData) { }
		public virtual void OnDrag(PointerEventData eventData) { }
		public virtual void OnEndDrag(PointerEventData eventData) { }
		public virtual void OnScroll(PointerEventData data) { }
	}
}
