// Stand-in for Unity's AudioClip: a sound asset with a name and a length; holds no samples.
using UnityEngine;

namespace UnityEngine
{
    /// <summary>A sound of a given length. The host makes one with <see cref="Create"/>.</summary>
    public sealed class AudioClip : Object
    {
        private int sampleCount;
        private int sampleRate;

        private AudioClip()
        {
        }

        /// <summary>Length in seconds: samples per channel divided by the frequency.</summary>
        public float length
        {
            get { return sampleRate > 0 ? (float)sampleCount / sampleRate : 0f; }
        }

        /// <summary>
        /// A clip of lengthSamples samples per channel at frequency Hz, as Unity's
        /// AudioClip.Create; the samples themselves are not kept.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples < 0)
            {
                throw new System.ArgumentException("Length of created clip must be larger than 0");
            }
            if (channels <= 0)
            {
                throw new System.ArgumentException("Number of channels in created clip must be greater than 0");
            }
            if (frequency <= 0)
            {
                throw new System.ArgumentException("Frequency in created clip must be greater than 0");
            }
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.sampleCount = lengthSamples;
            clip.sampleRate = frequency;
            return clip;
        }
    }
}
