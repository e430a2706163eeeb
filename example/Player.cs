using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    // The player's hands: press a button on screen by its object name or its label, type into the input field.
    public static class Player
    {
        static string Label(Component c) { var t = c.GetComponentInChildren<Text>(); return t ? t.text : ""; }
        static bool Is(Component c, string what) => string.Equals(c.name, what, StringComparison.OrdinalIgnoreCase) || string.Equals(Label(c), what, StringComparison.OrdinalIgnoreCase);

        public static bool Click(string what) => Press(what) && Release(what) || Button(what);

        static bool Button(string what)
        {
            var b = Object.FindObjectsOfType<Button>().FirstOrDefault(x => Is(x, what));
            if (b != null) return b.Press();
            var t = Object.FindObjectsOfType<Toggle>().FirstOrDefault(x => Is(x, what));
            if (t != null) return t.Press();
            return false;
        }

        // A button with pointer-down/up calls (EventTrigger) pressed or released.
        static EventTrigger Trigger(string what) => Object.FindObjectsOfType<EventTrigger>().FirstOrDefault(x => Is(x, what));
        public static bool Press(string what) { var t = Trigger(what); t?.Pointer(EventTriggerType.PointerDown); return t != null; }
        public static bool Release(string what) { var t = Trigger(what); t?.Pointer(EventTriggerType.PointerUp); return t != null; }

        public static bool Type(string text)
        {
            var field = Object.FindObjectsOfType<InputField>().FirstOrDefault();
            return field != null && field.Submit(text);
        }

        // The texts on screen now.
        public static string[] Texts() => Object.FindObjectsOfType<Text>().Where(t => t.enabled && t.text.Length > 0).Select(t => t.text).ToArray();
    }
}
