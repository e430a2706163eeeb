/*
 * Creates GameObjects with an optional parent and inactive state, attaches components, and
 * assembles UI pieces: RectTransform objects, text, and buttons with a child label. Asset building
 * and setting fields by name are passed on to Host and Inspector. Every object builder goes
 * through Go, so parenting and activation work the same way throughout.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    // Small builders for the objects the Unity editor would have saved in scenes and prefabs.
    public static class Build
    {
        public static GameObject Go(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            // Passing false keeps the new object's zero local position under the parent, so
            // callers set localPosition relative to the parent afterwards.
            if (parent != null) go.transform.SetParent(parent, false);
            // Deactivation comes after parenting, and components added later stay on an inactive
            // object until something turns it on.
            if (!active) go.SetActive(false);
            return go;
        }
        public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component => Go(name, parent, active).AddComponent<T>();
        public static GameObject Ui(string name, Transform parent, bool active = true)
        {
            var go = Go(name, parent, active);
            // Adding a RectTransform replaces the plain Transform, which the Text and Button
            // components added on top need.
            go.AddComponent<RectTransform>();
            return go;
        }
        public static Text Text(string name, Transform parent, string text = "", bool active = true)
        {
            var t = Ui(name, parent, active).AddComponent<Text>();
            t.text = text;
            return t;
        }
        public static Button Button(string name, Transform parent, string label, bool active = true)
        {
            var b = Ui(name, parent, active).AddComponent<Button>();
            // The label is a child named "txt_msg".
            Text("txt_msg", b.transform, label);
            return b;
        }
        // A button wired in the inspector to a method of a component (a persistent listener).
        public static Button Button(string name, Transform parent, string label, UnityEngine.Object target, string method)
        {
            var b = Button(name, parent, label);
            b.onClick.AddPersistentListener(target, method);
            return b;
        }
        public static CanvasGroup Group(string name, Transform parent, bool active = false) => Ui(name, parent, active).AddComponent<CanvasGroup>();
        public static AudioSource Audio(string name, Transform parent) => Add<AudioSource>(name, parent);
        public static AudioClip Clip(string name) => new AudioClip(name, 1f);
        public static void EventSystem() => Add<EventSystem>("EventSystem");
        public static T Asset<T>(Func<T> build) => Host.Asset(build);
        public static void Set(object target, string field, object value) => Inspector.Set(target, field, value);
    }
}
