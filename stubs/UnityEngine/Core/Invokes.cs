// Stand-in for Unity's MonoBehaviour.Invoke timers (scaled time), run by EngineLoop after the coroutines.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Invokes
    {
        sealed class Entry
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
        }

        static readonly List<Entry> entries = new List<Entry>();

        internal static void Clear() => entries.Clear();

        internal static void Add(MonoBehaviour owner, string method, float delay)
        {
            entries.Add(new Entry { owner = owner, method = method, due = Time.timeValue + Math.Max(0f, delay) });
        }

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            entries.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
        }

        internal static void Run()
        {
            List<Entry> due = new List<Entry>();
            foreach (Entry e in entries)
                if (e.due <= Time.timeValue) due.Add(e);
            if (due.Count == 0) return;
            due.Sort((a, b) => a.due.CompareTo(b.due));
            foreach (Entry e in due)
            {
                if (!entries.Remove(e)) continue;
                if (e.owner.isDestroyed) continue;
                MethodInfo m = Messages.FindMethod(e.owner.GetType(), e.method, 0);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                    continue;
                }
                Messages.Call(e.owner, m, null);
            }
        }
    }
}
