// Stand-in for UnityEngine.UI.ToggleGroup (Unity cannot be had here): of the toggles set to it, turning one on turns the
// others off, and unless allowSwitchOff the one that is on stays on when clicked (tabs).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff { get; set; }

        internal readonly List<Toggle> toggles = new List<Toggle>();

        internal void NotifyToggleOn(Toggle on)
        {
            foreach (var t in toggles.ToArray()) if (t != on) t.isOn = false;
        }
    }
}
