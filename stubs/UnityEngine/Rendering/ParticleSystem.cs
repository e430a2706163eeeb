// Stand-in for UnityEngine's ParticleSystem (Unity cannot be had here): nothing is drawn, so a system keeps whether it plays
// and its emission rate.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            float _constant;
            public MinMaxCurve(float constant) { _constant = constant; }
            public float constant { get => _constant; set => _constant = value; }
        }

        // As in Unity, the module is a handle: setting through any copy of it changes the system.
        public struct EmissionModule
        {
            internal ParticleSystem system;
            public MinMaxCurve rateOverTime { get => system.rate; set => system.rate = value; }
        }

        MinMaxCurve rate = new MinMaxCurve(10f);
        [NonSerialized] bool playing;

        public EmissionModule emission => new EmissionModule { system = this };
        public bool isPlaying => playing && gameObject.activeInHierarchy;

        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var p in Targets(withChildren)) p.playing = true; }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { foreach (var p in Targets(withChildren)) p.playing = false; }
        ParticleSystem[] Targets(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    }
}
