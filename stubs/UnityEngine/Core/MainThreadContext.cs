// Stand-in for Unity's UnitySynchronizationContext: await continuations made during a frame run on the frame loop.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    internal sealed class MainThreadContext : SynchronizationContext
    {
        internal static readonly MainThreadContext instance = new MainThreadContext();

        readonly Queue<KeyValuePair<SendOrPostCallback, object>> queue = new Queue<KeyValuePair<SendOrPostCallback, object>>();

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (queue) queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
        }

        /// <summary>
        /// Runs the callback at once on the calling thread; Unity does so only on the main thread,
        /// otherwise queuing it and waiting.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state) => d(state);

        public override SynchronizationContext CreateCopy() => this;

        internal void Clear()
        {
            lock (queue) queue.Clear();
        }

        internal void Run()
        {
            KeyValuePair<SendOrPostCallback, object>[] work;
            lock (queue)
            {
                work = queue.ToArray();
                queue.Clear();
            }
            foreach (KeyValuePair<SendOrPostCallback, object> item in work)
            {
                try { item.Key(item.Value); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
