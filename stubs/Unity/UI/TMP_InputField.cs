// Stand-in for TextMesh Pro: TMP_InputField (text with change, end-edit and submit events; a character limit).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Setting <see cref="text"/> cuts it to <see cref="characterLimit"/> (0 = none) and raises
    /// <see cref="onValueChanged"/> when it changed. End of editing and submit are raised by whoever
    /// does the typing (the engine's "type" command) through <see cref="onEndEdit"/>/<see cref="onSubmit"/>.
    /// </summary>
    public class TMP_InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private TMP_Text m_TextComponent;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();

        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }

        /// <summary>The text component that shows the text (kept in step when set).</summary>
        public TMP_Text textComponent { get => m_TextComponent; set => m_TextComponent = value; }

        public int characterLimit { get => m_CharacterLimit; set { m_CharacterLimit = value; SetText(m_Text, true); } }

        public string text { get => m_Text; set => SetText(value, true); }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        private void SetText(string value, bool sendCallback)
        {
            value ??= "";
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
            if (m_Text == value) return;
            m_Text = value;
            if (m_TextComponent != null) m_TextComponent.text = value;
            if (sendCallback) m_OnValueChanged.Invoke(value);
        }
    }
}
