// Stand-in of Unity's AudioSource and AudioListener: they keep their settings and time the clip being "played"; nothing is heard.
using System;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public float spatialBlend;
        public bool loop;
        public bool mute;
        [NonSerialized] bool playing, paused;
        [NonSerialized] double start, pausedAt;

        // Playing until the clip's length has passed (scaled by pitch), unless it loops; never while paused, disabled or inactive.
        public bool isPlaying => playing && !paused && clip != null && isActiveAndEnabled
            && (loop || (Engine.time - start) * Mathf.Abs(pitch) < clip.length);

        public void Play() { playing = true; paused = false; start = Engine.time; }
        public void Stop() { playing = paused = false; }
        public void Pause() { if (playing && !paused) { paused = true; pausedAt = Engine.time; } }
        public void UnPause() { if (paused) { paused = false; start += Engine.time - pausedAt; } }
        public void PlayOneShot(AudioClip clip) { }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
