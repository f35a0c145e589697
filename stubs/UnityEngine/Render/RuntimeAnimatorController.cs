// Stand-in for Unity's RuntimeAnimatorController: the state machine an Animator runs, reduced to
// one layer whose states are its clips (each state named after its clip; the first is the entry).
using UnityEngine;

namespace UnityEngine
{
    /// <summary>
    /// A controller with one layer ("Base Layer"): one state per clip, named after the clip. The
    /// first clip is the state the Animator starts in. Unity builds controllers in the editor; the
    /// host builds them with the constructor.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        private AnimationClip[] clips;

        /// <summary>A controller named name whose states are the clips, the first being the entry.</summary>
        public RuntimeAnimatorController(string name, params AnimationClip[] clips)
        {
            this.name = name;
            this.clips = clips == null ? new AnimationClip[0] : (AnimationClip[])clips.Clone();
        }

        /// <summary>The clips the controller uses.</summary>
        public AnimationClip[] animationClips
        {
            get { return (AnimationClip[])clips.Clone(); }
        }

        internal AnimationClip FindClip(string stateName)
        {
            foreach (AnimationClip clip in clips)
            {
                if (clip != null && clip.name == stateName)
                {
                    return clip;
                }
            }
            return null;
        }

        internal AnimationClip EntryClip
        {
            get { return clips.Length > 0 ? clips[0] : null; }
        }
    }
}
