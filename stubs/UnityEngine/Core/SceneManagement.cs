// Stand-in for Unity's UnityEngine.SceneManagement: scenes hold only what code puts in them; nothing is read from disk.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        internal string name;
        internal int handle;
        internal int buildIndex;
        internal bool isLoaded;
        internal readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly int handleValue;

        internal Scene(int handle) { handleValue = handle; }

        SceneData Data => SceneManager.Find(handleValue);

        public int handle => handleValue;

        public string name => Data?.name;

        public int buildIndex => Data != null ? Data.buildIndex : -1;

        public bool isLoaded => Data != null && Data.isLoaded;

        public bool IsValid() => Data != null;

        public GameObject[] GetRootGameObjects()
        {
            SceneData d = Data;
            if (d == null) return new GameObject[0];
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in d.roots)
                if (!go.isDestroyed) list.Add(go);
            return list.ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.handleValue == b.handleValue;
        public static bool operator !=(Scene a, Scene b) => a.handleValue != b.handleValue;
        public bool Equals(Scene other) => handleValue == other.handleValue;
        public override bool Equals(object other) => other is Scene s && s.handleValue == handleValue;
        public override int GetHashCode() => handleValue;
    }

    public static class SceneManager
    {
        sealed class Pending
        {
            public AsyncOperation op;
            public string loadName;
            public LoadSceneMode mode;
            public SceneData unload;
        }

        // The build list: a scene's build index is its place here. Names loaded that are not listed are added.
        public static readonly List<string> buildScenes = new List<string> { "Pretitle", "Title", "Player_Main" };

        static readonly List<SceneData> loaded = new List<SceneData>();
        static readonly List<SceneData> unloading = new List<SceneData>();
        static readonly List<Pending> pending = new List<Pending>();
        static SceneData active;
        static SceneData dontDestroy;
        static int nextHandle;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static SceneData ActiveSceneData
        {
            get
            {
                if (active == null)
                {
                    if (loaded.Count > 0) active = loaded[0];
                    else LoadFirstScene();
                }
                return active;
            }
        }

        internal static SceneData Find(int handle)
        {
            if (handle == 0) return null;
            foreach (SceneData s in loaded)
                if (s.handle == handle) return s;
            if (dontDestroy != null && dontDestroy.handle == handle) return dontDestroy;
            foreach (SceneData s in unloading)
                if (s.handle == handle) return s;
            return null;
        }

        // A fresh start, as a player build starts: the first scene of the build list loaded and active.
        internal static void Reset()
        {
            sceneLoaded = null;
            LoadFirstScene();
        }

        static void LoadFirstScene()
        {
            loaded.Clear();
            unloading.Clear();
            pending.Clear();
            dontDestroy = null;
            active = NewScene(buildScenes.Count > 0 ? buildScenes[0] : "Untitled");
            active.isLoaded = true;
            loaded.Add(active);
        }

        static SceneData NewScene(string name)
        {
            int index = buildScenes.IndexOf(name);
            // An unknown name is added to the end of the build list and loads as an empty scene.
            // Unity refuses to load a scene that is not in its build settings and logs an error.
            if (index < 0)
            {
                buildScenes.Add(name);
                index = buildScenes.Count - 1;
            }
            return new SceneData { name = name, handle = ++nextHandle, buildIndex = index };
        }

        static string NameOfIndex(int buildIndex)
        {
            if (buildIndex < 0 || buildIndex >= buildScenes.Count)
                throw new ArgumentException("Scene with build index " + buildIndex + " is not in the build list (SceneManager.buildScenes).");
            return buildScenes[buildIndex];
        }

        public static int sceneCount => loaded.Count;

        public static Scene GetActiveScene() => new Scene(ActiveSceneData.handle);

        public static bool SetActiveScene(Scene scene)
        {
            SceneData d = Find(scene.handle);
            if (d == null || !d.isLoaded || d == dontDestroy) return false;
            active = d;
            return true;
        }

        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= loaded.Count) throw new ArgumentException("Invalid scene index " + index);
            return new Scene(loaded[index].handle);
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData s in loaded)
                if (s.name == name) return new Scene(s.handle);
            return default;
        }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            foreach (SceneData s in loaded)
                if (s.buildIndex == buildIndex) return new Scene(s.handle);
            return default;
        }

        // ---- loading ----

        // Loads at once (scenes have no content to read): a single load first unloads every other scene.
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode) => Load(sceneName, mode);

        public static void LoadScene(int sceneBuildIndex) => Load(NameOfIndex(sceneBuildIndex), LoadSceneMode.Single);

        // Completes at the start of the next frame.
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Pending p = new Pending { op = new AsyncOperation(), loadName = sceneName, mode = mode };
            pending.Add(p);
            return p.op;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene) => Unload(Find(scene.handle));

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            foreach (SceneData s in loaded)
                if (s.name == sceneName) return Unload(s);
            return Unload(null);
        }

        static AsyncOperation Unload(SceneData scene)
        {
            if (scene == null || !scene.isLoaded || scene == dontDestroy || loaded.Count <= 1 || unloading.Contains(scene))
            {
                Debug.LogError("Scene to unload is invalid or the last loaded scene.");
                return null;
            }
            loaded.Remove(scene);
            unloading.Add(scene);
            if (active == scene) active = loaded[0];
            Pending p = new Pending { op = new AsyncOperation(), unload = scene };
            pending.Add(p);
            return p.op;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            SceneData d = Find(scene.handle);
            if (go == null || d == null || !d.isLoaded || go.transform.parent != null)
                throw new ArgumentException("MoveGameObjectToScene needs a root GameObject and a loaded scene.");
            if (go.sceneData == d) return;
            Lifecycle.MoveToScene(go, d);
        }

        internal static void MoveToDontDestroy(GameObject go)
        {
            if (go.sceneData == null) return;
            if (dontDestroy == null) dontDestroy = new SceneData { name = "DontDestroyOnLoad", handle = ++nextHandle, buildIndex = -1, isLoaded = true };
            if (go.sceneData == dontDestroy) return;
            Lifecycle.MoveToScene(go, dontDestroy);
        }

        internal static void AddRoot(GameObject go, SceneData scene)
        {
            go.sceneData = scene;
            if (scene != null) scene.roots.Add(go);
        }

        /// <summary>
        /// The new scene is added, the other scenes are dropped through Lifecycle.DestroyScene, and
        /// the sceneLoaded handlers run before this returns. Unity's LoadScene takes effect on the
        /// next frame, so there the old scene's objects stay alive until the current frame ends.
        /// </summary>
        static SceneData Load(string name, LoadSceneMode mode)
        {
            SceneData scene = NewScene(name);
            scene.isLoaded = true;
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single)
            {
                active = scene;
                foreach (SceneData s in loaded.ToArray())
                    if (s != scene) DropScene(s);
            }
            else if (active == null) active = scene;
            Action<Scene, LoadSceneMode> handler = sceneLoaded;
            if (handler != null)
            {
                foreach (Action<Scene, LoadSceneMode> h in handler.GetInvocationList())
                {
                    try { h(new Scene(scene.handle), mode); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
            return scene;
        }

        static void DropScene(SceneData s)
        {
            loaded.Remove(s);
            unloading.Remove(s);
            Lifecycle.DestroyScene(s);
            s.isLoaded = false;
            if (active == s) active = loaded.Count > 0 ? loaded[0] : null;
        }

        // Start of each frame: asynchronous loads and unloads asked for earlier complete, in the order asked.
        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                Pending p = pending[0];
                if (p.loadName != null && !p.op.allowSceneActivation) break;
                pending.RemoveAt(0);
                if (p.unload != null) DropScene(p.unload);
                else Load(p.loadName, p.mode);
                p.op.Complete();
            }
        }
    }
}
