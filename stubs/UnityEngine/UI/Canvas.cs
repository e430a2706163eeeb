// Stand-in for UnityEngine's Canvas, CanvasGroup, CanvasRenderer and TextAnchor (Unity cannot be had here): nothing is drawn,
// they keep what is set on them; a CanvasGroup's interactable also gates the Selectables below it.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        float _alpha = 1f;
        public float alpha { get => _alpha; set => _alpha = Mathf.Clamp01(value); }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public sealed class CanvasRenderer : Component
    {
        float alpha = 1f;
        public void SetAlpha(float alpha) => this.alpha = alpha;
        public float GetAlpha() => alpha;
    }
}
