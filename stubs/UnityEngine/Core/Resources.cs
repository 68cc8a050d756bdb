// Stand-in for Unity's UnityEngine.Resources (and TextAsset, ResourceRequest): loads JSON/text data assets from Resources/ beside the build.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string content;

        public TextAsset() : this("") { }

        public TextAsset(string text) { content = text ?? ""; }

        public string text => content;

        public override string ToString() => content;
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object loaded;

        public Object asset => loaded;
    }

    // A ScriptableObject asset is <path>.json holding its fields in JsonUtility form and "$type" naming its class; a
    // field that references another asset is {"$ref":"Other/Asset/Path"}. A TextAsset is any <path>.txt/.json/.csv/.bytes.
    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".json", ".csv", ".bytes" };
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, TextAsset> texts = new Dictionary<string, TextAsset>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();

        // The folder the assets are read from; by default Resources/ beside the running assembly.
        public static string rootFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static void ClearCache()
        {
            assets.Clear();
            texts.Clear();
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            string key = Normalize(path);
            if (typeof(TextAsset).IsAssignableFrom(systemTypeInstance)) return LoadText(key);
            Object asset = LoadAsset(key);
            if (asset != null && systemTypeInstance.IsInstanceOfType(asset)) return asset;
            if (asset == null && systemTypeInstance == typeof(Object)) return LoadText(key);
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> found = new List<T>();
            string folder = Path.Combine(rootFolder, Normalize(path));
            if (!Directory.Exists(folder)) return found.ToArray();
            List<string> files = new List<string>(Directory.GetFiles(folder, "*", SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string file in files)
            {
                if (Array.IndexOf(textExtensions, Path.GetExtension(file).ToLowerInvariant()) < 0) continue;
                string rel = Path.GetRelativePath(rootFolder, file).Replace('\\', '/');
                rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                if (!seen.Add(rel)) continue;
                if (Load(rel, typeof(T)) is T asset) found.Add(asset);
            }
            return found.ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            // The load runs at once, and the request is already complete when it is returned.
            // Unity's request finishes on a later frame.
            ResourceRequest request = new ResourceRequest { loaded = Load(path, typeof(T)) };
            request.Complete();
            return request;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            if (assetToUnload == null) return;
            foreach (KeyValuePair<string, Object> kv in new List<KeyValuePair<string, Object>>(assets))
                if (ReferenceEquals(kv.Value, assetToUnload)) assets.Remove(kv.Key);
            foreach (KeyValuePair<string, TextAsset> kv in new List<KeyValuePair<string, TextAsset>>(texts))
                if (ReferenceEquals(kv.Value, assetToUnload)) texts.Remove(kv.Key);
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is freed, and the caches keep every loaded asset; only the returned
            // operation is completed. Unity instead unloads the assets that nothing references.
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in Lifecycle.AllObjects(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }

        // ---- files ----

        static string Normalize(string path)
        {
            string p = path.Replace('\\', '/').Trim('/');
            string ext = Path.GetExtension(p);
            // A path ending in .txt, .json, .csv or .bytes has that extension dropped, so
            // Load("Data/items.json") finds the same asset as Load("Data/items"). Unity expects
            // resource paths given without their extension.
            if (ext.Length > 0 && Array.IndexOf(textExtensions, ext.ToLowerInvariant()) >= 0) p = p.Substring(0, p.Length - ext.Length);
            return p;
        }

        static string FindFile(string key, params string[] extensions)
        {
            foreach (string ext in extensions)
            {
                string file = Path.Combine(rootFolder, key + ext);
                if (File.Exists(file)) return file;
            }
            return null;
        }

        static TextAsset LoadText(string key)
        {
            if (texts.TryGetValue(key, out TextAsset cached) && cached != null) return cached;
            string file = FindFile(key, textExtensions);
            if (file == null) return null;
            TextAsset asset = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(key) };
            texts[key] = asset;
            return asset;
        }

        static Object LoadAsset(string key)
        {
            if (assets.TryGetValue(key, out Object cached))
            {
                if (cached != null) return cached;
                assets.Remove(key);
            }
            string file = FindFile(key, ".json");
            if (file == null) return null;
            JObject json;
            try
            {
                json = JObject.Parse(File.ReadAllText(file));
            }
            catch (Exception)
            {
                return null;
            }
            string typeName = (string)json["$type"];
            if (typeName == null) return null;
            Type type = FindType(typeName);
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("Resources: asset '" + key + "' names unknown ScriptableObject type '" + typeName + "'");
                return null;
            }
            ScriptableObject so = ScriptableObject.Construct(type);
            so.name = Path.GetFileName(key);
            assets[key] = so;
            JsonUtility.Read(json, so, (refPath, refType) => Load(refPath, refType), 0);
            ScriptableObject.Created(so);
            return so;
        }

        static Type FindType(string name)
        {
            if (typesByName.TryGetValue(name, out Type cached)) return cached;
            Type found = null;
            foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = asm.GetType(name, false);
                if (t != null) { found = t; break; }
            }
            if (found == null)
            {
                foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = asm.GetTypes(); }
                    catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (Type t in types)
                        if (t != null && (t.Name == name || t.FullName == name) && typeof(ScriptableObject).IsAssignableFrom(t)) { found = t; break; }
                    if (found != null) break;
                }
            }
            typesByName[name] = found;
            return found;
        }
    }
}
