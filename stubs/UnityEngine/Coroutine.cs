// Stand-in for the Unity engine: coroutines and the instructions they yield.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitFor;
        private double resumeAt;
        internal int lastFrame = -1;
        internal bool finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop()
        {
            finished = true;
            stack.Clear();
            Engine.coroutines.Remove(this);
        }

        internal bool Ready()
        {
            object w = waitFor;
            if (w == null) return true;
            if (w is WaitForSeconds || w is WaitForSecondsRealtime) return Time.timeAsDouble >= resumeAt;
            if (w is CustomYieldInstruction c) return !c.keepWaiting;
            if (w is AsyncOperation a) return a.isDone;
            if (w is Coroutine co) return co.finished;
            return true;
        }

        // Runs the routine until its next yield (or its end).
        internal void Advance()
        {
            lastFrame = Engine.frameCount;
            waitFor = null;
            while (stack.Count > 0 && !finished)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    stack.Push(nested);
                    continue;
                }
                waitFor = y;
                if (y is WaitForSeconds ws) resumeAt = Time.timeAsDouble + ws.seconds;
                else if (y is WaitForSecondsRealtime wr) resumeAt = Time.timeAsDouble + wr.waitTime;
                return;
            }
            if (!finished) Stop();
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        /// <summary>
        /// keepWaiting is always false in this stub, whereas Unity's stays true until the time has
        /// passed; Coroutine.Ready checks the stored resume time for this type before it ever reads
        /// keepWaiting.
        /// </summary>
        public override bool keepWaiting { get { return false; } }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
