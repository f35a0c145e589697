// Stand-in for Unity's AnimationEvent: a named call placed at a time in a clip, with the
// parameters handed to the receiving method.
using UnityEngine;

namespace UnityEngine
{
    /// <summary>A call of <see cref="functionName"/> when a playing clip passes <see cref="time"/>.</summary>
    public sealed class AnimationEvent
    {
        /// <summary>Name of the method called on the animated object's scripts.</summary>
        public string functionName = "";

        /// <summary>Time in seconds within the clip.</summary>
        public float time;

        /// <summary>Passed to a method taking a string.</summary>
        public string stringParameter = "";

        /// <summary>Passed to a method taking a float.</summary>
        public float floatParameter;

        /// <summary>Passed to a method taking an int.</summary>
        public int intParameter;

        /// <summary>Passed to a method taking an Object.</summary>
        public Object objectReferenceParameter;
    }
}
