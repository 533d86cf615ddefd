// Stand-in for the Unity engine: UnityEngine.Events, UnityEngine.EventSystems and UnityEngine.UI,
// holding the UI state the scripts read and write. The player stand-in clicks, types and drags.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) l(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public class PointerEventData { }
    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        /// <summary>
        /// colors starts as an all-zero ColorBlock here, unlike Unity, whose Selectable starts with
        /// ColorBlock.defaultColorBlock.
        /// </summary>
        public ColorBlock colors;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool m_IsOn;
        public bool isOn
        {
            get { return m_IsOn; }
            set { if (m_IsOn != value) { m_IsOn = value; onValueChanged.Invoke(value); } }
        }
    }

    public class InputField : Selectable
    {
        /// <summary>
        /// Assigning text raises no event here, unlike Unity's InputField, whose text setter
        /// invokes onValueChanged.
        /// </summary>
        public string text = string.Empty;
        public int caretPosition;
        public bool shouldHideMobileInput;
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public bool vertical = true;
    }
}

