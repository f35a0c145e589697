// Stand-in for the maker's cydarel.Promises.Promise and Promise<T>: a value that settles once
// (resolved with a result or rejected with an exception) and runs the handlers attached with
// Then, Fail and Finally when it settles, or at once when they are attached after it settled.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace cydarel.Promises
{
    /// <summary>
    /// A promise without a typed result. Each Then, Fail and Finally returns a new promise that
    /// settles after its handler has run; an exception thrown by a handler is logged and rejects
    /// that new promise.
    /// </summary>
    public class Promise
    {
        private enum PromiseState
        {
            Pending,
            Resolved,
            Rejected
        }

        private PromiseState state = PromiseState.Pending;
        private object result;
        private Exception error;
        private List<Action> handlers = new List<Action>();

        protected bool IsResolved
        {
            get { return state == PromiseState.Resolved; }
        }

        protected bool IsRejected
        {
            get { return state == PromiseState.Rejected; }
        }

        /// <summary>
        /// The exception of a rejected promise, otherwise null.
        /// </summary>
        protected Exception Error
        {
            get { return error; }
        }

        /// <summary>
        /// The value the promise was resolved with (null while pending or rejected).
        /// </summary>
        protected object Result
        {
            get { return result; }
        }

        internal void SettleResolved(object value)
        {
            if (state != PromiseState.Pending)
            {
                return;
            }
            result = value;
            state = PromiseState.Resolved;
            RunHandlers();
        }

        internal void SettleRejected(Exception reason)
        {
            if (state != PromiseState.Pending)
            {
                return;
            }
            error = reason ?? new Exception("Promise rejected.");
            state = PromiseState.Rejected;
            RunHandlers();
        }

        private void RunHandlers()
        {
            List<Action> pending = handlers;
            handlers = new List<Action>();
            foreach (Action handler in pending)
            {
                handler();
            }
        }

        /// <summary>
        /// Runs the handler once the promise has settled (at once if it already has).
        /// </summary>
        protected void OnSettled(Action handler)
        {
            if (state == PromiseState.Pending)
            {
                handlers.Add(handler);
            }
            else
            {
                handler();
            }
        }

        /// <summary>
        /// Runs a handler for the next promise: its exception is logged and rejects next.
        /// </summary>
        protected static bool TryRun(Action action, Deferred next)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                next.Reject(e);
                return false;
            }
        }

        /// <summary>
        /// Lets the next promise follow the settling of another one.
        /// </summary>
        protected static void Follow(Promise source, Deferred next)
        {
            if (source == null)
            {
                next.Resolve();
                return;
            }
            source.OnSettled(() =>
            {
                if (source.IsResolved)
                {
                    next.Resolve(source.result);
                }
                else
                {
                    next.Reject(source.error);
                }
            });
        }

        /// <summary>
        /// Runs the action when this promise resolves; a rejection passes on unchanged.
        /// </summary>
        public Promise Then(Action onResolved)
        {
            Deferred next = new Deferred();
            OnSettled(() =>
            {
                if (IsResolved)
                {
                    if (TryRun(onResolved, next))
                    {
                        next.Resolve(result);
                    }
                }
                else
                {
                    next.Reject(error);
                }
            });
            return next.Promise;
        }

        /// <summary>
        /// Runs the action with the exception when this promise is rejected. The returned promise
        /// settles like this one once the handler has run.
        /// </summary>
        public Promise Fail(Action<Exception> onRejected)
        {
            Deferred next = new Deferred();
            OnSettled(() =>
            {
                if (IsRejected)
                {
                    if (TryRun(() => onRejected(error), next))
                    {
                        next.Reject(error);
                    }
                }
                else
                {
                    next.Resolve(result);
                }
            });
            return next.Promise;
        }

        /// <summary>
        /// Runs the action when this promise settles either way; the returned promise settles like
        /// this one once the action has run.
        /// </summary>
        public Promise Finally(Action onSettled)
        {
            Deferred next = new Deferred();
            OnSettled(() =>
            {
                if (TryRun(onSettled, next))
                {
                    Follow(this, next);
                }
            });
            return next.Promise;
        }

        /// <summary>
        /// A promise that resolves with the given promises once all of them have resolved, or is
        /// rejected as soon as one of them is rejected.
        /// </summary>
        public static Promise<Promise[]> All(params Promise[] promises)
        {
            Promise[] all = promises ?? new Promise[0];
            Deferred<Promise[]> deferred = new Deferred<Promise[]>();
            int remaining = all.Length;
            if (remaining == 0)
            {
                deferred.Resolve(all);
                return deferred.Promise;
            }
            foreach (Promise promise in all)
            {
                Promise current = promise ?? Resolved();
                current.OnSettled(() =>
                {
                    if (current.IsRejected)
                    {
                        deferred.Reject(current.error);
                        return;
                    }
                    remaining--;
                    if (remaining == 0)
                    {
                        deferred.Resolve(all);
                    }
                });
            }
            return deferred.Promise;
        }

        /// <summary>
        /// An already rejected promise with the given reason as its exception message.
        /// </summary>
        public static Promise Reject(string reason)
        {
            return Reject(new Exception(reason));
        }

        /// <summary>
        /// An already rejected promise.
        /// </summary>
        public static Promise Reject(Exception reason)
        {
            Promise promise = new Promise();
            promise.SettleRejected(reason);
            return promise;
        }

        private static Promise Resolved()
        {
            Promise promise = new Promise();
            promise.SettleResolved(null);
            return promise;
        }
    }

    /// <summary>
    /// A promise whose handlers receive its typed result.
    /// </summary>
    public class Promise<T> : Promise
    {
        /// <summary>
        /// The result once resolved (default before).
        /// </summary>
        public T Value
        {
            get { return Result is T value ? value : default(T); }
        }

        /// <summary>
        /// Runs the action with the result when this promise resolves.
        /// </summary>
        public Promise Then(Action<T> onResolved)
        {
            Deferred next = new Deferred();
            OnSettled(() =>
            {
                if (IsResolved)
                {
                    if (TryRun(() => onResolved(Value), next))
                    {
                        next.Resolve(Result);
                    }
                }
                else
                {
                    next.Reject(Error);
                }
            });
            return next.Promise;
        }

        /// <summary>
        /// Runs the function with the result when this promise resolves and settles like the
        /// promise it returns.
        /// </summary>
        public Promise Then(Func<T, Promise> onResolved)
        {
            Deferred next = new Deferred();
            OnSettled(() =>
            {
                if (IsResolved)
                {
                    Promise chained = null;
                    if (TryRun(() => chained = onResolved(Value), next))
                    {
                        Follow(chained, next);
                    }
                }
                else
                {
                    next.Reject(Error);
                }
            });
            return next.Promise;
        }

        /// <summary>
        /// Like Then(Func&lt;T, Promise&gt;) for a function returning a typed promise, whose result
        /// the returned promise carries on.
        /// </summary>
        public Promise<TNext> Then<TNext>(Func<T, Promise<TNext>> onResolved)
        {
            Deferred<TNext> next = new Deferred<TNext>();
            OnSettled(() =>
            {
                if (!IsResolved)
                {
                    next.Reject(Error);
                    return;
                }
                Promise<TNext> chained = null;
                try
                {
                    chained = onResolved(Value);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    next.Reject(e);
                    return;
                }
                if (chained == null)
                {
                    next.Resolve(default(TNext));
                    return;
                }
                chained.Then((Action<TNext>)next.Resolve).Fail(next.Reject);
            });
            return next.Promise;
        }
    }
}
