// Stand-in for Unity's script messages: finds Awake/Update/OnTriggerEnter/... by name on a script and calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        // The method the script class (or a base class up to MonoBehaviour) declares under that name with that
        // many parameters; null when it has none.
        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            (Type, string, int) key = (type, name, parameterCount);
            if (cache.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length != parameterCount) continue;
                    found = m;
                    break;
                }
                if (found != null) break;
            }
            cache[key] = found;
            return found;
        }

        internal static Action Bind(MonoBehaviour target, string name)
        {
            MethodInfo m = FindMethod(target.GetType(), name, 0);
            if (m == null) return null;
            if (m.ReturnType == typeof(void)) return (Action)m.CreateDelegate(typeof(Action), target);
            return () => Call(target, m, null);
        }

        // Calls a message; an IEnumerator result runs as a coroutine of the script, an exception is logged.
        internal static void Call(MonoBehaviour target, MethodInfo m, object[] args)
        {
            try
            {
                object result = m.Invoke(target, args);
                if (result is IEnumerator routine && !target.isDestroyed && target.gameObjectRef != null && target.gameObjectRef.activeInHierarchy)
                    target.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void Call(MonoBehaviour target, string name)
        {
            MethodInfo m = FindMethod(target.GetType(), name, 0);
            if (m != null) Call(target, m, null);
        }

        internal static void Run(Action message)
        {
            try
            {
                message();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // SendMessage: every script of the object that has the method gets it. Inactive objects get nothing.
        internal static bool Send(GameObject go, string name, object value)
        {
            if (go == null || !go.activeInHierarchy) return false;
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.isDestroyed) continue;
                MethodInfo one = FindMethod(mb.GetType(), name, 1);
                if (one != null && (value == null ? !one.GetParameters()[0].ParameterType.IsValueType : one.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                {
                    received = true;
                    Call(mb, one, new object[] { value });
                    continue;
                }
                MethodInfo none = FindMethod(mb.GetType(), name, 0);
                if (none != null)
                {
                    received = true;
                    Call(mb, none, null);
                }
            }
            return received;
        }
    }
}
