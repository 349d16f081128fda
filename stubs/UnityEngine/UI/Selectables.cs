// Stand-in for Unity's UnityEngine.UI controls (Selectable, Button, Toggle, ToggleGroup, Slider,
// Scrollbar, InputField, ScrollRect) (engine not in the project): clicking or setting a value runs
// the listeners, as in Unity; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		[SerializeField] bool m_Interactable = true;
		public Graphic targetGraphic;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }

		/// <summary>Interactable unless switched off here or by a CanvasGroup above.</summary>
		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			for (var t = transform; t != null; t = t.parent)
			{
				var group = t.GetComponent<CanvasGroup>();
				if (group != null && group.enabled)
				{
					if (!group.interactable) return false;
					if (group.ignoreParentGroups) break;
				}
			}
			return true;
		}

		public virtual void Select()
		{
			if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
		}
		/// <summary>
		/// Empty in this stub; Unity's version selects the object on a left press when it is
		/// interactable and navigation allows it, and updates its transition state.
		/// </summary>
		public virtual void OnPointerDown(PointerEventData eventData) {}
		public virtual void OnPointerUp(PointerEventData eventData) {}
		public virtual void OnPointerEnter(PointerEventData eventData) {}
		public virtual void OnPointerExit(PointerEventData eventData) {}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent {}

		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		/// <summary>A left click on an active, interactable button runs onClick.</summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// Here a null eventData counts as a left click, whereas Unity reads eventData.button
			// directly and would throw.
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
			if (!IsActive() || !IsInteractable()) return;
			m_OnClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> {}

		[SerializeField] bool m_IsOn;
		[SerializeField] ToggleGroup m_Group;
		public Graphic graphic;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group {
			get { return m_Group; }
			set {
				if (m_Group != null) m_Group.UnregisterToggle(this);
				m_Group = value;
				if (m_Group != null && IsActive())
				{
					m_Group.RegisterToggle(this);
					if (m_IsOn) m_Group.NotifyToggleOn(this);
				}
			}
		}

		public bool isOn { get { return m_IsOn; } set { Set(value, true); } }
		public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

		/// <summary>In a group that may not be all off, the last toggle on stays on; turning one on turns the others off.</summary>
		void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value) return;
			m_IsOn = value;
			if (m_Group != null && IsActive())
			{
				if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
				{
					m_IsOn = true;
					m_Group.NotifyToggleOn(this, sendCallback);
				}
			}
			if (graphic != null) graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, 0f, true);
			if (sendCallback) onValueChanged.Invoke(m_IsOn);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_Group != null)
			{
				m_Group.RegisterToggle(this);
				if (m_IsOn) m_Group.NotifyToggleOn(this);
			}
		}
		protected override void OnDisable()
		{
			if (m_Group != null) m_Group.UnregisterToggle(this);
			base.OnDisable();
		}

		/// <summary>A left click on an active, interactable toggle flips isOn.</summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] bool m_AllowSwitchOff;
		readonly List<Toggle> mToggles = new List<Toggle>();
		public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

		public void NotifyToggleOn(Toggle toggle) { NotifyToggleOn(toggle, true); }
		public void NotifyToggleOn(Toggle toggle, bool sendCallback)
		{
			// This stub does not check that the toggle belongs to the group; Unity throws an
			// ArgumentException for a toggle that is not part of the group.
			foreach (var t in mToggles.ToArray())
			{
				if (t == toggle) continue;
				if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
			}
		}
		public void RegisterToggle(Toggle toggle) { if (!mToggles.Contains(toggle)) mToggles.Add(toggle); }
		public void UnregisterToggle(Toggle toggle) { mToggles.Remove(toggle); }
		public bool AnyTogglesOn() { return mToggles.Any(t => t.isOn); }
		public void SetAllTogglesOff() { SetAllTogglesOff(true); }
		public void SetAllTogglesOff(bool sendCallback)
		{
			bool old = m_AllowSwitchOff;
			m_AllowSwitchOff = true;
			foreach (var t in mToggles.ToArray())
			{
				if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
			}
			m_AllowSwitchOff = old;
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> {}

		[SerializeField] float m_Value;
		public float minValue = 0f, maxValue = 1f;
		public SliderEvent onValueChanged = new SliderEvent();

		/// <summary>Kept between minValue and maxValue; a change runs onValueChanged.</summary>
		public virtual float value {
			get { return m_Value; }
			set {
				float v = Mathf.Clamp(value, Mathf.Min(minValue, maxValue), Mathf.Max(minValue, maxValue));
				if (m_Value == v) return;
				m_Value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> {}

		[SerializeField] protected string m_Text = string.Empty;
		public OnChangeEvent onValueChanged = new OnChangeEvent();

		/// <summary>A change runs onValueChanged.</summary>
		public string text {
			get { return m_Text; }
			set {
				var v = value ?? string.Empty;
				if (m_Text == v) return;
				m_Text = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> {}

		public RectTransform content;
		public RectTransform viewport;
		public bool horizontal = true, vertical = true;
		public Vector2 velocity;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();

		protected RectTransform viewRect { get { return viewport != null ? viewport : transform as RectTransform; } }

		/// <summary>0..1 across the room the content has to move in the view (0 = left/bottom).</summary>
		public Vector2 normalizedPosition {
			get { return new Vector2(GetNormalized(0), verticalNormalizedPosition); }
			set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
		}
		public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }

		float Room(int axis)
		{
			var view = viewRect;
			if (content == null || view == null) return 0;
			return content.rect.size[axis] - view.rect.size[axis];
		}
		float GetNormalized(int axis)
		{
			float room = Room(axis);
			if (content == null || room <= 0) return 0;
			// Content anchored at the view's top left: x runs 0..-room from left to right, y 0..room from top to bottom.
			float p = content.anchoredPosition[axis];
			return axis == 0 ? -p / room : 1f - p / room;
		}
		void SetNormalized(float value, int axis)
		{
			float room = Room(axis);
			if (content == null) return;
			var p = content.anchoredPosition;
			float old = p[axis];
			p[axis] = axis == 0 ? -value * Mathf.Max(room, 0) : (1f - value) * Mathf.Max(room, 0);
			if (p[axis] == old) return;
			content.anchoredPosition = p;
			onValueChanged.Invoke(normalizedPosition);
		}

		public virtual void StopMovement() { velocity = Vector2.zero; }
		public virtual void OnBeginDrag(PointerEventData eventData) {}
		/// <summary>
		/// This stub only adds the delta; Unity's version ignores buttons other than the left one
		/// and inactive rects, and moves the content relative to where the drag began, applying
		/// elasticity.
		/// </summary>
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (content == null || eventData == null) return;
			var p = content.anchoredPosition;
			if (horizontal) p.x += eventData.delta.x;
			if (vertical) p.y += eventData.delta.y;
			content.anchoredPosition = p;
			onValueChanged.Invoke(normalizedPosition);
		}
		public virtual void OnEndDrag(PointerEventData eventData) {}
	}
}
