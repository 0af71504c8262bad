// Stand-in for UnityEngine's AudioClip: a named clip, no sound data.

namespace UnityEngine
{
    public class AudioClip : UnityEngine.Object
    {
        AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name };
        }
    }
}
