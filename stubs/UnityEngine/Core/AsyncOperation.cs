// Stand-in for Unity's UnityEngine.AsyncOperation: a scene or asset operation that completes on a later frame.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        bool done;
        bool allowActivation = true;

        public bool isDone => done;

        public bool allowSceneActivation
        {
            get => allowActivation;
            set => allowActivation = value;
        }

        /// <summary>
        /// A handler added after completion never runs here, while Unity calls such a late handler
        /// at once.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            if (done) return;
            done = true;
            Action<AsyncOperation> handler = completed;
            if (handler != null)
            {
                try { handler(this); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal override bool Waiting() => !done;
    }
}
