// Stand-in for UnityEngine's AudioSource: silent; keeps its settings and whether it plays.
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        bool playing;

        /// <summary>The last clip given to PlayOneShot while the source could play (for checks).</summary>
        public AudioClip lastOneShot { get; private set; }

        /// <summary>True from Play until Pause/Stop, while the source is enabled in an active object.</summary>
        public bool isPlaying => playing && clip != null && enabled && gameObject.activeInHierarchy;

        bool CanPlay => enabled && gameObject.activeInHierarchy;

        public void Play() { if (CanPlay) playing = true; }
        public void Play(ulong delay) { Play(); }
        public void Pause() { playing = false; }
        public void UnPause() { if (CanPlay) playing = true; }
        public void Stop() { playing = false; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (CanPlay) lastOneShot = clip; }
    }
}
