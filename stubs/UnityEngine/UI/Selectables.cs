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
	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor, highlightedColor, pressedColor, disabledColor;
		public float colorMultiplier, fadeDuration;
		public static ColorBlock defaultColorBlock {
			get { return new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.white, disabledColor = Color.white, colorMultiplier = 1f, fadeDuration = 0.1f }; }
		}
	}

	[Serializable]
	public struct SpriteState
	{
		public Sprite highlightedSprite, pressedSprite, disabledSprite;
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }

		[SerializeField] bool m_Interactable = true;
		public Transition transition = Transition.ColorTint;
		public ColorBlock colors = ColorBlock.defaultColorBlock;
		public SpriteState spriteState;
		public Graphic targetGraphic;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
		public Animator animator { get { return GetComponent<Animator>(); } }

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
		public virtual void OnPointerDown(PointerEventData eventData) {}
		public virtual void OnPointerUp(PointerEventData eventData) {}
		public virtual void OnPointerEnter(PointerEventData eventData) {}
		public virtual void OnPointerExit(PointerEventData eventData) {}
		public virtual void OnSelect(BaseEventData eventData) {}
		public virtual void OnDeselect(BaseEventData eventData) {}
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent {}

		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		void Press()
		{
			if (!IsActive() || !IsInteractable()) return;
			m_OnClick.Invoke();
		}
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
			Press();
		}
		public virtual void OnSubmit(BaseEventData eventData) { Press(); }
	}

	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public enum ToggleTransition { None = 0, Fade = 1 }
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> {}

		[SerializeField] bool m_IsOn;
		[SerializeField] ToggleGroup m_Group;
		public ToggleTransition toggleTransition = ToggleTransition.Fade;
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

		void Press()
		{
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
			Press();
		}
		public virtual void OnSubmit(BaseEventData eventData) { Press(); }
	}

	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] bool m_AllowSwitchOff;
		readonly List<Toggle> mToggles = new List<Toggle>();
		public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

		public void NotifyToggleOn(Toggle toggle) { NotifyToggleOn(toggle, true); }
		public void NotifyToggleOn(Toggle toggle, bool sendCallback)
		{
			foreach (var t in mToggles.ToArray())
			{
				if (t == toggle) continue;
				if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
			}
		}
		public void RegisterToggle(Toggle toggle) { if (!mToggles.Contains(toggle)) mToggles.Add(toggle); }
		public void UnregisterToggle(Toggle toggle) { mToggles.Remove(toggle); }
		public bool AnyTogglesOn() { return mToggles.Any(t => t.isOn); }
		public IEnumerable<Toggle> ActiveToggles() { return mToggles.Where(t => t.isOn); }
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
		public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }
		[Serializable]
		public class SliderEvent : UnityEvent<float> {}

		[SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
		[SerializeField] bool m_WholeNumbers;
		public Direction direction;
		public RectTransform fillRect, handleRect;
		public SliderEvent onValueChanged = new SliderEvent();

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, true); } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, true); } }
		public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value, true); } }
		public virtual float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value, true); } }
		public float normalizedValue {
			get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0 : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); }
			set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
		}
		public virtual void SetValueWithoutNotify(float input) { Set(input, false); }

		protected virtual void Set(float input, bool sendCallback)
		{
			float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
			if (m_WholeNumbers) v = Mathf.Round(v);
			if (m_Value == v) return;
			m_Value = v;
			if (sendCallback) onValueChanged.Invoke(v);
		}
	}

	public class Scrollbar : Selectable
	{
		public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }
		[Serializable]
		public class ScrollEvent : UnityEvent<float> {}

		[SerializeField] float m_Value, m_Size = 0.2f;
		public Direction direction;
		public int numberOfSteps;
		public RectTransform handleRect;
		public ScrollEvent onValueChanged = new ScrollEvent();

		public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
		public float value {
			get { return m_Value; }
			set {
				float v = Mathf.Clamp01(value);
				if (m_Value == v) return;
				m_Value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class InputField : Selectable, ISubmitHandler
	{
		public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }
		public enum LineType { SingleLine = 0, MultiLineSubmit = 1, MultiLineNewline = 2 }
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> {}
		[Serializable]
		public class SubmitEvent : UnityEvent<string> {}

		[SerializeField] protected string m_Text = string.Empty;
		public Text textComponent;
		public Graphic placeholder;
		public int characterLimit;
		public ContentType contentType;
		public LineType lineType;
		public bool readOnly;
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();
		public bool isFocused { get; private set; }

		/// <summary>Cut to characterLimit; the shown text follows and onValueChanged runs on a change.</summary>
		public string text {
			get { return m_Text; }
			set {
				var v = value ?? string.Empty;
				if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
				if (m_Text == v) return;
				m_Text = v;
				if (textComponent != null) textComponent.text = v;
				onValueChanged.Invoke(v);
			}
		}

		public void ActivateInputField() { isFocused = true; }
		public void DeactivateInputField()
		{
			if (!isFocused) return;
			isFocused = false;
			onEndEdit.Invoke(m_Text);
		}
		public virtual void OnSubmit(BaseEventData eventData) { ActivateInputField(); DeactivateInputField(); }
		public void ForceLabelUpdate() { if (textComponent != null) textComponent.text = m_Text; }
	}

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
	{
		public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
		public enum ScrollbarVisibility { Permanent = 0, AutoHide = 1, AutoHideAndExpandViewport = 2 }
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> {}

		public RectTransform content;
		public RectTransform viewport;
		public bool horizontal = true, vertical = true;
		public MovementType movementType = MovementType.Elastic;
		public float elasticity = 0.1f;
		public bool inertia = true;
		public float decelerationRate = 0.135f;
		public float scrollSensitivity = 1f;
		public Scrollbar horizontalScrollbar, verticalScrollbar;
		public Vector2 velocity;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();

		protected RectTransform viewRect { get { return viewport != null ? viewport : transform as RectTransform; } }

		/// <summary>0..1 across the room the content has to move in the view (0 = left/bottom).</summary>
		public Vector2 normalizedPosition {
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
		}
		public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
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
		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { velocity = Vector2.zero; }
		public virtual void OnBeginDrag(PointerEventData eventData) {}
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
		public virtual void OnScroll(PointerEventData data) {}
	}
}
