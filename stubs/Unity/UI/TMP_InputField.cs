// Stand-in for TextMesh Pro: TMP_InputField (text with change and end-edit events).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Setting <see cref="text"/> raises <see cref="onValueChanged"/> when it changed. End of editing is
    /// raised by whoever does the typing (the engine's "type" command) through <see cref="onEndEdit"/>.
    /// </summary>
    public class TMP_InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();

        public OnChangeEvent onValueChanged => m_OnValueChanged;
        public SubmitEvent onEndEdit => m_OnEndEdit;

        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_Text == value) return;
                m_Text = value;
                m_OnValueChanged.Invoke(value);
            }
        }
    }
}
