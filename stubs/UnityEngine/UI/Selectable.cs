// Stand-in for UnityEngine.UI's Selectable, Button, Toggle and Slider (Unity cannot be had here): their values and events.
// Nothing is pointed at: the host presses a Button (or Toggle) with Press(), which, like a click, only acts when it is active and interactable.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        // Interactable itself and not blocked by a CanvasGroup above it.
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (var t = transform; t != null; t = t.parent)
                { var g = t.GetComponent<CanvasGroup>(); if (g && g.enabled && !g.interactable) return false; }
            return true;
        }

        internal bool Usable() => this && IsActive() && IsInteractable();

        internal static void Run(System.Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        // Not Unity API: the host's click. Returns whether the button took it.
        public bool Press()
        {
            if (!Usable()) return false;
            Run(onClick.Invoke);
            return true;
        }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        bool m_IsOn;
        ToggleGroup m_Group;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; if (value && m_Group) m_Group.NotifyToggleOn(this); onValueChanged.Invoke(value); }
        }
        public ToggleGroup group
        {
            get => m_Group;
            set { if (m_Group) m_Group.toggles.Remove(this); m_Group = value; if (value) value.toggles.Add(this); }
        }

        // Not Unity API: the host's click, which flips the toggle.
        public bool Press()
        {
            if (!Usable()) return false;
            if (m_IsOn && m_Group && !m_Group.allowSwitchOff) return true;
            Run(() => isOn = !isOn);
            return true;
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        float m_MinValue, m_MaxValue = 1f, m_Value;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get => m_MinValue; set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value); } }
        public float value { get => m_Value; set => Set(value); }

        void Set(float v)
        {
            v = Mathf.Clamp(v, m_MinValue, m_MaxValue);
            if (m_Value == v) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }
}
