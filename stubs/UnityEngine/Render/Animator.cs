// Stand-in for Unity's Animator: moves no bones; remembers the state it was told to play, runs
// that state's clip on scaled time once per frame (after Update) and calls the clip's events on
// the object's scripts by name.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace UnityEngine
{
    /// <summary>
    /// Runs one layer ("Base Layer") of a <see cref="RuntimeAnimatorController"/>. Each state is a
    /// clip of the controller, named after it; a state the controller lacks is still remembered,
    /// with length 0. An animator joins the frame loop when it is first played, given a controller
    /// or asked for its state; while active and enabled its state time then grows by
    /// Time.deltaTime each frame and the events it passes are sent.
    /// </summary>
    public class Animator : Behaviour
    {
        private const string LayerName = "Base Layer";

        private static readonly List<Animator> tracked = new List<Animator>();
        private static readonly HashSet<Animator> trackedSet = new HashSet<Animator>(ReferenceEqualityComparer.Instance);
        private static readonly Dictionary<int, string> namesByHash = new Dictionary<int, string>();
        private static bool hooked;
        private static uint[] crcTable;

        private RuntimeAnimatorController controller;
        private string stateName;
        private float stateTime;
        private float eventCursor;
        private int playCount;

        /// <summary>The controller whose clips are the states; setting it restarts at its entry state.</summary>
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                controller = value;
                stateName = null;
                stateTime = 0f;
                eventCursor = 0f;
                playCount++;
                Track(this);
            }
        }

        /// <summary>Unity's hash of a state or parameter name (CRC-32 of its UTF-8 bytes).</summary>
        public static int StringToHash(string name)
        {
            if (name == null)
            {
                name = "";
            }
            if (crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[n] = c;
                }
                crcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            int hash = unchecked((int)(crc ^ 0xFFFFFFFFu));
            namesByHash[hash] = name;
            return hash;
        }

        /// <summary>
        /// Goes to the named state. normalizedTime is the start as a fraction of the state's length;
        /// when left out, a new state starts at 0 and the current state keeps its time.
        /// Only one layer exists, so layer is not used.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (stateName == null)
            {
                throw new ArgumentNullException("stateName");
            }
            int dot = stateName.StartsWith(LayerName + ".", StringComparison.Ordinal) ? LayerName.Length : -1;
            GoTo(dot >= 0 ? stateName.Substring(dot + 1) : stateName, normalizedTime);
        }

        /// <summary>
        /// Goes to the state whose name hash or "Layer.State" path hash is given (see
        /// <see cref="Play(string, int, float)"/>). An unknown hash leaves the state as it is.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            string found = FindStateName(stateNameHash);
            if (string.IsNullOrEmpty(found))
            {
                Debug.LogWarning("Animator.GotoState: State could not be found");
                return;
            }
            GoTo(found, normalizedTime);
        }

        /// <summary>The current state of the layer: its path hash and length.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Track(this);
            EnterEntryState();
            if (stateName == null)
            {
                return default(AnimatorStateInfo);
            }
            return new AnimatorStateInfo(StringToHash(LayerName + "." + stateName), StateLength());
        }

        private void GoTo(string name, float normalizedTime)
        {
            Track(this);
            EnterEntryState();
            bool same = stateName == name;
            stateName = name;
            StringToHash(name);
            StringToHash(LayerName + "." + name);
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (!same)
                {
                    stateTime = 0f;
                    eventCursor = 0f;
                }
            }
            else
            {
                stateTime = normalizedTime * StateLength();
                eventCursor = stateTime;
            }
            playCount++;
        }

        private string FindStateName(int hash)
        {
            if (controller != null)
            {
                foreach (AnimationClip clip in controller.animationClips)
                {
                    if (clip != null && (StringToHash(clip.name) == hash || StringToHash(LayerName + "." + clip.name) == hash))
                    {
                        return clip.name;
                    }
                }
            }
            string name;
            if (namesByHash.TryGetValue(hash, out name))
            {
                return name.StartsWith(LayerName + ".", StringComparison.Ordinal) ? name.Substring(LayerName.Length + 1) : name;
            }
            return null;
        }

        private void EnterEntryState()
        {
            if (stateName == null && controller != null && controller.EntryClip != null)
            {
                stateName = controller.EntryClip.name;
                stateTime = 0f;
                eventCursor = 0f;
            }
        }

        private AnimationClip StateClip()
        {
            return controller != null && stateName != null ? controller.FindClip(stateName) : null;
        }

        private float StateLength()
        {
            AnimationClip clip = StateClip();
            return clip != null ? clip.length : 0f;
        }

        private static void Track(Animator animator)
        {
            if (!hooked)
            {
                EngineLoop.OnFrame += TickAll;
                hooked = true;
            }
            if (trackedSet.Add(animator))
            {
                tracked.Add(animator);
            }
        }

        private static void TickAll()
        {
            float deltaTime = Time.deltaTime;
            foreach (Animator animator in tracked.ToArray())
            {
                if (animator != null && animator.isActiveAndEnabled)
                {
                    animator.Advance(deltaTime);
                }
            }
            // Destroyed animators are forgotten.
            for (int i = tracked.Count - 1; i >= 0; i--)
            {
                if (tracked[i] == null)
                {
                    trackedSet.Remove(tracked[i]);
                    tracked.RemoveAt(i);
                }
            }
        }

        private void Advance(float deltaTime)
        {
            EnterEntryState();
            if (stateName == null)
            {
                return;
            }
            float from = eventCursor;
            float to = stateTime + deltaTime;
            int playsBefore = playCount;
            AnimationClip clip = StateClip();
            if (clip != null && clip.EventList.Count > 0 && to > from)
            {
                float length = clip.length;
                bool loops = clip.isLooping && length > 0f;
                int firstLoop = loops ? (int)Math.Floor(from / length) : 0;
                int lastLoop = loops ? (int)Math.Floor(to / length) : 0;
                // A huge frame step on a tiny looping clip fires at most a bounded number of loops.
                lastLoop = Math.Min(lastLoop, firstLoop + 1000);
                for (int loop = firstLoop; loop <= lastLoop; loop++)
                {
                    foreach (AnimationEvent evt in clip.EventList.ToArray())
                    {
                        float at = loop * length + evt.time;
                        if (at >= from && at < to)
                        {
                            Send(evt, clip);
                            if (playCount != playsBefore || this == null)
                            {
                                // A receiver changed the state (or destroyed us): the old state stops here.
                                return;
                            }
                        }
                    }
                }
            }
            stateTime = to;
            eventCursor = to;
        }

        /// <summary>Calls the event's method on every script of this object, as Unity does.</summary>
        private void Send(AnimationEvent evt, AnimationClip clip)
        {
            bool received = false;
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
            {
                if (behaviour == null)
                {
                    continue;
                }
                MethodInfo method = FindReceiver(behaviour.GetType(), evt.functionName);
                if (method == null)
                {
                    continue;
                }
                received = true;
                ParameterInfo[] parameters = method.GetParameters();
                object[] args = parameters.Length == 0 ? null : new object[] { Argument(parameters[0].ParameterType, evt) };
                try
                {
                    method.Invoke(behaviour, args);
                }
                catch (TargetInvocationException e)
                {
                    // As in Unity, a failing receiver is logged and the animation goes on.
                    Debug.LogException(e.InnerException ?? e);
                }
            }
            if (!received)
            {
                Debug.LogError("'" + name + "' AnimationEvent '" + evt.functionName + "' on animation '" +
                    (clip != null ? clip.name : "") + "' has no receiver! Are you missing a component?");
            }
        }

        private static MethodInfo FindReceiver(Type type, string methodName)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name != methodName)
                    {
                        continue;
                    }
                    ParameterInfo[] parameters = method.GetParameters();
                    if (parameters.Length == 0 || (parameters.Length == 1 && IsEventParameter(parameters[0].ParameterType)))
                    {
                        return method;
                    }
                }
            }
            return null;
        }

        private static bool IsEventParameter(Type type)
        {
            return type == typeof(AnimationEvent) || type == typeof(string) || type == typeof(float) ||
                type == typeof(int) || type.IsEnum || typeof(Object).IsAssignableFrom(type);
        }

        private static object Argument(Type type, AnimationEvent evt)
        {
            if (type == typeof(AnimationEvent))
            {
                return evt;
            }
            if (type == typeof(string))
            {
                return evt.stringParameter;
            }
            if (type == typeof(float))
            {
                return evt.floatParameter;
            }
            if (type == typeof(int))
            {
                return evt.intParameter;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, evt.stringParameter);
            }
            Object reference = evt.objectReferenceParameter;
            return reference != null && type.IsInstanceOfType(reference) ? reference : null;
        }
    }
}
