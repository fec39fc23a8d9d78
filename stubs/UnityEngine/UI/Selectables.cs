// Stand-in for the UnityEngine.UI controls: Selectable, Button, Toggle, ToggleGroup, Slider, Scrollbar, ScrollRect, InputField, Dropdown.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
		public float colorMultiplier, fadeDuration;
		public static ColorBlock defaultColorBlock
		{
			get
			{
				ColorBlock c;
				c.normalColor = Color.white; c.highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f);
				c.pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f); c.selectedColor = c.highlightedColor;
				c.disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f); c.colorMultiplier = 1f; c.fadeDuration = 0.1f;
				return c;
			}
		}
	}

	[Serializable]
	public struct SpriteState
	{
		public Sprite highlightedSprite, pressedSprite, selectedSprite, disabledSprite;
	}

	[Serializable]
	public struct Navigation
	{
		[Flags] public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
		public Mode mode;
		public Selectable selectOnUp, selectOnDown, selectOnLeft, selectOnRight;
		public static Navigation defaultNavigation { get { Navigation n = default(Navigation); n.mode = Mode.Automatic; return n; } }
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }

		[SerializeField] bool m_Interactable = true;
		[SerializeField] Graphic m_TargetGraphic;

		public Transition transition = Transition.ColorTint;
		public ColorBlock colors = ColorBlock.defaultColorBlock;
		public SpriteState spriteState;
		public Navigation navigation = Navigation.defaultNavigation;
		public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
		public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }
		public Animator animator { get { return GetComponent<Animator>(); } }
		public virtual bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		// Interactable when it is and no CanvasGroup above it says otherwise (Unity's rule).
		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			Transform t = transform;
			while (t != null)
			{
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
				{
					if (!g.enabled) continue;
					if (!g.interactable) return false;
					if (g.ignoreParentGroups) return true;
				}
				t = t.parent;
			}
			return true;
		}

		public virtual void Select()
		{
			EventSystem es = EventSystem.current;
			if (es != null && !es.alreadySelecting) es.SetSelectedGameObject(gameObject);
		}

		/// <summary>
		/// Any mouse button selects here, even with navigation mode None, whereas Unity selects
		/// only on the left button and only when navigation is not None. The enter, exit, up,
		/// select and deselect handlers below are empty, so no colour or sprite transition is ever
		/// shown.
		/// </summary>
		public virtual void OnPointerDown(PointerEventData eventData) { if (IsInteractable()) Select(); }
		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		Owner m_Own;
		public Button() { m_Own = new Owner(this); }
		void Own() { if (!Owner.Mine(ref m_Own, this)) m_OnClick = new ButtonClickedEvent(); }
		public ButtonClickedEvent onClick
		{
			get { Own(); return m_OnClick; }
			set { Own(); m_OnClick = value; }
		}

		void Press()
		{
			if (!IsActive() || !IsInteractable()) return;
			onClick.Invoke();
		}

		// A tap: ExecuteEvents.Execute(button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler).
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// A null eventData counts as a left click here; Unity reads eventData.button directly
			// and so would throw.
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
			Press();
		}
		public virtual void OnSubmit(BaseEventData eventData) { Press(); }
	}

	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public enum ToggleTransition { None, Fade }
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] bool m_IsOn;
		[SerializeField] ToggleGroup m_Group;
		ToggleEvent m_OnValueChanged = new ToggleEvent();
		Owner m_Own;
		public Toggle() { m_Own = new Owner(this); }
		void Own() { if (!Owner.Mine(ref m_Own, this)) m_OnValueChanged = new ToggleEvent(); }

		public ToggleTransition toggleTransition = ToggleTransition.Fade;
		public Graphic graphic;
		public ToggleEvent onValueChanged
		{
			get { Own(); return m_OnValueChanged; }
			set { Own(); m_OnValueChanged = value; }
		}

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				if (m_Group != null) m_Group.UnregisterToggle(this);
				m_Group = value;
				if (m_Group != null)
				{
					m_Group.RegisterToggle(this);
					if (m_IsOn) m_Group.NotifyToggleOn(this);
				}
			}
		}

		public bool isOn { get { return m_IsOn; } set { Set(value, true); } }
		public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

		void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value) return;
			m_IsOn = value;
			if (m_Group != null) m_Group.RegisterToggle(this);
			if (m_Group != null && IsActive())
			{
				if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
				{
					m_IsOn = true;
					m_Group.NotifyToggleOn(this, sendCallback);
				}
			}
			// Unity fades the graphic over a short time when toggleTransition is Fade, but this
			// stub sets the alpha at once for either transition.
			if (graphic != null) graphic.canvasRenderer.SetAlpha(m_IsOn ? 1f : 0f);
			if (sendCallback) onValueChanged.Invoke(m_IsOn);
		}

		void InternalToggle() { if (IsActive() && IsInteractable()) isOn = !isOn; }
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
			InternalToggle();
		}
		public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
	}

	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] bool m_AllowSwitchOff;
		List<Toggle> m_Toggles = new List<Toggle>();
		Owner m_Own;
		public ToggleGroup() { m_Own = new Owner(this); }
		public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

		// Only toggles that still name this group count (a clone's toggles register when they change).
		List<Toggle> Toggles() { if (!Owner.Mine(ref m_Own, this)) m_Toggles = new List<Toggle>(); m_Toggles.RemoveAll(t => t == null || t.group != this); return m_Toggles; }
		public void RegisterToggle(Toggle toggle) { if (!Toggles().Contains(toggle)) m_Toggles.Add(toggle); }
		public void UnregisterToggle(Toggle toggle) { Toggles().Remove(toggle); }
		public void NotifyToggleOn(Toggle toggle) { NotifyToggleOn(toggle, true); }
		/// <summary>
		/// Unity throws an ArgumentException when toggle is not in this group, but this stub has no
		/// such check and just switches the others off.
		/// </summary>
		public void NotifyToggleOn(Toggle toggle, bool sendCallback)
		{
			foreach (Toggle t in Toggles().ToArray())
			{
				if (t == toggle) continue;
				if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
			}
		}
		public bool AnyTogglesOn() { return Toggles().Exists(t => t.isOn); }
		public IEnumerable<Toggle> ActiveToggles() { return Toggles().FindAll(t => t.isOn); }
		public void SetAllTogglesOff() { SetAllTogglesOff(true); }
		public void SetAllTogglesOff(bool sendCallback)
		{
			bool old = m_AllowSwitchOff;
			m_AllowSwitchOff = true;
			foreach (Toggle t in Toggles().ToArray()) if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
			m_AllowSwitchOff = old;
		}
	}

	public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
	{
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] bool m_WholeNumbers;
		[SerializeField] protected float m_Value;
		SliderEvent m_OnValueChanged = new SliderEvent();
		Owner m_Own;
		public Slider() { m_Own = new Owner(this); }
		void Own() { if (!Owner.Mine(ref m_Own, this)) m_OnValueChanged = new SliderEvent(); }

		public RectTransform fillRect;
		public RectTransform handleRect;
		public Direction direction = Direction.LeftToRight;
		public SliderEvent onValueChanged
		{
			get { Own(); return m_OnValueChanged; }
			set { Own(); m_OnValueChanged = value; }
		}

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, true); } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, true); } }
		public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value, true); } }
		public virtual float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value, true); } }
		public float normalizedValue
		{
			get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); }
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

		/// <summary>
		/// fillRect and handleRect are never moved when the value changes, and OnDrag does nothing.
		/// Dragging a slider here therefore never changes its value, unlike in Unity.
		/// </summary>
		public virtual void OnDrag(PointerEventData eventData) { }
		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { eventData.useDragThreshold = false; }
	}

	public class Scrollbar : Selectable, IBeginDragHandler, IDragHandler
	{
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
		[Serializable] public class ScrollEvent : UnityEvent<float> { }

		[SerializeField] float m_Value;
		[SerializeField] float m_Size = 0.2f;
		ScrollEvent m_OnValueChanged = new ScrollEvent();
		Owner m_Own;
		public Scrollbar() { m_Own = new Owner(this); }
		void Own() { if (!Owner.Mine(ref m_Own, this)) m_OnValueChanged = new ScrollEvent(); }

		public RectTransform handleRect;
		public Direction direction = Direction.LeftToRight;
		public int numberOfSteps;
		public ScrollEvent onValueChanged
		{
			get { Own(); return m_OnValueChanged; }
			set { Own(); m_OnValueChanged = value; }
		}
		public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
		public float value { get { return m_Value; } set { Set(value, true); } }
		public virtual void SetValueWithoutNotify(float input) { Set(input, false); }
		void Set(float input, bool sendCallback)
		{
			float v = Mathf.Clamp01(input);
			if (numberOfSteps > 1) v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
			if (m_Value == v) return;
			m_Value = v;
			if (sendCallback) onValueChanged.Invoke(v);
		}
		public virtual void OnBeginDrag(PointerEventData eventData) { }
		/// <summary>
		/// As with Slider, dragging does nothing here and handleRect is not moved.
		/// </summary>
		public virtual void OnDrag(PointerEventData eventData) { }
	}

	// Holds positions and velocity; no layout is computed, so the normalized position is the value last set.
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
	{
		public enum MovementType { Unrestricted, Elastic, Clamped }
		public enum ScrollbarVisibility { Permanent, AutoHide, AutoHideAndExpandViewport }
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] RectTransform m_Content;
		[SerializeField] RectTransform m_Viewport;
		Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
		ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
		Owner m_Own;
		public ScrollRect() { m_Own = new Owner(this); }
		void Own() { if (!Owner.Mine(ref m_Own, this)) m_OnValueChanged = new ScrollRectEvent(); }

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
		public bool horizontal = true;
		public bool vertical = true;
		public MovementType movementType = MovementType.Elastic;
		public float elasticity = 0.1f;
		public bool inertia = true;
		public float decelerationRate = 0.135f;
		public float scrollSensitivity = 1f;
		public Scrollbar horizontalScrollbar;
		public Scrollbar verticalScrollbar;
		public ScrollbarVisibility horizontalScrollbarVisibility;
		public ScrollbarVisibility verticalScrollbarVisibility;
		public Vector2 velocity;
		public ScrollRectEvent onValueChanged
		{
			get { Own(); return m_OnValueChanged; }
			set { Own(); m_OnValueChanged = value; }
		}

		public Vector2 normalizedPosition
		{
			get { return m_NormalizedPosition; }
			set { SetNormalized(value); }
		}
		public float horizontalNormalizedPosition
		{
			get { return m_NormalizedPosition.x; }
			set { SetNormalized(new Vector2(value, m_NormalizedPosition.y)); }
		}
		public float verticalNormalizedPosition
		{
			get { return m_NormalizedPosition.y; }
			set { SetNormalized(new Vector2(m_NormalizedPosition.x, value)); }
		}

		void SetNormalized(Vector2 v)
		{
			if (movementType == MovementType.Clamped) v = new Vector2(Mathf.Clamp01(v.x), Mathf.Clamp01(v.y));
			if (v == m_NormalizedPosition) return;
			m_NormalizedPosition = v;
			if (horizontalScrollbar != null) horizontalScrollbar.SetValueWithoutNotify(v.x);
			if (verticalScrollbar != null) verticalScrollbar.SetValueWithoutNotify(v.y);
			onValueChanged.Invoke(v);
		}

		public virtual void StopMovement() { velocity = Vector2.zero; }
		public virtual void Rebuild(CanvasUpdate executing) { }
		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { velocity = Vector2.zero; }
		public virtual void OnBeginDrag(PointerEventData eventData) { }
		public virtual void OnEndDrag(PointerEventData eventData) { }
		/// <summary>
		/// Unity converts the screen delta to the content's local space, needs a left-button drag
		/// begun with OnBeginDrag, applies the movement type and recomputes the normalized
		/// position. This stub adds the raw delta to anchoredPosition, leaves the normalized
		/// position as it was and sends it unchanged. OnScroll does nothing.
		/// </summary>
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (m_Content == null || eventData == null) return;
			Vector2 d = eventData.delta;
			if (!horizontal) d.x = 0f;
			if (!vertical) d.y = 0f;
			m_Content.anchoredPosition += d;
			onValueChanged.Invoke(m_NormalizedPosition);
		}
		public virtual void OnScroll(PointerEventData data) { }
	}

	public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
		public enum InputType { Standard, AutoCorrect, Password }
		public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
		public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] protected Text m_TextComponent;
		[SerializeField] protected Graphic m_Placeholder;
		SubmitEvent m_OnEndEdit = new SubmitEvent();
		OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		Owner m_Own;
		public InputField() { m_Own = new Owner(this); }
		void Own() { if (!Owner.Mine(ref m_Own, this)) { m_OnEndEdit = new SubmitEvent(); m_OnValueChanged = new OnChangeEvent(); } }
		bool m_Focused;

		public ContentType contentType = ContentType.Standard;
		public InputType inputType = InputType.Standard;
		public CharacterValidation characterValidation = CharacterValidation.None;
		public LineType lineType = LineType.SingleLine;
		public int characterLimit;
		public bool readOnly;
		public bool shouldHideMobileInput;
		public char asteriskChar = '*';
		public int caretPosition;
		public int selectionAnchorPosition;
		public int selectionFocusPosition;
		public OnValidateInput onValidateInput;
		public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
		public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
		public bool isFocused { get { return m_Focused; } }
		public bool multiLine { get { return lineType != LineType.SingleLine; } }

		public SubmitEvent onEndEdit
		{
			get { Own(); return m_OnEndEdit; }
			set { Own(); m_OnEndEdit = value; }
		}
		public OnChangeEvent onValueChanged
		{
			get { Own(); return m_OnValueChanged; }
			set { Own(); m_OnValueChanged = value; }
		}

		public string text { get { return m_Text; } set { SetText(value, true); } }
		public void SetTextWithoutNotify(string input) { SetText(input, false); }

		/// <summary>
		/// Unlike Unity, characterValidation and onValidateInput are never applied here, so any
		/// characters are accepted. With characterLimit 5, "abcdefg" is stored as "abcde".
		/// </summary>
		void SetText(string value, bool sendCallback)
		{
			string v = value ?? string.Empty;
			if (lineType == LineType.SingleLine) v = v.Replace("\n", "").Replace("\r", "");
			if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
			if (v == m_Text) return;
			m_Text = v;
			if (m_TextComponent != null) m_TextComponent.text = contentType == ContentType.Password || contentType == ContentType.Pin ? new string(asteriskChar, v.Length) : v;
			if (m_Placeholder != null) m_Placeholder.enabled = v.Length == 0;
			if (sendCallback) onValueChanged.Invoke(m_Text);
		}

		/// <summary>
		/// isFocused turns true at once here, while in Unity focus is taken on a later update.
		/// </summary>
		public void ActivateInputField() { m_Focused = true; }
		public void DeactivateInputField()
		{
			if (!m_Focused) return;
			m_Focused = false;
			onEndEdit.Invoke(m_Text);
		}
		public void ForceLabelUpdate() { }
		/// <summary>
		/// shift is ignored and the selection positions stay as they were. In Unity, moving without
		/// shift also collapses the selection to the caret, and moving with shift extends it.
		/// </summary>
		public void MoveTextEnd(bool shift) { caretPosition = m_Text.Length; }
		public void MoveTextStart(bool shift) { caretPosition = 0; }

		// Stand-in only: types text as a user would (value changes, then the edit ends).
		public void SimulateTyping(string value) { ActivateInputField(); text = value; DeactivateInputField(); }

		public virtual void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) ActivateInputField(); }
		public virtual void OnSubmit(BaseEventData eventData) { if (IsInteractable()) ActivateInputField(); }
		public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); }
	}

	public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable] public class DropdownEvent : UnityEvent<int> { }
		[Serializable] public class OptionData
		{
			public string text;
			public Sprite image;
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
			public OptionData(Sprite image) { this.image = image; }
			public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
		}

		[SerializeField] int m_Value;
		DropdownEvent m_OnValueChanged = new DropdownEvent();
		Owner m_Own;
		public Dropdown() { m_Own = new Owner(this); }
		void Own() { if (!Owner.Mine(ref m_Own, this)) { m_OnValueChanged = new DropdownEvent(); options = new List<OptionData>(options); } }

		public Text captionText;
		public Image captionImage;
		public List<OptionData> options = new List<OptionData>();
		public DropdownEvent onValueChanged
		{
			get { Own(); return m_OnValueChanged; }
			set { Own(); m_OnValueChanged = value; }
		}
		public int value { get { return m_Value; } set { Set(value, true); } }
		public void SetValueWithoutNotify(int input) { Set(input, false); }
		void Set(int v, bool sendCallback)
		{
			v = Mathf.Clamp(v, 0, Mathf.Max(0, options.Count - 1));
			if (v == m_Value) return;
			m_Value = v;
			RefreshShownValue();
			if (sendCallback) onValueChanged.Invoke(m_Value);
		}
		public void RefreshShownValue()
		{
			OptionData o = m_Value < options.Count ? options[m_Value] : null;
			if (captionText != null) captionText.text = o != null ? o.text ?? "" : "";
			if (captionImage != null) captionImage.sprite = o != null ? o.image : null;
		}
		public void AddOptions(List<string> list) { foreach (string s in list) options.Add(new OptionData(s)); RefreshShownValue(); }
		public void AddOptions(List<OptionData> list) { options.AddRange(list); RefreshShownValue(); }
		public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }
		/// <summary>
		/// Show, Hide and OnPointerClick do nothing here, so no option list is ever built, whereas
		/// in Unity a click opens the list.
		/// </summary>
		public void Show() { }
		public void Hide() { }
		public virtual void OnPointerClick(PointerEventData eventData) { }
		public virtual void OnSubmit(BaseEventData eventData) { }
	}
}
