// Stand-in for UnityEngine.EventSystems.EventTrigger (Unity cannot be had here): the pointer-down and pointer-up calls wired
// in the inspector on a HUD button; the host's pointer presses and releases it.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType { PointerDown = 2, PointerUp = 3 }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
        [Serializable] public class Entry { public EventTriggerType eventID; public TriggerEvent callback = new TriggerEvent(); }

        public List<Entry> triggers = new List<Entry>();

        // Not Unity API: the host's pointer going down or up on this object.
        public void Pointer(EventTriggerType type)
        {
            if (!isActiveAndEnabled) return;
            foreach (var e in triggers.ToArray()) if (e.eventID == type) e.callback.Invoke(new BaseEventData(EventSystem.current));
        }
    }
}
