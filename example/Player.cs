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
        static string Icon(Component c) => c.GetComponentsInChildren<Image>().FirstOrDefault(i => i.sprite != null)?.sprite.name;
        static bool Is(Component c, string what, bool icon = true) => string.Equals(c.name, what, StringComparison.OrdinalIgnoreCase) || string.Equals(Label(c), what, StringComparison.OrdinalIgnoreCase)
            || icon && string.Equals(Icon(c), what, StringComparison.OrdinalIgnoreCase);

        public static bool Click(string what) => Press(what) && Release(what) || Button(what);

        static bool Button(string what)
        {
            var b = (Button)Find<Button>(what, false);
            if (b != null) return !Covered(b) && b.Press();
            var t = Object.FindObjectsOfType<Toggle>().FirstOrDefault(x => Is(x, what));
            if (t != null) return t.Press();
            return false;
        }

        // The click lands on what lies over the button: an active raycast-target image laid on it, a later sibling placed at the
        // same place with the same size (the builders that lay one set its size; the stand-in's default size is no placement).
        static bool Covered(Component c) => c.transform.parent != null && c.transform.parent.GetComponentsInChildren<Image>().Any(g =>
            g.transform.parent == c.transform.parent && g.transform.GetSiblingIndex() > c.transform.GetSiblingIndex() && g.raycastTarget && g.IsActive()
            && g.transform is RectTransform r && c.transform is RectTransform o && r.anchoredPosition == o.anchoredPosition && r.sizeDelta == o.sizeDelta && r.sizeDelta != new Vector2(100, 100));

        // A button with pointer-down/up calls (EventTrigger) pressed or released.
        static EventTrigger Trigger(string what) => Object.FindObjectsOfType<EventTrigger>().FirstOrDefault(x => Is(x, what));
        public static bool Press(string what) { var t = Trigger(what); t?.Pointer(EventTriggerType.PointerDown); return t != null; }
        public static bool Release(string what) { var t = Trigger(what); t?.Pointer(EventTriggerType.PointerUp); return t != null; }

        // Drags a thing (its name, label or icon) and drops it on a slot (its name or label, or its row's): begin-drag, drag,
        // drop and end-drag as the event system sends them. "A/B" is B inside A; "nowhere" drops it on the empty screen.
        public static bool Drag(string what, string where)
        {
            var from = Find<IBeginDragHandler>(what, true);
            if (from == null) return false;
            var e = new PointerEventData(EventSystem.current) { pointerDrag = from.gameObject };
            ((IBeginDragHandler)from).OnBeginDrag(e);
            if (e.pointerDrag == null) return true;
            (from as IDragHandler)?.OnDrag(e);
            var to = where == "nowhere" ? null : Find<IDropHandler>(where, true);
            (to as IDropHandler)?.OnDrop(e);
            (from as IEndDragHandler)?.OnEndDrag(e);
            return to != null || where == "nowhere";
        }

        // The first active T whose name, label or icon (or, for a slot, its row's) is the path's last part, inside the earlier parts.
        static MonoBehaviour Find<T>(string path, bool orRow)
        {
            var parts = path.Split('/');
            return Object.FindObjectsOfType<MonoBehaviour>().Where(c => c is T).FirstOrDefault(c =>
            {
                if (!Is(c, parts[^1]) && !(orRow && c.transform.parent && Is(c.transform.parent, parts[^1], false))) return false;
                var t = c.transform;
                for (int i = parts.Length - 2; i >= 0; i--)
                {
                    do t = t.parent; while (t && !Is(t, parts[i], false));
                    if (!t) return false;
                }
                return true;
            });
        }

        public static bool Type(string text)
        {
            var field = Object.FindObjectsOfType<InputField>().FirstOrDefault();
            return field != null && field.Submit(text);
        }

        // A slider on screen, by its object name, dragged to a value.
        public static bool Slide(string what, float value)
        {
            var s = Object.FindObjectsOfType<Slider>().FirstOrDefault(x => x.IsActive() && Is(x, what));
            if (s != null) s.value = value;
            return s != null;
        }

        // The texts on screen now.
        public static string[] Texts() => Object.FindObjectsOfType<Text>().Where(t => t.enabled && t.text.Length > 0).Select(t => t.text).ToArray();
    }
}
