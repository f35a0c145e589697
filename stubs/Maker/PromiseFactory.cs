// Stand-in for the maker's cydarel.Promises.PromiseFactory: starts work after a delay measured
// on the frame loop (a coroutine on GlobalMonoBehaviour, in scaled game time) and returns a
// promise for it.
using System;
using System.Collections;
using UnityEngine;

namespace cydarel.Promises
{
    public static class PromiseFactory
    {
        /// <summary>
        /// Runs the action after the given seconds (on the next frame when not positive); the
        /// promise resolves after the action, or is rejected with the exception it threw.
        /// </summary>
        public static Promise StartNewDelayed(float seconds, Action action)
        {
            Deferred deferred = new Deferred();
            GlobalMonoBehaviour.Instance.StartCoroutine(AfterDelay(seconds, () =>
            {
                try
                {
                    if (action != null)
                    {
                        action();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    deferred.Reject(e);
                    return;
                }
                deferred.Resolve();
            }));
            return deferred.Promise;
        }

        /// <summary>
        /// Calls the action with a new Deferred after the given seconds (on the next frame when
        /// not positive); the action settles it. The returned promise is that Deferred's; it is
        /// rejected if the action throws.
        /// </summary>
        public static Promise StartNewDeferred(Action<Deferred> action, float delay = 0f)
        {
            Deferred deferred = new Deferred();
            GlobalMonoBehaviour.Instance.StartCoroutine(AfterDelay(delay, () =>
            {
                try
                {
                    action(deferred);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    deferred.Reject(e);
                }
            }));
            return deferred.Promise;
        }

        private static IEnumerator AfterDelay(float seconds, Action action)
        {
            if (seconds > 0f)
            {
                yield return new WaitForSeconds(seconds);
            }
            else
            {
                yield return null;
            }
            action();
        }
    }
}
