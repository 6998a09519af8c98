// Stand-in for the Unity engine API: UnityEngine.UI controls (Selectable, Button, Toggle, Slider, InputField,
// ScrollRect). A click reaches them through ExecuteEvents; their events are UnityEvents.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    // As the engine's, a control takes a pointer's press (selecting it) and release, so they don't
    // reach the objects it sits in.
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }
        public Image image => m_TargetGraphic as Image;
        /// <summary>
        /// No transition changes anything here. Unity tints, swaps sprites on, or animates the
        /// target graphic as the control's state changes.
        /// </summary>
        public Transition transition { get; set; } = Transition.ColorTint;
        public SpriteState spriteState { get; set; }

        /// <summary>
        /// Only the control's own flag is read here, unlike Unity, which also returns false when an
        /// enclosing CanvasGroup disallows interaction.
        /// </summary>
        public virtual bool IsInteractable() => m_Interactable;

        public virtual void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);

        /// <summary>
        /// A press with any pointer button selects the control here. Unity's reacts to the left
        /// button only.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
                Select();
        }

        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => m_OnClick;

        /// <summary>
        /// Any button's click invokes onClick here, whereas Unity's Button ignores clicks other
        /// than the left button. Toggle's click behaves the same way.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
                m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged => m_OnValueChanged;

        // Like the engine's, a change of isOn (a click or a set from code) raises onValueChanged.
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                m_OnValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
                isOn = !isOn;
        }
    }

    // Pressed and dragged, the value follows the pointer along the slider's width (from its handle's
    // place where the handle is pressed); the handle stands at the value.
    public class Slider : Selectable, IPointerDownHandler, IDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft }

        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        float pressOffset;
        public RectTransform handleRect { get; set; }
        public Direction direction { get; set; }

        float ScreenX(RectTransform rect, float at)
        {
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            Vector3 world = Vector3.Lerp(corners[0], corners[3], at);
            // The conversion goes through Camera.main, or uses the world x as it stands when there
            // is none. Unity converts through the event's pressEventCamera instead.
            return Camera.main ? Camera.main.WorldToScreenPoint(world).x : world.x;
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            bool onHandle = false;
            for (Transform t = eventData.pointerEnter ? eventData.pointerEnter.transform : null; t != null; t = t.parent)
                onHandle |= t == handleRect;
            pressOffset = onHandle ? eventData.position.x - ScreenX(handleRect, 0.5f) : 0f;
            OnDrag(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
                return;
            float left = ScreenX((RectTransform)transform, 0f), right = ScreenX((RectTransform)transform, 1f);
            float t = Mathf.Clamp01((eventData.position.x - pressOffset - left) / (right - left));
            value = Mathf.Lerp(m_MinValue, m_MaxValue, direction == Direction.RightToLeft ? 1f - t : t);
        }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public float minValue { get => m_MinValue; set { m_MinValue = value; this.value = m_Value; } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; this.value = m_Value; } }
        public SliderEvent onValueChanged => m_OnValueChanged;

        public virtual float value
        {
            get => m_Value;
            set
            {
                float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (v == m_Value)
                    return;
                m_Value = v;
                if (handleRect)
                {
                    float n = m_MaxValue > m_MinValue ? (v - m_MinValue) / (m_MaxValue - m_MinValue) : 0f;
                    n = direction == Direction.RightToLeft ? 1f - n : n;
                    handleRect.anchorMin = new Vector2(n, handleRect.anchorMin.y);
                    handleRect.anchorMax = new Vector2(n, handleRect.anchorMax.y);
                }
                m_OnValueChanged.Invoke(v);
            }
        }
    }

    // A text field: a pointer press or ActivateInputField focuses it (the event system's selected object);
    // setting its text reports the change; DeactivateInputField ends the edit of a focused field.
    public class InputField : Selectable, IPointerDownHandler
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] int m_CharacterLimit;
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        /// <summary>
        /// A focused field takes no typed keys here, so its text changes only through the text
        /// property. Unity's field reads keyboard input while it is focused.
        /// </summary>
        bool focused;

        public int characterLimit { get => m_CharacterLimit; set => m_CharacterLimit = value; }
        public SubmitEvent onEndEdit => m_OnEndEdit;
        public OnChangeEvent onValueChanged => m_OnValueChanged;
        public bool isFocused => focused;

        public string text
        {
            get => m_Text;
            set
            {
                string v = value ?? "";
                v = m_CharacterLimit > 0 && v.Length > m_CharacterLimit ? v.Substring(0, m_CharacterLimit) : v;
                if (v == m_Text)
                    return;
                m_Text = v;
                m_OnValueChanged.Invoke(v);
            }
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
                ActivateInputField();
        }

        public void ActivateInputField()
        {
            focused = true;
            Select();
        }

        public void DeactivateInputField()
        {
            if (!focused)
                return;
            focused = false;
            if (EventSystem.current?.currentSelectedGameObject == gameObject)
                EventSystem.current.SetSelectedGameObject(null);
            m_OnEndEdit.Invoke(m_Text);
        }

        // The caret is not drawn.
        public void MoveTextEnd(bool shift) { }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public float scrollSensitivity { get; set; } = 1f;
        public ScrollRectEvent onValueChanged => m_OnValueChanged;

        // A drag moves the content by the pointer's delta along the axes it scrolls and reports the new position.
        public virtual void OnBeginDrag(PointerEventData eventData) { }

        /// <summary>
        /// The content moves freely by the raw delta. movementType and scrollSensitivity are never
        /// read and nothing clamps to the content's bounds, unlike Unity, which applies elastic or
        /// clamped movement.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (m_Content == null)
                return;
            m_Content.anchoredPosition += new Vector2(horizontal ? eventData.delta.x : 0f, vertical ? eventData.delta.y : 0f);
            // The content's anchoredPosition is reported here, unlike Unity, whose onValueChanged
            // passes the normalized scroll position, with each axis between 0 and 1.
            m_OnValueChanged.Invoke(m_Content.anchoredPosition);
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }
    }
}
