// Stand-in for the maker's cydarel.Utilities.SafeEvent: a listener list that calls every listener
// from a snapshot, so listeners may add or remove listeners during a call, and logs a throwing
// listener without stopping the others.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace cydarel.Utilities
{
    /// <summary>
    /// Shared listener bookkeeping for the SafeEvent family. Listeners are runtime state: a copy
    /// made by Instantiate starts with none, as in Unity where delegates are not serialized.
    /// </summary>
    [Serializable]
    public abstract class SafeEventBase<TListener> where TListener : Delegate
    {
        [NonSerialized]
        private List<TListener> listenerList;

        private List<TListener> listeners
        {
            get { return listenerList ?? (listenerList = new List<TListener>()); }
        }

        /// <summary>
        /// Adds a listener. With unique set, a listener that is already registered is not added
        /// a second time.
        /// </summary>
        public void AddListener(TListener listener, bool unique = false)
        {
            if (listener == null)
            {
                return;
            }
            if (unique && listeners.Contains(listener))
            {
                return;
            }
            listeners.Add(listener);
        }

        /// <summary>
        /// Removes every registration of the listener (delegates compare by target and method).
        /// </summary>
        public void RemoveListener(TListener listener)
        {
            if (listener == null)
            {
                return;
            }
            listeners.RemoveAll(l => l.Equals(listener));
        }

        /// <summary>
        /// Removes all listeners.
        /// </summary>
        public void ClearDelegate()
        {
            listeners.Clear();
        }

        /// <summary>
        /// Calls each listener registered when the call began and still registered when its turn
        /// comes. An exception is logged and the remaining listeners still run.
        /// </summary>
        protected void InvokeEach(Action<TListener> call)
        {
            if (listeners.Count == 0)
            {
                return;
            }
            TListener[] snapshot = listeners.ToArray();
            foreach (TListener listener in snapshot)
            {
                if (!listeners.Contains(listener))
                {
                    continue;
                }
                try
                {
                    call(listener);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    /// <summary>
    /// Event without arguments.
    /// </summary>
    [Serializable]
    public class SafeEvent : SafeEventBase<Action>
    {
        public void Invoke()
        {
            InvokeEach(l => l());
        }
    }

    /// <summary>
    /// Event with one argument.
    /// </summary>
    [Serializable]
    public class SafeEvent<T> : SafeEventBase<Action<T>>
    {
        public void Invoke(T arg)
        {
            InvokeEach(l => l(arg));
        }
    }

    /// <summary>
    /// Event with two arguments.
    /// </summary>
    [Serializable]
    public class SafeEvent<T1, T2> : SafeEventBase<Action<T1, T2>>
    {
        public void Invoke(T1 arg1, T2 arg2)
        {
            InvokeEach(l => l(arg1, arg2));
        }
    }
}
