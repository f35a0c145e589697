// Stand-in for the maker's cydarel.Promises.Deferred and Deferred<T>: the settling side of a
// promise; Resolve or Reject settles its Promise once (later calls are ignored).
using System;

namespace cydarel.Promises
{
    /// <summary>
    /// Owns a Promise and settles it.
    /// </summary>
    public class Deferred
    {
        private readonly Promise promise = new Promise();

        public Promise Promise
        {
            get { return promise; }
        }

        /// <summary>
        /// Resolves the promise, optionally with a result value.
        /// </summary>
        public void Resolve(object value = null)
        {
            promise.SettleResolved(value);
        }

        /// <summary>
        /// Rejects the promise with the exception.
        /// </summary>
        public void Reject(Exception reason)
        {
            promise.SettleRejected(reason);
        }
    }

    /// <summary>
    /// Owns a Promise&lt;T&gt; and settles it with a typed result.
    /// </summary>
    public class Deferred<T>
    {
        private readonly Promise<T> promise = new Promise<T>();

        public Promise<T> Promise
        {
            get { return promise; }
        }

        public void Resolve(T value)
        {
            promise.SettleResolved(value);
        }

        public void Reject(Exception reason)
        {
            promise.SettleRejected(reason);
        }
    }
}
