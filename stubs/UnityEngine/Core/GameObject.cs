// Stand-in for Unity's UnityEngine.GameObject: components, active state, tag, layer and scene membership.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformRef;
        internal bool activeSelfValue = true;
        internal SceneData sceneData;
        string tagValue = "Untagged";
        int layerValue;

        public GameObject() : this("New Game Object") { }

        /// <summary>
        /// Unity also offers GameObject(string, params Type[]) to add components on creation; this
        /// stub has only the name forms.
        /// </summary>
        public GameObject(string name)
        {
            this.name = name;
            transformRef = new Transform();
            transformRef.gameObjectRef = this;
            components.Add(transformRef);
            Lifecycle.Register(this);
            SceneManager.AddRoot(this, SceneManager.ActiveSceneData);
        }

        internal GameObject(string name, SceneData scene)
        {
            this.name = name;
            transformRef = new Transform();
            transformRef.gameObjectRef = this;
            components.Add(transformRef);
            Lifecycle.Register(this);
            SceneManager.AddRoot(this, scene);
        }

        public Transform transform => transformRef;

        public GameObject gameObject => this;

        public Scene scene => sceneData != null ? new Scene(sceneData.handle) : default;

        public string tag
        {
            get => tagValue;
            // Any other string is stored as given; Unity reports an error when the tag is not
            // defined in the tag manager.
            set => tagValue = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }

        public bool CompareTag(string tag) => tagValue == tag;

        public int layer
        {
            get => layerValue;
            set
            {
                if (value < 0 || value > 31) throw new ArgumentException("A game object can only be in one layer. The layer needs to be in the range [0...31]");
                layerValue = value;
            }
        }

        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy
        {
            get
            {
                if (isDestroyed) return false;
                for (Transform t = transformRef; t != null; t = t.parentRef)
                    if (!t.gameObjectRef.activeSelfValue) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value || isDestroyed) return;
            Lifecycle.SetActive(this, value);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component => (T)Lifecycle.AddComponent(this, typeof(T));

        public Component AddComponent(System.Type type) => Lifecycle.AddComponent(this, type);

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t && !c.isDestroyed) return t;
            return default;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
                if (c is T t && !c.isDestroyed) list.Add(t);
            return list.ToArray();
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in transformRef.children)
            {
                if (!includeInactive && !child.gameObjectRef.activeSelfValue) continue;
                T found = child.gameObjectRef.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            if (includeInactive || activeInHierarchy) CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            foreach (Component c in components)
                if (c is T t && !c.isDestroyed) list.Add(t);
            foreach (Transform child in transformRef.children)
                if (includeInactive || child.gameObjectRef.activeSelfValue)
                    child.gameObjectRef.CollectInChildren(list, includeInactive);
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = transformRef; t != null; t = t.parentRef)
            {
                if (!includeInactive && !t.gameObjectRef.activeInHierarchy) continue;
                T found = t.gameObjectRef.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            for (Transform t = transformRef; t != null; t = t.parentRef)
            {
                if (!includeInactive && !t.gameObjectRef.activeInHierarchy) continue;
                foreach (Component c in t.gameObjectRef.components)
                    if (c is T x && !c.isDestroyed) list.Add(x);
            }
            return list.ToArray();
        }

        // ---- messages ----

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = Messages.Send(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws
        /// a UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Lifecycle.AllGameObjects())
                if (go.sceneData != null && go.tagValue == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }
    }
}
