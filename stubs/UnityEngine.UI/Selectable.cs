// Stand-in for Unity's uGUI controls (Selectable, Button, Slider) (engine package), written for this project:
// values are held, events invoke their listeners. No raycasts here: a click reaches a Button through
// OnPointerClick (a test or the host calls it) or through onClick.Invoke().
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        /// <summary>The Animator on this GameObject (transition animations).</summary>
        public Animator animator => GetComponent<Animator>();

        public virtual bool IsInteractable()
        {
            return m_Interactable;
        }

        /// <summary>Pressing a control selects it in the current EventSystem, as in Unity.</summary>
        public virtual void OnPointerDown(PointerEventData _eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick ?? (m_OnClick = new ButtonClickedEvent()); }
            set { m_OnClick = value; }
        }

        /// <summary>A click: selects the button and invokes onClick when active and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData _eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            OnPointerDown(_eventData);
            onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue = 0f;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value = 0f;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        /// <summary>Clamped to [minValue, maxValue]; a change invokes onValueChanged.</summary>
        public float value
        {
            get { return m_Value; }
            set { Set(value, true); }
        }

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged ?? (m_OnValueChanged = new SliderEvent()); }
            set { m_OnValueChanged = value; }
        }

        private void Set(float _value, bool _notify)
        {
            float v = Math.Max(Math.Min(m_MinValue, m_MaxValue), Math.Min(Math.Max(m_MinValue, m_MaxValue), _value));
            if (v == m_Value) return;
            m_Value = v;
            if (_notify) onValueChanged.Invoke(v);
        }
    }
}
