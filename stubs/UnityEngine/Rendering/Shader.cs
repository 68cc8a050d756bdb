// Stand-in for Unity's UnityEngine.Shader: shaders found by name, stable property ids and the global properties (kept as values).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();
        static ShaderProperties globals = new ShaderProperties();

        [ModuleInitializer]
        internal static void Init()
        {
            EngineLoop.onReset += () => globals = new ShaderProperties();
        }

        Shader()
        {
        }

        // No shader sources here: every name finds a shader of that name.
        public static Shader Find(string name)
        {
            // Unity returns null for a name it has no shader for. Here any name not seen before
            // gets a new shader on the spot, and only a null name gives null.
            if (name == null) return null;
            lock (byName)
            {
                if (byName.TryGetValue(name, out Shader found) && found != null) return found;
                Shader shader = new Shader { name = name };
                byName[name] = shader;
                return shader;
            }
        }

        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name ?? "", out int id))
                {
                    id = ids.Count + 1;
                    ids[name ?? ""] = id;
                }
                return id;
            }
        }

        public static void SetGlobalFloat(string name, float value) => globals.Set(PropertyToID(name), value);
        public static void SetGlobalFloat(int nameID, float value) => globals.Set(nameID, value);
        public static void SetGlobalColor(string name, Color value) => globals.Set(PropertyToID(name), value);
        public static void SetGlobalColor(int nameID, Color value) => globals.Set(nameID, value);
        public static void SetGlobalVector(string name, Vector4 value) => globals.Set(PropertyToID(name), value);
        public static void SetGlobalVector(int nameID, Vector4 value) => globals.Set(nameID, value);
        public static void SetGlobalTexture(string name, Texture value) => globals.Set(PropertyToID(name), value);
        public static void SetGlobalTexture(int nameID, Texture value) => globals.Set(nameID, value);
        public static void SetGlobalMatrix(int nameID, Matrix4x4 value) => globals.Set(nameID, value);

        public static float GetGlobalFloat(string name) => globals.Get(PropertyToID(name), 0f);
    }

    // The property values of a material, a property block or the global table, by property id.
    internal sealed class ShaderProperties
    {
        internal Dictionary<int, object> values = new Dictionary<int, object>();

        internal void Set(int id, object value) => values[id] = value;

        internal T Get<T>(int id, T fallback)
        {
            if (values.TryGetValue(id, out object v))
            {
                if (v is T t) return t;
                if (typeof(T) == typeof(float) && v is int i) return (T)(object)(float)i;
                if (typeof(T) == typeof(int) && v is float f) return (T)(object)(int)f;
                if (typeof(T) == typeof(Color) && v is Vector4 v4) return (T)(object)(Color)v4;
                if (typeof(T) == typeof(Vector4) && v is Color c) return (T)(object)(Vector4)c;
            }
            return fallback;
        }

        internal ShaderProperties Copy()
        {
            ShaderProperties copy = new ShaderProperties();
            foreach (KeyValuePair<int, object> kv in values)
                copy.values[kv.Key] = kv.Value is Vector4[] a ? a.Clone() : kv.Value;
            return copy;
        }
    }
}
