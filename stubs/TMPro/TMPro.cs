// Stand-in for TextMesh Pro (TMPro): text components, dropdown and input field with their events; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public string text { get; set; }
            public OptionData(string text) { this.text = text; }
            public override string ToString() { return text; }
        }

        public class DropdownEvent : UnityEvent<int> { }
        public readonly DropdownEvent onValueChanged = new DropdownEvent();

        // Replacing the options keeps the value (index), as Unity's dropdown does.
        public List<OptionData> options { get; set; } = new List<OptionData>();

        int m_Value;
        // Host: selecting an option is setting value; a change (clamped into the options) raises onValueChanged.
        public int value
        {
            get { return m_Value; }
            set
            {
                if (options.Count == 0) return;
                value = Math.Clamp(value, 0, options.Count - 1);
                if (value == m_Value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        public readonly OnChangeEvent onValueChanged = new OnChangeEvent();
        public readonly SubmitEvent onEndEdit = new SubmitEvent();

        string m_Text = "";
        public string text
        {
            get { return m_Text; }
            set { value ??= ""; if (m_Text == value) return; m_Text = value; onValueChanged.Invoke(value); }
        }

        // Host: the user types this text into the field and ends the edit (if active, enabled and interactable).
        public void SubmitText(string typed) { Click(() => { text = typed; onEndEdit.Invoke(m_Text); }); }
    }
}
