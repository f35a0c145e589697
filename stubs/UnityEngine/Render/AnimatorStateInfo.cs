// Stand-in for Unity's AnimatorStateInfo: a snapshot of the state an Animator layer is in.
using UnityEngine;

namespace UnityEngine
{
    /// <summary>Name hashes, length and progress of an Animator's current state.</summary>
    public struct AnimatorStateInfo
    {
        private readonly int pathHash;
        private readonly int nameHash;
        private readonly float stateLength;
        private readonly float stateNormalizedTime;

        internal AnimatorStateInfo(int fullPathHash, int shortNameHash, float length, float normalizedTime)
        {
            pathHash = fullPathHash;
            nameHash = shortNameHash;
            stateLength = length;
            stateNormalizedTime = normalizedTime;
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

        /// <summary>Time in the state as a fraction of its length (the integer part counts loops).</summary>
        public float normalizedTime
        {
            get { return stateNormalizedTime; }
        }

        /// <summary>True when name is the state's name or its "Layer.State" path.</summary>
        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return (hash == nameHash || hash == pathHash) && (pathHash != 0 || nameHash != 0);
        }
    }
}
