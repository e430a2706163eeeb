// Stand-in for UnityEngine.UI's ScrollRect (Unity cannot be had here): nothing scrolls; it keeps its content and position.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        float m_Vertical = 1f;
        public RectTransform content { get; set; }
        public float verticalNormalizedPosition { get => m_Vertical; set => m_Vertical = Mathf.Clamp01(value); }
    }
}
