// Stand-in for Unity's AnimationClip: a named motion with a length, a loop flag and its events;
// it moves nothing.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine
{
    /// <summary>
    /// A clip without curves. Unity derives length and looping from the curves and settings; here
    /// the host sets them.
    /// </summary>
    public sealed class AnimationClip : Object
    {
        private float clipLength;
        private bool clipLooping;
        private List<AnimationEvent> clipEvents = new List<AnimationEvent>();

        /// <summary>An empty clip of length 0.</summary>
        public AnimationClip()
        {
        }

        /// <summary>Length in seconds (settable here, since there are no curves to measure).</summary>
        public float length
        {
            get { return clipLength; }
            set { clipLength = Mathf.Max(0f, value); }
        }

        /// <summary>Whether the clip starts again at its end (settable here).</summary>
        public bool isLooping
        {
            get { return clipLooping; }
            set { clipLooping = value; }
        }

        /// <summary>The clip's events sorted by time; reading gives a copy, as in Unity.</summary>
        public AnimationEvent[] events
        {
            get { return clipEvents.ToArray(); }
            set
            {
                clipEvents = new List<AnimationEvent>(value ?? new AnimationEvent[0]);
                SortEvents();
            }
        }

        internal List<AnimationEvent> EventList
        {
            get { return clipEvents; }
        }

        private void SortEvents()
        {
            // OrderBy is stable: events at the same time keep the order they were given in.
            clipEvents = clipEvents.OrderBy(e => e.time).ToList();
        }
    }
}
