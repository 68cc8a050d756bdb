// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction): listeners added in code are really invoked.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    /// <summary>
    /// Holds only listeners added in code, with no persistent calls set up in the inspector;
    /// RemoveListener takes out just the first matching copy of a delegate, whereas Unity removes
    /// every matching copy.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Listeners added in code are not serialized: kept outside the object, so Instantiate does not copy them.
        static readonly ConditionalWeakTable<UnityEventBase, List<Delegate>> table = new ConditionalWeakTable<UnityEventBase, List<Delegate>>();

        List<Delegate> listeners => table.GetValue(this, _ => new List<Delegate>());

        internal void Add(Delegate d)
        {
            if (d != null) listeners.Add(d);
        }

        internal void Remove(Delegate d)
        {
            int i = listeners.FindIndex(l => l.Equals(d));
            if (i >= 0) listeners.RemoveAt(i);
        }

        internal Delegate[] Snapshot()
        {
            return listeners.ToArray();
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }

        public void Invoke()
        {
            foreach (Delegate d in Snapshot()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
