// Stand-in for UnityEngine.UI's Graphic, Text and Image (Unity cannot be had here): nothing is drawn; they keep what is set on them.
// A Graphic's object gets a RectTransform and a CanvasRenderer, as Unity's RequireComponent gives it.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => gameObject.transform as RectTransform ?? gameObject.AddComponent<RectTransform>();
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();

        void Awake() { _ = rectTransform; _ = canvasRenderer; }
    }

    public class Text : Graphic
    {
        string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get; set; } = 14;
    }

    public class Image : Graphic
    {
        float m_FillAmount = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }
}
