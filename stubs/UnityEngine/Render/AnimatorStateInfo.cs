// Stand-in for Unity's AnimatorStateInfo: a snapshot of the state an Animator layer is in.
using UnityEngine;

namespace UnityEngine
{
    /// <summary>Path hash and length of an Animator's current state.</summary>
    public struct AnimatorStateInfo
    {
        private readonly int pathHash;
        private readonly float stateLength;

        internal AnimatorStateInfo(int fullPathHash, float length)
        {
            pathHash = fullPathHash;
            stateLength = length;
        }

        /// <summary>Hash of "Layer.State", e.g. "Base Layer.Idle".</summary>
        public int fullPathHash
        {
            get { return pathHash; }
        }

        /// <summary>Length of the state's clip in seconds.</summary>
        public float length
        {
            get { return stateLength; }
        }
    }
}
