// Stand-in for UnityEngine.EventSystems: EventSystem, event data, the handler interfaces and ExecuteEvents.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
		public bool IsDestroyed() { return this == null; }
	}

	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
	public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
	public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

	public class AbstractEventData
	{
		protected bool m_Used;
		public virtual void Reset() { m_Used = false; }
		public virtual void Use() { m_Used = true; }
		public virtual bool used { get { return m_Used; } }
	}

	public class BaseEventData : AbstractEventData
	{
		public BaseEventData(EventSystem eventSystem) { currentEventSystem = eventSystem; }
		public EventSystem currentEventSystem { get; private set; }
		public GameObject selectedObject
		{
			get { return currentEventSystem != null ? currentEventSystem.currentSelectedGameObject : null; }
			set { if (currentEventSystem != null) currentEventSystem.SetSelectedGameObject(value); }
		}
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
		public float distance;
		public float index;
		public int depth;
		public int sortingLayer;
		public int sortingOrder;
		public Vector3 worldPosition;
		public Vector3 worldNormal;
		public Vector2 screenPosition;
		public bool isValid { get { return gameObject != null; } }
		public void Clear() { this = default(RaycastResult); }
		public override string ToString() { return "Name: " + (gameObject != null ? gameObject.name : "") + "\ndistance: " + distance; }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }
		public enum FramePressState { Pressed, Released, PressedAndReleased, NotChanged }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public GameObject pointerEnter;
		public GameObject lastPress;
		public GameObject rawPointerPress;
		public GameObject pointerPress;
		public GameObject pointerDrag;
		public RaycastResult pointerCurrentRaycast;
		public RaycastResult pointerPressRaycast;
		public List<GameObject> hovered = new List<GameObject>();
		public bool eligibleForClick;
		public int pointerId;
		public Vector2 position;
		public Vector2 delta;
		public Vector2 pressPosition;
		public float clickTime;
		public int clickCount;
		public Vector2 scrollDelta;
		public bool useDragThreshold;
		public bool dragging;
		public InputButton button;
		public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
		public bool IsScrolling() { return scrollDelta.sqrMagnitude > 0f; }
		public override string ToString() { return "<b>Position</b>: " + position + "\n<b>delta</b>: " + delta + "\n<b>pointerDrag</b>: " + (pointerDrag != null ? pointerDrag.name : "") + "\n<b>button</b>: " + button; }
	}

	public class EventSystem : UIBehaviour
	{
		static EventSystem s_Current;
		GameObject m_Selected;
		static void EngineReset() { s_Current = null; }

		// The last enabled EventSystem (Unity's rule); the stand-in also finds one that was never enabled.
		public static EventSystem current
		{
			get
			{
				if (s_Current != null) return s_Current;
				s_Current = FindObjectOfType<EventSystem>();
				return s_Current;
			}
			set { s_Current = value; }
		}

		public GameObject firstSelectedGameObject;
		public bool sendNavigationEvents = true;
		public int pixelDragThreshold = 10;
		public bool alreadySelecting { get; private set; }
		public GameObject currentSelectedGameObject { get { return m_Selected; } }
		/// <summary>
		/// Always true in this stub; in Unity, this reflects whether the application has focus.
		/// </summary>
		public bool isFocused { get { return true; } }

		protected virtual void OnEnable() { s_Current = this; }
		protected virtual void OnDisable() { if (s_Current == this) s_Current = null; }

		// Nothing is under a pointer: no screen is drawn.
		public bool IsPointerOverGameObject() { return false; }
		public bool IsPointerOverGameObject(int pointerId) { return false; }

		public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			// A nested selection during a selection change returns silently in this stub, whereas
			// Unity logs an error before returning.
			if (alreadySelecting || selected == m_Selected) return;
			alreadySelecting = true;
			ExecuteEvents.Execute(m_Selected, pointer, ExecuteEvents.deselectHandler);
			m_Selected = selected;
			ExecuteEvents.Execute(m_Selected, pointer, ExecuteEvents.selectHandler);
			alreadySelecting = false;
		}

		/// <summary>
		/// Only clears the list in this stub, so no hit is ever reported; Unity fills it from every
		/// active raycaster, sorted.
		/// </summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { raycastResults.Clear(); }
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d));
		public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d));
		public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
		public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
		public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
		public static readonly EventFunction<IInitializePotentialDragHandler> initializePotentialDrag = (h, d) => h.OnInitializePotentialDrag(ValidateEventData<PointerEventData>(d));
		public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d));
		public static readonly EventFunction<IDragHandler> dragHandler = (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d));
		public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d));
		public static readonly EventFunction<IDropHandler> dropHandler = (h, d) => h.OnDrop(ValidateEventData<PointerEventData>(d));
		public static readonly EventFunction<IScrollHandler> scrollHandler = (h, d) => h.OnScroll(ValidateEventData<PointerEventData>(d));
		public static readonly EventFunction<ISelectHandler> selectHandler = (h, d) => h.OnSelect(d);
		public static readonly EventFunction<IDeselectHandler> deselectHandler = (h, d) => h.OnDeselect(d);
		public static readonly EventFunction<ISubmitHandler> submitHandler = (h, d) => h.OnSubmit(d);
		public static readonly EventFunction<ICancelHandler> cancelHandler = (h, d) => h.OnCancel(d);

		public static T ValidateEventData<T>(BaseEventData data) where T : class
		{
			T t = data as T;
			if (t == null) throw new ArgumentException("Invalid type: " + (data == null ? "null" : data.GetType().Name) + " passed to event expecting " + typeof(T).Name);
			return t;
		}

		// Calls the handler on every active and enabled component of the object that implements T; true if one was called.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in target.GetComponents<Component>())
			{
				if (!(c is T)) continue;
				Behaviour b = c as Behaviour;
				if (b != null && !b.isActiveAndEnabled) continue;
				// A handler that throws stops the loop and reaches the caller in this stub; Unity
				// catches each handler's exception, logs it and goes on to the next component.
				functor((T)(object)c, eventData);
				any = true;
			}
			return any;
		}

		// Runs Execute on the object or the first of its parents that can handle T; returns the object that handled it.
		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			GameObject h = GetEventHandler<T>(root);
			if (h != null) Execute(h, eventData, callbackFunction);
			return h;
		}

		public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
		{
			if (go == null || !go.activeInHierarchy) return false;
			foreach (Component c in go.GetComponents<Component>())
			{
				Behaviour b = c as Behaviour;
				if (c is T && (b == null || b.isActiveAndEnabled)) return true;
			}
			return false;
		}

		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			if (root == null) return null;
			Transform t = root.transform;
			while (t != null)
			{
				if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
				t = t.parent;
			}
			return null;
		}
	}

	/// <summary>
	/// Unlike Unity's EventTrigger, this stub does not implement the update-selected, move or
	/// initialize-potential-drag handlers, so entries for UpdateSelected, Move and
	/// InitializePotentialDrag never run.
	/// </summary>
	public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler, IScrollHandler, ISelectHandler, IDeselectHandler, ISubmitHandler, ICancelHandler
	{
		[Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
		[Serializable] public class Entry { public EventTriggerType eventID = EventTriggerType.PointerClick; public TriggerEvent callback = new TriggerEvent(); }

		public List<Entry> triggers = new List<Entry>();

		void Run(EventTriggerType id, BaseEventData d) { foreach (Entry e in triggers.ToArray()) if (e.eventID == id && e.callback != null) e.callback.Invoke(d); }
		public virtual void OnPointerEnter(PointerEventData eventData) { Run(EventTriggerType.PointerEnter, eventData); }
		public virtual void OnPointerExit(PointerEventData eventData) { Run(EventTriggerType.PointerExit, eventData); }
		public virtual void OnPointerDown(PointerEventData eventData) { Run(EventTriggerType.PointerDown, eventData); }
		public virtual void OnPointerUp(PointerEventData eventData) { Run(EventTriggerType.PointerUp, eventData); }
		public virtual void OnPointerClick(PointerEventData eventData) { Run(EventTriggerType.PointerClick, eventData); }
		public virtual void OnBeginDrag(PointerEventData eventData) { Run(EventTriggerType.BeginDrag, eventData); }
		public virtual void OnDrag(PointerEventData eventData) { Run(EventTriggerType.Drag, eventData); }
		public virtual void OnEndDrag(PointerEventData eventData) { Run(EventTriggerType.EndDrag, eventData); }
		public virtual void OnDrop(PointerEventData eventData) { Run(EventTriggerType.Drop, eventData); }
		public virtual void OnScroll(PointerEventData eventData) { Run(EventTriggerType.Scroll, eventData); }
		public virtual void OnSelect(BaseEventData eventData) { Run(EventTriggerType.Select, eventData); }
		public virtual void OnDeselect(BaseEventData eventData) { Run(EventTriggerType.Deselect, eventData); }
		public virtual void OnSubmit(BaseEventData eventData) { Run(EventTriggerType.Submit, eventData); }
		public virtual void OnCancel(BaseEventData eventData) { Run(EventTriggerType.Cancel, eventData); }
	}

	public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel }

	public abstract class BaseInputModule : UIBehaviour { }
	/// <summary>
	/// Empty in this stub: it reads no input and sends no pointer or navigation events, while
	/// Unity's module turns mouse, touch and key input into those events.
	/// </summary>
	public class StandaloneInputModule : BaseInputModule { }
	public abstract class BaseRaycaster : UIBehaviour { }
	public class Physics2DRaycaster : BaseRaycaster { }
}
