// Stand-in for Unity's coroutine types: Coroutine, the yield instructions and AsyncOperation.
// EngineLoop resumes each one in the phase of the frame that Unity would.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    /// <summary>Waits for seconds of scaled time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Waits for seconds of unscaled time.</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float until;

        public WaitForSecondsRealtime(float time)
        {
            until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < until; }
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        private object waitingFor;
        private float resumeTime;
        private int frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Stack.Push(routine);
        }

        internal bool IsFinished { get; private set; }

        internal void Finish()
        {
            IsFinished = true;
            Owner.coroutines.Remove(this);
        }

        internal void Wait(object y)
        {
            waitingFor = y;
            frame = Time.frameCount;
            if (y is WaitForSeconds w)
            {
                resumeTime = Time.time + w.seconds;
            }
        }

        /// <summary>Whether what the coroutine waits for is over, in this phase of the frame.</summary>
        internal bool Ready(EngineLoop.Phase phase)
        {
            switch (waitingFor)
            {
                case WaitForFixedUpdate _:
                    return phase == EngineLoop.Phase.FixedUpdate;
                case WaitForEndOfFrame _:
                    return phase == EngineLoop.Phase.EndOfFrame;
                case WaitForSeconds _:
                    return phase == EngineLoop.Phase.Update && Time.time >= resumeTime;
                case CustomYieldInstruction c:
                    return phase == EngineLoop.Phase.Update && !c.keepWaiting;
                case Coroutine other:
                    return phase != EngineLoop.Phase.FixedUpdate && other.IsFinished;
                case AsyncOperation op:
                    return phase != EngineLoop.Phase.FixedUpdate && op.isDone;
                default:
                    return phase == EngineLoop.Phase.Update && Time.frameCount > frame;
            }
        }
    }
}
