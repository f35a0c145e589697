// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent, UnityEvent<T0>): lists of
// runtime listeners that Invoke calls in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Holds the runtime listeners. Invoke works on a snapshot, so listeners added or removed
    /// while the event runs take effect from the next Invoke, as in Unity.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        private List<Delegate> listeners;

        private List<Delegate> Listeners
        {
            get
            {
                if (listeners == null)
                {
                    listeners = new List<Delegate>();
                }
                return listeners;
            }
        }

        protected void AddDelegate(Delegate call)
        {
            if (call != null)
            {
                Listeners.Add(call);
            }
        }

        /// <summary>Removes every registration of the same method on the same target.</summary>
        protected void RemoveDelegate(Delegate call)
        {
            if (call != null)
            {
                Listeners.RemoveAll(d => d.Equals(call));
            }
        }

        protected Delegate[] Snapshot()
        {
            return Listeners.ToArray();
        }

        public void RemoveAllListeners()
        {
            Listeners.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddDelegate(call);
        }

        public void Invoke()
        {
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveDelegate(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }
}
