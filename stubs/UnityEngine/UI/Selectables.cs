// Stand-in for the Unity engine's UI controls (UnityEngine.UI.Selectable, Button, Toggle, ToggleGroup, Slider, InputField): their values, events and click/submit entry points.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        /// <summary>interactable, and no CanvasGroup on this object or above it has interactable off.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.interactable) return false;
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        void Press()
        {
            if (IsActive() && IsInteractable()) m_OnClick.Invoke();
        }

        /// <summary>A tap: invokes onClick when active and interactable (eventData may be null).</summary>
        public virtual void OnPointerClick(PointerEventData eventData) { Press(); }
        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        // Every live toggle, so a ToggleGroup can find its members without keeping its own list.
        static readonly List<Toggle> s_All = new List<Toggle>();

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool m_IsOn;
        ToggleGroup m_Group;

        public Toggle() { lock (s_All) s_All.Add(this); }

        internal static List<Toggle> Members(ToggleGroup group)
        {
            var list = new List<Toggle>();
            lock (s_All)
            {
                s_All.RemoveAll(t => t == null);
                foreach (var t in s_All) if (t.m_Group == group && t.IsActive()) list.Add(t);
            }
            return list;
        }

        /// <summary>Joining a group while on turns the group's other toggles off.</summary>
        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                m_Group = value;
                if (value != null && m_IsOn && IsActive()) value.NotifyToggleOn(this);
            }
        }

        /// <summary>Fires onValueChanged when the value changes. In a group (active toggle): turning on first turns the others off;
        /// turning off the last one on is refused unless the group allows switching off.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        void Set(bool value, bool notify)
        {
            bool was = m_IsOn;
            m_IsOn = value;
            if (m_Group != null && IsActive())
            {
                if (m_IsOn || (!m_Group.allowSwitchOff && !m_Group.AnyTogglesOn()))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, notify);
                }
            }
            if (notify && was != m_IsOn) onValueChanged.Invoke(m_IsOn);
        }

        void Flip()
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }

        /// <summary>A tap: flips isOn when active and interactable (eventData may be null).</summary>
        public virtual void OnPointerClick(PointerEventData eventData) { Flip(); }
        public virtual void OnSubmit(BaseEventData eventData) { Flip(); }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;

        /// <summary>Turns every other active member off (their callbacks fire now, before the caller's own).</summary>
        public void NotifyToggleOn(Toggle toggle) { NotifyToggleOn(toggle, true); }

        public void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            foreach (var t in Toggle.Members(this))
            {
                if (t == toggle) continue;
                if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            }
        }

        public bool AnyTogglesOn() { return Toggle.Members(this).Exists(t => t.isOn); }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue = 0f;
        public float maxValue = 1f;
        public bool wholeNumbers;
        float m_Value;

        float Clamp(float v)
        {
            v = v < minValue ? minValue : v > maxValue ? maxValue : v;
            return wholeNumbers ? (float)System.Math.Round(v) : v;
        }

        /// <summary>Clamped to minValue..maxValue (rounded when wholeNumbers); onValueChanged fires when it changes.</summary>
        public float value
        {
            get { return Clamp(m_Value); }
            set
            {
                float old = this.value, v = Clamp(value);
                m_Value = v;
                if (v != old) onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable, ISubmitHandler
    {
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }

        string m_Text = "";
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();

        /// <summary>Setting a different text fires onValueChanged.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (v == m_Text) return;
                m_Text = v;
                onValueChanged.Invoke(v);
            }
        }

        /// <summary>Ends the edit: onEndEdit gets the text.</summary>
        public void DeactivateInputField() { onEndEdit.Invoke(m_Text); }

        /// <summary>Enter pressed: ends the edit when active and interactable.</summary>
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (IsActive() && IsInteractable()) DeactivateInputField();
        }
    }
}
