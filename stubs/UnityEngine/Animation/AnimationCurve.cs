// Stand-in for UnityEngine's AnimationCurve and Keyframe (Unity cannot be had here): a curve of keys, evaluated by straight
// lines between them and held flat outside them (Unity uses the keys' tangents; the host's curves give the points).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        float m_Time, m_Value;
        public Keyframe(float time, float value) { m_Time = time; m_Value = value; }
        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] m_Curve = new Keyframe[0];

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => (Keyframe[])m_Curve.Clone();
            set { m_Curve = value == null ? new Keyframe[0] : (Keyframe[])value.Clone(); Array.Sort(m_Curve, (a, b) => a.time.CompareTo(b.time)); }
        }
        public int length => m_Curve.Length;

        public float Evaluate(float time)
        {
            var k = m_Curve;
            if (k.Length == 0) return 0f;
            if (time <= k[0].time) return k[0].value;
            for (int i = 1; i < k.Length; i++)
                if (time <= k[i].time)
                {
                    float span = k[i].time - k[i - 1].time;
                    return span <= 0f ? k[i].value : k[i - 1].value + (k[i].value - k[i - 1].value) * (time - k[i - 1].time) / span;
                }
            return k[k.Length - 1].value;
        }
    }
}
