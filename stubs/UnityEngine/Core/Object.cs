// Stand-in for Unity's UnityEngine.Object: Unity's null, names, instance ids, Instantiate, Destroy and object lookup.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None, InstanceID }

    public class Object
    {
        static int nextInstanceId;
        static readonly Dictionary<int, WeakReference<Object>> byId = new Dictionary<int, WeakReference<Object>>();

        internal readonly int instanceId;
        internal bool isDestroyed;
        internal bool destroyQueued;
        string objectName = "";

        public Object()
        {
            // Ids count up from 1 for every object made, so all of them are positive. Unity gives
            // objects created at run time negative ids, so code that checks the sign of an id
            // behaves differently here.
            instanceId = ++nextInstanceId;
            lock (byId) byId[instanceId] = new WeakReference<Object>(this);
        }

        public string name
        {
            get
            {
                if (this is Component c && c.gameObjectRef != null) return c.gameObjectRef.name;
                return objectName;
            }
            set
            {
                if (this is Component c && c.gameObjectRef != null) c.gameObjectRef.name = value;
                else objectName = value ?? "";
            }
        }

        public int GetInstanceID() => instanceId;

        internal static Object FindByInstanceId(int id)
        {
            lock (byId)
                if (byId.TryGetValue(id, out WeakReference<Object> w) && w.TryGetTarget(out Object o) && !o.isDestroyed) return o;
            return null;
        }

        internal static void ForgetInstanceId(int id)
        {
            lock (byId) byId.Remove(id);
        }

        internal static void PruneInstanceIds()
        {
            lock (byId)
            {
                List<int> dead = new List<int>();
                foreach (KeyValuePair<int, WeakReference<Object>> kv in byId)
                    if (!kv.Value.TryGetTarget(out Object o) || o.isDestroyed) dead.Add(kv.Key);
                foreach (int id in dead) byId.Remove(id);
            }
        }

        /// <summary>
        /// Only a missing reference or a destroyed object counts as null here. In Unity, an object
        /// built with new, such as a MonoBehaviour never added through AddComponent, also compares
        /// equal to null. Here it stays non-null until it is destroyed.
        /// </summary>
        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.isDestroyed;

        public static implicit operator bool(Object exists) => !IsNull(exists);

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            return other == null && isDestroyed;
        }

        public override int GetHashCode() => instanceId;

        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

        // ---- Instantiate ----

        public static T Instantiate<T>(T original) where T : Object
            => (T)Cloner.Clone(original, null, false, false, default, default);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
            => (T)Cloner.Clone(original, parent, false, false, default, default);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Cloner.Clone(original, parent, worldPositionStays, false, default, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Cloner.Clone(original, null, true, true, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)Cloner.Clone(original, parent, true, true, position, rotation);

        // ---- Destroy ----

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineLoop.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            Lifecycle.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (IsNull(target)) return;
            GameObject go = target as GameObject;
            if (go == null && target is Component c) go = c.gameObject;
            if (go == null) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            SceneManagement.SceneManager.MoveToDontDestroy(go);
        }

        // ---- lookup ----

        public static T FindObjectOfType<T>() where T : Object => FindObjectOfType<T>(false);

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            foreach (Object o in Lifecycle.LiveObjects(typeof(T), includeInactive)) return (T)o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in Lifecycle.LiveObjects(typeof(T), includeInactive)) list.Add((T)o);
            return list.ToArray();
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Lifecycle.LiveObjects(type, false)) return o;
            return null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> list = new List<Object>();
            foreach (Object o in Lifecycle.LiveObjects(type, false)) list.Add(o);
            return list.ToArray();
        }

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
        {
            T[] found = FindObjectsOfType<T>(false);
            if (sortMode == FindObjectsSortMode.InstanceID) Array.Sort(found, (a, b) => a.instanceId.CompareTo(b.instanceId));
            return found;
        }
    }
}
