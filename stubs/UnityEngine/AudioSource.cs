// Stand-in for UnityEngine's AudioSource: silent; keeps its settings and whether it plays.

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public float volume = 1f;
        public float pitch = 1f;
        bool playing;

        /// <summary>True from Play until Pause, while the source is enabled in an active object.</summary>
        public bool isPlaying => playing && clip != null && enabled && gameObject.activeInHierarchy;

        bool CanPlay => enabled && gameObject.activeInHierarchy;

        public void Play() { if (CanPlay) playing = true; }
        public void Pause() { playing = false; }
        public void PlayOneShot(AudioClip clip) { }
    }
}
