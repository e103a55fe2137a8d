// Stand-in for the Unity engine: AudioSource and AudioClip (nothing is heard; a clip "plays" for its length
// of game time), ParticleSystem and ParticleSystemRenderer (play state only).
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
        public int frequency { get; set; } = 44100;
        public int channels { get; set; } = 2;
        public int samples => (int)(length * frequency);
    }

    public class AudioSource : Behaviour
    {
        bool playing, paused;
        float startedAt, pausedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;

        /// <summary>True from Play until the clip's length has passed (always while looping), unless stopped or paused.</summary>
        public bool isPlaying
        {
            get
            {
                if (!playing || paused || clip == null) return false;
                if (loop) return true;
                return (Time.time - startedAt) * Math.Abs(pitch) < clip.length;
            }
        }

        public float time
        {
            get
            {
                if (!playing || clip == null || clip.length <= 0f) return 0f;
                float t = ((paused ? pausedAt : Time.time) - startedAt) * Math.Abs(pitch);
                return loop ? t % clip.length : Math.Min(t, clip.length);
            }
            set { startedAt = Time.time - value / Math.Max(Math.Abs(pitch), 1e-6f); }
        }

        public void Play() { playing = true; paused = false; startedAt = Time.time; }
        /// <summary>
        /// The delay argument is ignored, so the clip starts at once. In Unity this overload waits
        /// that many samples before starting.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) { playing = true; paused = false; startedAt = Time.time + delay; }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { if (playing && !paused) { paused = true; pausedAt = Time.time; } }
        public void UnPause() { if (paused) { paused = false; startedAt += Time.time - pausedAt; } }

        /// <summary>A one-shot does not change clip or isPlaying.</summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public class ParticleSystem : Component
    {
        bool playing, paused, alive;

        public float playbackSpeed { get; set; } = 1f;
        public bool isPlaying => playing && !paused;
        public bool isPaused => paused;
        public bool isStopped => !playing && !paused && !alive;
        public bool isEmitting => isPlaying;
        /// <summary>
        /// Always 0, and Emit adds no particles; it only marks the system alive. In Unity this
        /// counts the particles that are alive.
        /// </summary>
        public int particleCount => 0;

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            playing = true; paused = false; alive = true;
            if (withChildren) foreach (ParticleSystem c in Children()) c.Play(false);
        }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren)
        {
            playing = false; paused = false; alive = false;
            if (withChildren) foreach (ParticleSystem c in Children()) c.Stop(false);
        }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren)
        {
            if (playing) paused = true;
            if (withChildren) foreach (ParticleSystem c in Children()) c.Pause(false);
        }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren)
        {
            alive = playing;
            if (withChildren) foreach (ParticleSystem c in Children()) c.Clear(false);
        }
        public bool IsAlive() => alive;
        public void Emit(int count) { alive = true; }

        ParticleSystem[] Children()
        {
            var all = GetComponentsInChildren<ParticleSystem>(true);
            return Array.FindAll(all, p => p != this);
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
        internal override Material DefaultMaterial() => new Material(Shader.Find("Particles/Standard Unlit")) { name = "Default-ParticleSystem" };
    }
}
