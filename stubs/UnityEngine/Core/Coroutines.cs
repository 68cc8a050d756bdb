// Stand-in for Unity's coroutine scheduler and yield instructions (Coroutine, WaitForSeconds, WaitUntil, ...).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
        // Other stand-ins may derive from YieldInstruction: a coroutine that yields one waits while this is true.
        internal virtual bool Waiting() => false;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool finished;
        internal Coroutines.Wait wait;
        internal int waitFrame;
        internal float waitUntil;
        internal object waitObject;
        internal List<Coroutine> waiters;

        internal Coroutine() { }

        internal override bool Waiting() => !finished;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }

        public override bool keepWaiting => !predicate();
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float waitTime;
        float waitUntil = -1f;

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (waitUntil < 0f) waitUntil = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < waitUntil) return true;
                waitUntil = -1f;
                return false;
            }
        }

        public override void Reset() { waitUntil = -1f; }
    }

    internal static class Coroutines
    {
        internal enum Wait { None, NextFrame, Seconds, FixedUpdate, EndOfFrame, Coroutine, Async, Instruction }

        static readonly List<Coroutine> all = new List<Coroutine>();
        static int fixedPass;
        static int endOfFramePass;

        internal static void Clear()
        {
            foreach (Coroutine c in all) c.finished = true;
            all.Clear();
            fixedPass = 0;
            endOfFramePass = 0;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            c.stack.Push(routine);
            owner.runningCoroutines.Add(c);
            all.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            if (c.finished) return;
            Finish(c);
        }

        static void Finish(Coroutine c)
        {
            c.finished = true;
            c.stack.Clear();
            c.owner.runningCoroutines.Remove(c);
            all.Remove(c);
            if (c.waiters == null) return;
            List<Coroutine> waiters = c.waiters;
            c.waiters = null;
            foreach (Coroutine w in waiters)
                if (!w.finished && w.wait == Wait.Coroutine && w.waitObject == c) Resume(w);
        }

        static void Resume(Coroutine c)
        {
            c.wait = Wait.None;
            c.waitObject = null;
            Step(c);
        }

        static void Step(Coroutine c)
        {
            while (true)
            {
                if (c.finished) return;
                if (c.owner.isDestroyed) { Finish(c); return; }
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    if (!c.finished) Finish(c);
                    return;
                }
                if (c.finished) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                c.waitFrame = Time.frameCount;
                switch (y)
                {
                    case null:
                        c.wait = Wait.NextFrame;
                        return;
                    case WaitForSeconds s:
                        c.wait = Wait.Seconds;
                        c.waitUntil = Time.time + s.seconds;
                        return;
                    case WaitForFixedUpdate _:
                        c.wait = Wait.FixedUpdate;
                        c.waitFrame = fixedPass;
                        return;
                    case WaitForEndOfFrame _:
                        c.wait = Wait.EndOfFrame;
                        c.waitFrame = endOfFramePass;
                        return;
                    case Coroutine other:
                        if (other.finished)
                        {
                            // As in Unity, waiting on an ended coroutine still resumes on the next frame (LoadingScreen relies on it).
                            c.wait = Wait.NextFrame;
                            return;
                        }
                        if (other.waiters == null) other.waiters = new List<Coroutine>();
                        other.waiters.Add(c);
                        c.wait = Wait.Coroutine;
                        c.waitObject = other;
                        return;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        c.wait = Wait.Async;
                        c.waitObject = op;
                        return;
                    case IEnumerator nested:
                        c.stack.Push(nested);
                        continue;
                    case YieldInstruction instruction:
                        c.wait = Wait.Instruction;
                        c.waitObject = instruction;
                        return;
                    default:
                        c.wait = Wait.NextFrame;
                        return;
                }
            }
        }

        // After the Update messages: null, WaitForSeconds, custom instructions and async operations.
        internal static void RunUpdate()
        {
            int frame = Time.frameCount;
            foreach (Coroutine c in all.ToArray())
            {
                if (c.finished) continue;
                switch (c.wait)
                {
                    case Wait.NextFrame:
                        if (frame > c.waitFrame) Resume(c);
                        break;
                    case Wait.Seconds:
                        if (frame > c.waitFrame && Time.time >= c.waitUntil) Resume(c);
                        break;
                    case Wait.Async:
                        if (((AsyncOperation)c.waitObject).isDone) Resume(c);
                        break;
                    case Wait.Instruction:
                        if (frame > c.waitFrame && !((YieldInstruction)c.waitObject).Waiting()) Resume(c);
                        break;
                }
            }
        }

        internal static void RunFixedUpdate()
        {
            int pass = ++fixedPass;
            foreach (Coroutine c in all.ToArray())
                if (!c.finished && c.wait == Wait.FixedUpdate && pass > c.waitFrame) Resume(c);
        }

        internal static void RunEndOfFrame()
        {
            int pass = ++endOfFramePass;
            foreach (Coroutine c in all.ToArray())
                if (!c.finished && c.wait == Wait.EndOfFrame && pass > c.waitFrame) Resume(c);
        }
    }
}
