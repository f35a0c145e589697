// Stand-in for Unity's player loop (not a Unity type): the frame step that the host and the tests
// call, the messages sent by reflection in Unity's order, coroutines, and deferred destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> endOfFrameDestroys = new List<Object>();
        private static readonly List<KeyValuePair<float, Object>> timedDestroys = new List<KeyValuePair<float, Object>>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        /// <summary>Raised once a frame, after Update and the coroutines that follow it.</summary>
        public static event Action OnFrame;

        /// <summary>Raised once a frame, after LateUpdate.</summary>
        public static event Action OnLateFrame;

        /// <summary>While above zero (a scene is being built), new objects get no messages yet.</summary>
        internal static int deferActivation;

        /// <summary>Runs one frame of realDelta seconds of real time (1/60 by default).</summary>
        public static void Step(float realDelta = 1f / 60f)
        {
            Time.BeginFrame(realDelta);
            RunPendingStarts();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time && Time.fixedDeltaTime > 0f)
            {
                Time.BeginFixedStep();
                RunPendingStarts();
                SendAll("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                ResumeCoroutines(Phase.FixedUpdate);
                Time.EndFixedStep();
            }
            RunPendingStarts();
            SendAll("Update");
            ResumeCoroutines(Phase.Update);
            OnFrame?.Invoke();
            RunTimedDestroys();
            RunPendingStarts();
            SendAll("LateUpdate");
            OnLateFrame?.Invoke();
            SceneManagement.SceneManager.Tick();
            ResumeCoroutines(Phase.EndOfFrame);
            RunDestroys();
            Input.EndFrame();
        }

        /// <summary>Runs the given number of frames.</summary>
        public static void Run(int frames, float realDelta = 1f / 60f)
        {
            for (int i = 0; i < frames; i++)
            {
                Step(realDelta);
            }
        }

        /// <summary>
        /// Ends the running game as quitting the player would, so that the next start begins
        /// afresh: PlayerPrefs are saved, every object is destroyed, and the clocks, input, scenes
        /// and queues start over.
        /// </summary>
        public static void Reset()
        {
            PlayerPrefs.Save();
            foreach (GameObject go in GameObject.AllObjects())
            {
                if (!go.isDestroyed && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            behaviours.Clear();
            pendingStarts.Clear();
            coroutines.Clear();
            endOfFrameDestroys.Clear();
            timedDestroys.Clear();
            SceneManagement.SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reload();
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
            }
        }

        private static void SendAll(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.onEnableSent && mb.started && !mb.isDestroyed)
                {
                    Send(mb, message, null, false);
                }
            }
        }

        private static void RunPendingStarts()
        {
            while (pendingStarts.Count > 0)
            {
                MonoBehaviour[] batch = pendingStarts.ToArray();
                pendingStarts.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    if (!mb.started && mb.onEnableSent && !mb.isDestroyed)
                    {
                        mb.started = true;
                        Send(mb, "Start", null, false);
                    }
                }
            }
        }

        private static MethodInfo Find(Type type, string name, int parameters)
        {
            string key = type.FullName + ":" + name + ":" + parameters;
            if (methods.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == parameters && !m.ContainsGenericParameters)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            methods[key] = found;
            return found;
        }

        /// <summary>
        /// Calls a message method by name: with the value where it takes one parameter, else without
        /// it. An exception is logged and does not stop the caller. Returns whether a method was found.
        /// </summary>
        internal static bool Send(MonoBehaviour mb, string name, object value, bool withValue)
        {
            MethodInfo m = withValue ? Find(mb.GetType(), name, 1) : null;
            object[] args = null;
            if (m != null && (value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
            {
                args = new[] { value };
            }
            else
            {
                m = Find(mb.GetType(), name, 0);
            }
            if (m == null)
            {
                return false;
            }
            try
            {
                object result = m.Invoke(mb, args);
                // Any message whose method returns an IEnumerator is run here as a coroutine,
                // Update, LateUpdate and FixedUpdate included. Unity runs Start and some event
                // messages as coroutines, but reports an error for a coroutine Update.
                if (result is IEnumerator routine && mb.go != null && mb.go.activeInHierarchy)
                {
                    StartCoroutine(mb, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        /// <summary>Awake, then OnEnable when enabled, for a component on an object active in the hierarchy.</summary>
        internal static void Activate(Component c)
        {
            if (deferActivation > 0 || !(c is MonoBehaviour mb) || mb.isDestroyed)
            {
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake", null, false);
            }
            if (mb.enabled && !mb.onEnableSent && !mb.isDestroyed && mb.go.activeInHierarchy)
            {
                mb.onEnableSent = true;
                Send(mb, "OnEnable", null, false);
                if (!mb.started)
                {
                    pendingStarts.Add(mb);
                }
            }
        }

        private static void Deactivate(MonoBehaviour mb)
        {
            foreach (Coroutine c in mb.coroutines.ToArray())
            {
                StopCoroutine(c);
            }
            if (mb.onEnableSent)
            {
                mb.onEnableSent = false;
                Send(mb, "OnDisable", null, false);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.awoken || mb.go == null || !mb.go.activeInHierarchy)
            {
                return;
            }
            if (mb.enabled)
            {
                Activate(mb);
            }
            else if (mb.onEnableSent)
            {
                mb.onEnableSent = false;
                Send(mb, "OnDisable", null, false);
            }
        }

        /// <summary>Sends the activation or deactivation messages of a subtree whose state changed.</summary>
        internal static void HierarchyActivationChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive)
            {
                return;
            }
            if (now)
            {
                ActivateTree(go);
            }
            else
            {
                DeactivateTree(go);
            }
        }

        internal static void ActivateTree(GameObject go)
        {
            if (!go.activeInHierarchy || go.isDestroyed)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                Activate(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                ActivateTree(child.gameObject);
            }
        }

        private static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Deactivate(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DeactivateTree(child.gameObject);
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0f)
            {
                timedDestroys.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
            }
            else if (!obj.destroyScheduled)
            {
                obj.destroyScheduled = true;
                endOfFrameDestroys.Add(obj);
            }
        }

        private static void RunTimedDestroys()
        {
            foreach (KeyValuePair<float, Object> d in timedDestroys.ToArray())
            {
                if (d.Key <= Time.time)
                {
                    timedDestroys.Remove(d);
                    ScheduleDestroy(d.Value, 0f);
                }
            }
        }

        private static void RunDestroys()
        {
            while (endOfFrameDestroys.Count > 0)
            {
                Object[] batch = endOfFrameDestroys.ToArray();
                endOfFrameDestroys.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o);
                }
            }
        }

        /// <summary>Destroys now: OnDisable and OnDestroy where due, then the object compares equal to null.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.isDestroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    DeactivateTree(go);
                }
                DestroyTree(go);
                Transform p = go.transform.parent;
                if (p != null)
                {
                    p.children.Remove(go.transform);
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.go?.Detach(c);
            }
            else
            {
                obj.isDestroyed = true;
                obj.OnObjectDestroyed();
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            foreach (Component c in go.components.ToArray())
            {
                DestroyComponent(c);
            }
            go.isDestroyed = true;
            GameObject.Forget(go);
            go.OnObjectDestroyed();
        }

        private static void DestroyComponent(Component c)
        {
            if (c.isDestroyed)
            {
                return;
            }
            if (c is MonoBehaviour mb)
            {
                Deactivate(mb);
                if (mb.awoken)
                {
                    Send(mb, "OnDestroy", null, false);
                }
                behaviours.Remove(mb);
            }
            c.isDestroyed = true;
            c.OnObjectDestroyed();
        }

        internal enum Phase
        {
            FixedUpdate,
            Update,
            EndOfFrame
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            owner.coroutines.Add(co);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            co.Finish();
            coroutines.Remove(co);
        }

        /// <summary>Runs the coroutine until it yields something to wait for, or ends.</summary>
        private static void Advance(Coroutine co)
        {
            while (!co.IsFinished)
            {
                IEnumerator top = co.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    StopCoroutine(co);
                    return;
                }
                if (co.IsFinished)
                {
                    return;
                }
                if (!moved)
                {
                    co.Stack.Pop();
                    if (co.Stack.Count == 0)
                    {
                        StopCoroutine(co);
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.Stack.Push(nested);
                    continue;
                }
                co.Wait(y);
                return;
            }
        }

        private static void ResumeCoroutines(Phase phase)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.IsFinished && co.Ready(phase))
                {
                    Advance(co);
                }
            }
        }
    }
}
