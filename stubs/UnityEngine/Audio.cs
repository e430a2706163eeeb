// Stand-in for UnityEngine's AudioSource and AudioClip (Unity cannot be had here): there is no sound device, so a source keeps
// what is set on it and what it was asked to play; a clip is a named length of silence.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float _length = 1f;
        public float length => _length;
        // Not Unity API (Unity loads clips from assets): a clip for the host to register.
        public AudioClip(string name, float length = 1f) { this.name = name; _length = length; }
        AudioClip() { }
    }

    public class AudioSource : Behaviour
    {
        [NonSerialized] bool playing, paused;
        [NonSerialized] float startedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying
        {
            get
            {
                if (!playing || paused || !enabled || !gameObject.activeInHierarchy || clip == null) return false;
                return loop || Time.time - startedAt < clip.length / Math.Max(Math.Abs(pitch), 1e-4f);
            }
        }

        public void Play() { playing = true; paused = false; startedAt = Time.time; }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { if (playing) paused = true; }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) { Debug.LogWarning("PlayOneShot was called with a null AudioClip."); return; }
            lastOneShot = clip; lastOneShotVolume = volumeScale; oneShotCount++;
        }
        /// <summary>
        /// Unity plays the clip from a temporary "One shot audio" object that destroys itself when
        /// done; this stub only records the call.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip == null) return;
            lastClipAtPoint = clip; lastClipAtPointPosition = position; clipAtPointCount++;
        }

        // ---- not Unity API: what was played, for the host and tests ----
        [NonSerialized] public AudioClip lastOneShot;
        [NonSerialized] public float lastOneShotVolume;
        [NonSerialized] public int oneShotCount;
        public static AudioClip lastClipAtPoint;
        public static Vector3 lastClipAtPointPosition;
        public static int clipAtPointCount;
        static AudioSource() => Host.OnReset(() => { lastClipAtPoint = null; lastClipAtPointPosition = default; clipAtPointCount = 0; });
    }
}
