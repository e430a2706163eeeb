// Stand-in for uGUI's HorizontalLayoutGroup (Unity cannot be had here): as the canvas rebuild does each frame, it places
// its active children side by side from the left, each its width (sizeDelta.x) plus spacing after the one before.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : UIBehaviour
    {
        public float spacing;

        void LateUpdate()
        {
            float x = 0;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf || !(child is RectTransform rt)) continue;
                rt.anchoredPosition = new Vector2(x, 0);
                x += rt.sizeDelta.x + spacing;
            }
        }
    }
}
