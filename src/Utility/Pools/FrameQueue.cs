using System;
using System.Collections.Generic;

namespace Crossing.Utility.Pools
{
    /// <summary>
    /// Actions waiting to run, a few per frame, so that spawning a module's contents is spread
    /// over several frames. Actions run in the order they were added.
    /// </summary>
    public class FrameQueue
    {
        private readonly Queue<Action> actions = new Queue<Action>();

        public void Add(Action action)
        {
            actions.Enqueue(action);
        }

        /// <summary>
        /// Runs up to count queued actions.
        /// </summary>
        public void Run(int count)
        {
            for (int i = 0; i < count && actions.Count > 0; ++i)
            {
                actions.Dequeue()();
            }
        }
    }
}
