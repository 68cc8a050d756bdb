// Stand-in for Unity's player loop: one call runs one frame of messages, coroutines, timers and destruction.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static event Action onFixedStep;
        internal static event Action onUpdate;
        internal static event Action onLateUpdate;
        internal static event Action onFrameEnd;
        internal static event Action onReset;

        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrameTicks = -1;
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<double, Object>> timedDestroys = new List<KeyValuePair<double, Object>>();

        public static bool inFrame { get; private set; }

        public static bool quitRequested { get; internal set; }

        // A fresh engine: every GameObject destroyed, no scenes but the first of the build list, time at zero, the
        // Resources cache emptied. ScriptableObjects are left alone (assets outlive a play session, as in the editor).
        public static void Reset()
        {
            Lifecycle.DestroyEverything();
            destroyQueue.Clear();
            timedDestroys.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            MainThreadContext.instance.Clear();
            Time.Reset();
            Resources.ClearCache();
            SceneManagement.SceneManager.Reset();
            Object.PruneInstanceIds();
            lastFrameTicks = -1;
            quitRequested = false;
            inFrame = false;
            Action handler = onReset;
            if (handler != null) handler();
        }

        // One frame with the real time elapsed since the last one (capped like Unity's maximumDeltaTime).
        public static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            float dt = lastFrameTicks < 0 ? 0.02f : (float)(now - lastFrameTicks);
            lastFrameTicks = now;
            if (dt > 1f / 3f) dt = 1f / 3f;
            RunFrame(dt);
        }

        public static void Frame(float deltaTime)
        {
            lastFrameTicks = clock.Elapsed.TotalSeconds;
            // Unlike Frame(), this length is not capped at 1/3 s as Unity caps deltaTime, so a
            // long step runs every fixed step it covers.
            RunFrame(deltaTime < 0f ? 0f : deltaTime);
        }

        // Several frames of the same length: the time a test waits for.
        public static void Frames(int count, float deltaTime)
        {
            for (int i = 0; i < count; i++) Frame(deltaTime);
        }

        // Turns a GameObject hierarchy into a prefab asset: out of every scene, sent no messages, found by no
        // FindObjectsOfType, kept across scene loads; Instantiate makes live copies of it.
        public static void MakePrefab(GameObject go)
        {
            if (go == null) return;
            if (go.transform.parent != null) go.transform.SetParent(null, true);
            Lifecycle.MoveToScene(go, null);
        }

        static void RunFrame(float dt)
        {
            inFrame = true;
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(MainThreadContext.instance);
            try
            {
                Time.frameCountValue++;
                Time.unscaledDeltaTimeValue = dt;
                Time.unscaledTimeValue += dt;
                float scaled = dt * Time.timeScale;
                Time.deltaTimeValue = scaled;
                Time.timeValue += scaled;

                SceneManagement.SceneManager.ProcessPending();
                Lifecycle.RunPendingStarts();

                double fdt = Time.fixedDeltaTime;
                while (Time.fixedTimeValue + fdt <= Time.timeValue + 1e-9)
                {
                    Time.fixedTimeValue += fdt;
                    Time.inFixedStep = true;
                    try
                    {
                        Lifecycle.RunFixedUpdate();
                        Raise(onFixedStep);
                        Coroutines.RunFixedUpdate();
                    }
                    finally
                    {
                        Time.inFixedStep = false;
                    }
                    fdt = Time.fixedDeltaTime;
                }

                Lifecycle.RunPendingStarts();
                Lifecycle.RunUpdate();
                Coroutines.RunUpdate();
                Invokes.Run();
                MainThreadContext.instance.Run();
                Raise(onUpdate);
                Lifecycle.RunLateUpdate();
                Raise(onLateUpdate);
                Coroutines.RunEndOfFrame();
                RunDestroyQueue();
                Raise(onFrameEnd);
            }
            finally
            {
                inFrame = false;
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        static void Raise(Action handler)
        {
            if (handler == null) return;
            foreach (Action a in handler.GetInvocationList())
            {
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (delay > 0f)
            {
                timedDestroys.Add(new KeyValuePair<double, Object>(Time.timeValue + delay, obj));
                return;
            }
            if (obj.destroyQueued) return;
            obj.destroyQueued = true;
            destroyQueue.Add(obj);
        }

        static void RunDestroyQueue()
        {
            for (int i = timedDestroys.Count - 1; i >= 0; i--)
            {
                if (timedDestroys[i].Key > Time.timeValue) continue;
                Object o = timedDestroys[i].Value;
                timedDestroys.RemoveAt(i);
                if (!o.isDestroyed && !o.destroyQueued)
                {
                    o.destroyQueued = true;
                    destroyQueue.Add(o);
                }
            }
            while (destroyQueue.Count > 0)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in batch)
                    if (!o.isDestroyed) Lifecycle.DestroyNow(o);
            }
        }
    }
}
