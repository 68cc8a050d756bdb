// Stand-in for Unity's UnityEngine.ScriptableObject: a data object made by code or loaded from Resources.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public ScriptableObject()
        {
            Lifecycle.RegisterAsset(this);
        }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = Construct(type);
            Created(so);
            return so;
        }

        internal static ScriptableObject Construct(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException("CreateInstance: " + type + " is not a concrete ScriptableObject type");
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }

        // Awake then OnEnable, as Unity sends them to a new or loaded ScriptableObject.
        internal static void Created(ScriptableObject so)
        {
            CallMessage(so, "Awake");
            if (!so.isDestroyed) CallMessage(so, "OnEnable");
        }

        internal static void CallMessage(ScriptableObject so, string name)
        {
            for (Type t = so.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) continue;
                try { m.Invoke(so, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                return;
            }
        }
    }
}
