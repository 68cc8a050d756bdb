// Stand-in for Unity's serializer rules: which fields are serialized, shared by Instantiate and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        internal static readonly Assembly StandIns = typeof(Object).Assembly;

        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static bool IsEngineBase(Type t)
            => t == null || t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component)
               || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform);

        internal static bool IsStandIn(Type t) => t.Assembly == StandIns;

        static bool IsUserType(Type t)
        {
            if (t.Assembly == typeof(object).Assembly) return false;
            string asm = t.Assembly.GetName().Name ?? "";
            return !(asm.StartsWith("System") || asm.StartsWith("Microsoft") || asm.StartsWith("Newtonsoft") || asm == "netstandard");
        }

        // The fields Unity would serialize for a type, base class fields first. A stand-in type keeps all its
        // fields (Unity serializes its engine types natively); a game type keeps public and [SerializeField] ones.
        internal static FieldInfo[] Fields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
                List<Type> chain = new List<Type>();
                for (Type t = type; !IsEngineBase(t); t = t.BaseType) chain.Add(t);
                chain.Reverse();
                List<FieldInfo> fields = new List<FieldInfo>();
                HashSet<string> names = new HashSet<string>();
                foreach (Type t in chain)
                {
                    foreach (FieldInfo f in t.GetFields(Declared))
                    {
                        if (f.IsStatic || f.IsLiteral) continue;
                        if (IsStandIn(f.DeclaringType))
                        {
                            if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !IsStandIn(type)) continue;
                        }
                        else
                        {
                            if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                            if (!CanSerialize(f.FieldType, false)) continue;
                        }
                        if (!names.Add(f.Name)) continue;
                        fields.Add(f);
                    }
                }
                cached = fields.ToArray();
                fieldCache[type] = cached;
                return cached;
            }
        }

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        internal static bool CanSerialize(Type t, bool element)
        {
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t == typeof(string) || t.IsEnum) return true;
            if (t.IsPrimitive) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (t.IsArray) return !element && t.GetArrayRank() == 1 && CanSerialize(t.GetElementType(), true);
            if (IsList(t)) return !element && CanSerialize(t.GetGenericArguments()[0], true);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.ContainsGenericParameters || t.IsPointer) return false;
            if (IsStandIn(t)) return true;
            return IsUserType(t) && t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static object NewInstance(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }
    }

    // Instantiate: copies a GameObject hierarchy (or a ScriptableObject) field by field; references to objects
    // inside the copied hierarchy point to their copies.
    internal static class Cloner
    {
        const int MaxDepth = 10;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, bool hasPose, Vector3 position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = original as GameObject;
            if (root == null && original is Component comp) root = comp.gameObject;
            if (root != null)
            {
                GameObject copy = CloneTree(root, null, map);
                copy.name = root.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> kv in new List<KeyValuePair<Object, Object>>(map))
                    if (kv.Key is Component src) CopyFields(src, kv.Value, map, 0);
                foreach (KeyValuePair<Object, Object> kv in map)
                    if (kv.Key is Behaviour b) ((Behaviour)kv.Value).enabledValue = b.enabledValue;
                Place(root, copy, parent, worldPositionStays, hasPose, position, rotation);
                Lifecycle.Awaken(copy);
                return map[original];
            }
            if (original is ScriptableObject so)
            {
                ScriptableObject copy = ScriptableObject.Construct(so.GetType());
                map[so] = copy;
                CopyFields(so, copy, map, 0);
                copy.name = so.name + "(Clone)";
                ScriptableObject.Created(copy);
                return copy;
            }
            Object other = (Object)SerializedFields.NewInstance(original.GetType());
            map[original] = other;
            CopyFields(original, other, map, 0);
            other.name = original.name + "(Clone)";
            return other;
        }

        static GameObject CloneTree(GameObject src, Transform parentCopy, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, null);
            map[src] = go;
            go.activeSelfValue = src.activeSelfValue;
            go.tag = src.tag;
            go.layer = src.layer;
            Transform t = go.transformRef;
            if (src.transformRef.GetType() != typeof(Transform)) t = (Transform)Lifecycle.AddComponent(go, src.transformRef.GetType());
            map[src.transformRef] = t;
            t.localPositionValue = src.transformRef.localPositionValue;
            t.localRotationValue = src.transformRef.localRotationValue;
            t.localScaleValue = src.transformRef.localScaleValue;
            if (parentCopy != null) t.AttachTo(parentCopy, -1);
            foreach (Component c in src.components)
            {
                if (c is Transform || c.isDestroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                Lifecycle.Attach(go, copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transformRef.children)
                CloneTree(child.gameObjectRef, t, map);
            return go;
        }

        static void Place(GameObject src, GameObject copy, Transform parent, bool worldPositionStays, bool hasPose, Vector3 position, Quaternion rotation)
        {
            Transform t = copy.transformRef;
            if (parent != null)
            {
                t.AttachTo(parent, -1);
                Lifecycle.PlaceClone(copy, parent.gameObjectRef.sceneData, false);
            }
            else Lifecycle.PlaceClone(copy, SceneManagement.SceneManager.ActiveSceneData, true);
            if (hasPose)
            {
                t.rotation = rotation;
                t.position = position;
            }
            else if (parent == null || worldPositionStays)
            {
                Vector3 scale = src.transformRef.lossyScale;
                t.localScaleValue = parent == null ? scale : new Vector3(Div(scale.x, parent.lossyScale.x), Div(scale.y, parent.lossyScale.y), Div(scale.z, parent.lossyScale.z));
                t.rotation = src.transformRef.rotation;
                t.position = src.transformRef.position;
            }
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields.Fields(src.GetType()))
            {
                object value = f.GetValue(src);
                f.SetValue(dst, CopyValue(value, map, depth));
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null array, list or [Serializable] class value stays null in the copy. Unity's
            // serializer stores no nulls for these, so its clone gets an empty array or list, or a
            // new default instance, instead.
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is string) return value;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum) return value;
            if (value is Delegate d) return Repoint(d, map);
            // Past ten nested levels, the copy shares the source's own object. Unity stops
            // serializing beyond that depth, so its copy holds default data there instead.
            if (depth > MaxDepth) return value;
            if (t.IsArray)
            {
                Array a = (Array)value;
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (SerializedFields.IsList(t))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (SerializedFields.IsStandIn(t) || t.IsDefined(typeof(SerializableAttribute), false) && SerializedFields.CanSerialize(t, true))
            {
                if (t.IsValueType && SerializedFields.IsStandIn(t) && !HasReferenceFields(t)) return value;
                object copy = t.IsValueType ? value : SerializedFields.NewInstance(t);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            if (value is IEnumerable)
            {
                try { return Activator.CreateInstance(t, value); }
                catch (Exception) { return value; }
            }
            return value;
        }

        static bool HasReferenceFields(Type t)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.FieldType.IsValueType) return true;
            return false;
        }

        static Delegate Repoint(Delegate d, Dictionary<Object, Object> map)
        {
            Delegate[] list = d.GetInvocationList();
            if (list.Length > 1)
            {
                Delegate result = null;
                foreach (Delegate one in list) result = Delegate.Combine(result, Repoint(one, map));
                return result;
            }
            if (d.Target is Object target && map.TryGetValue(target, out Object mapped))
            {
                try { return Delegate.CreateDelegate(d.GetType(), mapped, d.Method); }
                catch (Exception) { return d; }
            }
            return d;
        }
    }
}
