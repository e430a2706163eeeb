// Stand-in for UnityEngine's Gradient, GradientColorKey and GradientAlphaKey (Unity cannot be had here): the colour and alpha
// keys; as in Unity, the key arrays are handed out and taken in as copies.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        GradientColorKey[] m_Color = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_Alpha = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys { get => (GradientColorKey[])m_Color.Clone(); set => m_Color = value == null ? new GradientColorKey[0] : (GradientColorKey[])value.Clone(); }
        public GradientAlphaKey[] alphaKeys { get => (GradientAlphaKey[])m_Alpha.Clone(); set => m_Alpha = value == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])value.Clone(); }

        internal Gradient Copy() => new Gradient { m_Color = m_Color, m_Alpha = m_Alpha };
    }
}
