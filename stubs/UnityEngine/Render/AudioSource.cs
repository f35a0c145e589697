// Stand-in for Unity's AudioSource: makes no sound; keeps its clip and plays it on the unscaled
// clock (audio ignores Time.timeScale) until the clip's length has passed.
using UnityEngine;

namespace UnityEngine
{
    /// <summary>
    /// A sound player. It is playing from Play() until its clip's length has passed, and while any
    /// PlayOneShot clip still runs. Disabling it stops it.
    /// </summary>
    public class AudioSource : Behaviour
    {
        private AudioClip sourceClip;
        private bool playing;
        private float playStart;
        private float oneShotsEnd = float.NegativeInfinity;

        /// <summary>The clip that Play() plays.</summary>
        public AudioClip clip
        {
            get { return sourceClip; }
            set { sourceClip = value; }
        }

        /// <summary>True while the clip or a one-shot clip is playing.</summary>
        public bool isPlaying
        {
            get
            {
                if (!isActiveAndEnabled)
                {
                    // Unity stops a source when it or its object is disabled.
                    playing = false;
                    oneShotsEnd = float.NegativeInfinity;
                    return false;
                }
                float now = Time.unscaledTime;
                if (playing)
                {
                    if (sourceClip == null)
                    {
                        playing = false;
                    }
                    else if (now - playStart >= sourceClip.length)
                    {
                        playing = false;
                    }
                }
                return playing || now < oneShotsEnd;
            }
        }

        /// <summary>Plays the clip from its start.</summary>
        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (sourceClip == null)
            {
                playing = false;
                return;
            }
            playing = true;
            playStart = Time.unscaledTime;
        }

        /// <summary>Plays the clip once beside the current clip, without changing <see cref="clip"/>.</summary>
        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            float end = Time.unscaledTime + clip.length;
            if (end > oneShotsEnd)
            {
                oneShotsEnd = end;
            }
        }
    }
}
