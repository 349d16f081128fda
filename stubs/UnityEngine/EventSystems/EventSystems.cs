// Stand-in for Unity's UnityEngine.EventSystems (engine not in the project): no input module;
// events reach handlers through ExecuteEvents or the components' own methods.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() {}
		protected virtual void OnEnable() {}
		protected virtual void Start() {}
		protected virtual void OnDisable() {}
		protected virtual void OnDestroy() {}
		protected virtual void OnRectTransformDimensionsChange() {}
		public virtual bool IsActive() { return isActiveAndEnabled; }
		public bool IsDestroyed() { return this == null; }
	}

	public class BaseEventData
	{
		protected EventSystem m_EventSystem;
		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
		public bool used { get; private set; }
		public void Use() { used = true; }
		public void Reset() { used = false; }
		public GameObject selectedObject {
			get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null; }
			set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value, this); }
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) {}
		public int pointerId;
		public Vector2 position;
		public Vector2 delta;
		public Vector2 pressPosition;
		public float clickTime;
		public int clickCount;
		public Vector2 scrollDelta;
		public bool dragging;
		public bool eligibleForClick;
		public bool useDragThreshold = true;
		public InputButton button;
		public GameObject pointerEnter;
		public GameObject pointerDrag;
		public GameObject pointerPress { get; set; }
		public GameObject rawPointerPress;
		public Camera pressEventCamera;
		public Camera enterEventCamera;
		public bool IsPointerMoving() { return delta.sqrMagnitude > 0; }
	}

	public enum EventTriggerType
	{
		PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6,
		Scroll = 7, UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12,
		BeginDrag = 13, EndDrag = 14, Submit = 15, Cancel = 16
	}

	public interface IEventSystemHandler {}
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

	/// <summary>Sends an event to the handlers on one object, as the input module would.</summary>
	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, e) => h.OnPointerEnter((PointerEventData)e);
		public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, e) => h.OnPointerExit((PointerEventData)e);
		public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, e) => h.OnPointerDown((PointerEventData)e);
		public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, e) => h.OnPointerUp((PointerEventData)e);
		public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, e) => h.OnPointerClick((PointerEventData)e);
		public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, e) => h.OnBeginDrag((PointerEventData)e);
		public static readonly EventFunction<IDragHandler> dragHandler = (h, e) => h.OnDrag((PointerEventData)e);
		public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, e) => h.OnEndDrag((PointerEventData)e);
		public static readonly EventFunction<IDropHandler> dropHandler = (h, e) => h.OnDrop((PointerEventData)e);
		public static readonly EventFunction<IScrollHandler> scrollHandler = (h, e) => h.OnScroll((PointerEventData)e);
		public static readonly EventFunction<ISelectHandler> selectHandler = (h, e) => h.OnSelect(e);
		public static readonly EventFunction<IDeselectHandler> deselectHandler = (h, e) => h.OnDeselect(e);
		public static readonly EventFunction<ISubmitHandler> submitHandler = (h, e) => h.OnSubmit(e);
		public static readonly EventFunction<ICancelHandler> cancelHandler = (h, e) => h.OnCancel(e);

		/// <summary>Runs the function on every active, enabled handler of the object; true if one ran.</summary>
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy) return false;
			bool ran = false;
			foreach (var component in target.GetComponents<Component>())
			{
				var behaviour = component as Behaviour;
				if (!(component is T) || (behaviour != null && !behaviour.isActiveAndEnabled)) continue;
				functor((T)(object)component, eventData);
				ran = true;
			}
			return ran;
		}

		/// <summary>Walks up from the target to the first object that handles the event and runs it there.</summary>
		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			for (var t = root != null ? root.transform : null; t != null; t = t.parent)
			{
				if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
			}
			return null;
		}
	}

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> sSystems = new List<EventSystem>();
		GameObject mSelected;

		/// <summary>The enabled EventSystem that came first.</summary>
		public static EventSystem current {
			get { return sSystems.Count > 0 ? sSystems[0] : null; }
			set { if (value != null && sSystems.Remove(value)) sSystems.Insert(0, value); }
		}

		public bool sendNavigationEvents = true;
		public int pixelDragThreshold = 10;
		public GameObject firstSelectedGameObject;
		public GameObject currentSelectedGameObject { get { return mSelected; } }
		public bool alreadySelecting { get; private set; }

		protected override void OnEnable() { base.OnEnable(); sSystems.Add(this); }
		protected override void OnDisable() { sSystems.Remove(this); base.OnDisable(); }

		public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (alreadySelecting || selected == mSelected) return;
			alreadySelecting = true;
			ExecuteEvents.Execute(mSelected, pointer, ExecuteEvents.deselectHandler);
			mSelected = selected;
			ExecuteEvents.Execute(mSelected, pointer, ExecuteEvents.selectHandler);
			alreadySelecting = false;
		}

		/// <summary>No pointer is over anything: the stand-in has no raycasts.</summary>
		public bool IsPointerOverGameObject() { return false; }
		public bool IsPointerOverGameObject(int pointerId) { return false; }
	}

	public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
		IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler, IScrollHandler,
		ISelectHandler, IDeselectHandler, ISubmitHandler, ICancelHandler
	{
		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData> {}

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		List<Entry> mDelegates;
		public List<Entry> triggers {
			get { if (mDelegates == null) mDelegates = new List<Entry>(); return mDelegates; }
			set { mDelegates = value; }
		}

		void Run(EventTriggerType id, BaseEventData eventData)
		{
			foreach (var entry in triggers.ToArray())
			{
				if (entry.eventID == id && entry.callback != null) entry.callback.Invoke(eventData);
			}
		}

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
}
