// Stand-in for UnityEngine.UI's InputField (Unity cannot be had here): its text, limit and events. Nothing is typed into it:
// the host enters a whole line with Submit(), as a player types and ends the edit. The content type is kept, not enforced.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        string m_Text = "";
        int m_CharacterLimit;
        public ContentType contentType { get; set; }
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public int characterLimit { get => m_CharacterLimit; set => m_CharacterLimit = Math.Max(0, value); }

        public string text
        {
            get => m_Text;
            set
            {
                var v = value ?? "";
                if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
                if (v == m_Text) return;
                m_Text = v;
                onValueChanged.Invoke(v);
            }
        }

        // Not Unity API: the host types a line and ends the edit. Returns whether the field took it.
        public bool Submit(string line)
        {
            if (!Usable()) return false;
            Run(() => { text = line; onEndEdit.Invoke(text); });
            return true;
        }
    }
}
