// Stand-in for Unity's object lifecycle: component creation, activation, Awake/OnEnable/Start, destruction.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        static readonly List<WeakReference<Object>> assets = new List<WeakReference<Object>>();
        static int deadBehaviours;

        internal static void Register(GameObject go) => gameObjects.Add(go);

        // Removes by reference: Unity's Equals makes every destroyed object equal to null and to each other.
        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0) list.RemoveAt(i);
        }

        // ScriptableObjects and loaded assets: found by FindObjectsOfType while they live.
        internal static void RegisterAsset(Object o)
        {
            if (assets.Count > 256 && assets.Count % 256 == 0)
                assets.RemoveAll(w => !w.TryGetTarget(out Object x) || x.isDestroyed);
            assets.Add(new WeakReference<Object>(o));
        }

        internal static IEnumerable<GameObject> AllGameObjects() => gameObjects.ToArray();

        internal static bool IsLive(GameObject go) => go.sceneData != null && !go.isDestroyed;

        // Live objects of a type: GameObjects and components of loaded scenes (active ones unless includeInactive),
        // then ScriptableObjects and assets.
        internal static IEnumerable<Object> LiveObjects(Type type, bool includeInactive)
        {
            bool wantGameObjects = type.IsAssignableFrom(typeof(GameObject));
            bool wantComponents = type.IsInterface || typeof(Component).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(Component));
            if (wantGameObjects || wantComponents)
            {
                foreach (GameObject go in gameObjects.ToArray())
                {
                    if (go.isDestroyed || go.sceneData == null) continue;
                    if (!includeInactive && !go.activeInHierarchy) continue;
                    if (wantGameObjects) yield return go;
                    if (!wantComponents) continue;
                    foreach (Component c in go.components.ToArray())
                        if (!c.isDestroyed && type.IsInstanceOfType(c)) yield return c;
                }
            }
            if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type)) yield break;
            foreach (WeakReference<Object> w in assets.ToArray())
                if (w.TryGetTarget(out Object o) && !o.isDestroyed && type.IsInstanceOfType(o)) yield return o;
        }

        // Every GameObject, scene or prefab, active or not (Resources.FindObjectsOfTypeAll).
        internal static IEnumerable<Object> AllObjects(Type type)
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (go.isDestroyed) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.components.ToArray())
                    if (!c.isDestroyed && type.IsInstanceOfType(c)) yield return c;
            }
            foreach (WeakReference<Object> w in assets.ToArray())
                if (w.TryGetTarget(out Object o) && !o.isDestroyed && type.IsInstanceOfType(o)) yield return o;
        }

        // ---- components ----

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go.isDestroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject");
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException("AddComponent: " + type + " is not a concrete Component type");
            if (typeof(Transform).IsAssignableFrom(type)) return ReplaceTransform(go, type);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (needed != null && !HasComponent(go, needed)) AddComponent(go, needed);

            // DisallowMultipleComponent is not checked, so a second instance of such a type is
            // added here; Unity logs an error and returns null instead.
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            if (c is MonoBehaviour mb && IsLive(go) && go.activeInHierarchy) Activate(mb);
            return c;
        }

        static bool HasComponent(GameObject go, Type type)
        {
            foreach (Component c in go.components)
                if (!c.isDestroyed && type.IsInstanceOfType(c)) return true;
            return false;
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.gameObjectRef = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
        }

        // A Transform subclass (RectTransform) takes the place of the plain Transform, keeping hierarchy and values.
        static Component ReplaceTransform(GameObject go, Type type)
        {
            Transform old = go.transformRef;
            if (type.IsInstanceOfType(old)) return old;
            Transform t = (Transform)Activator.CreateInstance(type, true);
            t.gameObjectRef = go;
            t.localPositionValue = old.localPositionValue;
            t.localRotationValue = old.localRotationValue;
            t.localScaleValue = old.localScaleValue;
            t.parentRef = old.parentRef;
            if (old.parentRef != null)
            {
                int i = old.parentRef.children.IndexOf(old);
                old.parentRef.children[i] = t;
            }
            foreach (Transform child in old.children)
            {
                child.parentRef = t;
                t.children.Add(child);
            }
            old.children.Clear();
            old.parentRef = null;
            int index = go.components.IndexOf(old);
            go.components[index] = t;
            go.transformRef = t;
            old.isDestroyed = true;
            return t;
        }

        // ---- messages ----

        static void Activate(MonoBehaviour mb)
        {
            GameObject go = mb.gameObjectRef;
            if (!mb.awakeCalled)
            {
                mb.awakeCalled = true;
                Messages.Call(mb, "Awake");
            }
            if (!mb.isDestroyed && mb.enabledValue && !mb.enableCalled && IsLive(go) && go.activeInHierarchy) Enable(mb);
        }

        static void Enable(MonoBehaviour mb)
        {
            mb.enableCalled = true;
            Messages.Call(mb, "OnEnable");
            if (!mb.startCalled && !mb.startQueued && !mb.isDestroyed)
            {
                mb.startQueued = true;
                pendingStarts.Add(mb);
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            mb.enableCalled = false;
            Messages.Call(mb, "OnDisable");
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            GameObject go = mb.gameObjectRef;
            if (mb.isDestroyed || go == null || !IsLive(go) || !go.activeInHierarchy) return;
            if (mb.enabledValue && !mb.enableCalled)
            {
                if (!mb.awakeCalled) Activate(mb);
                else Enable(mb);
            }
            else if (!mb.enabledValue && mb.enableCalled) Disable(mb);
        }

        internal static void SetActive(GameObject go, bool value)
        {
            bool was = IsLive(go) && go.activeInHierarchy;
            go.activeSelfValue = value;
            bool now = IsLive(go) && go.activeInHierarchy;
            if (!was && now) ActivateTree(go);
            else if (was && !now) DeactivateTree(go);
        }

        static void ActivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!IsLive(go) || !go.activeInHierarchy) return;
                if (c is MonoBehaviour mb && !mb.isDestroyed && c.gameObjectRef == go) Activate(mb);
            }
            foreach (Transform child in go.transformRef.children.ToArray())
                if (child.gameObjectRef.activeSelfValue && child.parentRef == go.transformRef && go.activeInHierarchy)
                    ActivateTree(child.gameObjectRef);
        }

        static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.isDestroyed) continue;
                if (mb.enableCalled) Disable(mb);
                mb.StopAllCoroutines();
            }
            foreach (Transform child in go.transformRef.children.ToArray())
                if (child.gameObjectRef.activeSelfValue) DeactivateTree(child.gameObjectRef);
        }

        // ---- hierarchy and scenes ----

        internal static void Reparent(Transform t, Transform newParent)
        {
            GameObject go = t.gameObjectRef;
            bool was = IsLive(go) && go.activeInHierarchy;
            if (t.parentRef == null && go.sceneData != null) RemoveRef(go.sceneData.roots, go);
            t.AttachTo(newParent, -1);
            if (newParent == null)
            {
                if (go.sceneData != null) go.sceneData.roots.Add(go);
            }
            else SetSceneOfTree(go, newParent.gameObjectRef.sceneData);
            bool now = IsLive(go) && go.activeInHierarchy;
            if (!was && now) ActivateTree(go);
            else if (was && !now) DeactivateTree(go);
        }

        static void SetSceneOfTree(GameObject go, SceneData scene)
        {
            go.sceneData = scene;
            foreach (Transform child in go.transformRef.children) SetSceneOfTree(child.gameObjectRef, scene);
        }

        // Moves a root object (and its children) to a scene; null makes it a prefab asset outside every scene.
        internal static void MoveToScene(GameObject go, SceneData scene)
        {
            bool was = IsLive(go) && go.activeInHierarchy;
            if (go.sceneData != null) RemoveRef(go.sceneData.roots, go);
            SetSceneOfTree(go, scene);
            if (scene != null) scene.roots.Add(go);
            bool now = IsLive(go) && go.activeInHierarchy;
            if (!was && now) ActivateTree(go);
            else if (was && !now) DeactivateTree(go);
        }

        internal static void PlaceClone(GameObject go, SceneData scene, bool asRoot)
        {
            SetSceneOfTree(go, scene);
            if (asRoot && scene != null) scene.roots.Add(go);
        }

        // A clone made by Instantiate joins its scene and gets Awake/OnEnable once it is complete.
        internal static void Awaken(GameObject go)
        {
            if (IsLive(go) && go.activeInHierarchy) ActivateTree(go);
        }

        // ---- frame ----

        internal static void RunPendingStarts()
        {
            while (pendingStarts.Count > 0)
            {
                MonoBehaviour[] batch = pendingStarts.ToArray();
                pendingStarts.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    mb.startQueued = false;
                    if (mb.isDestroyed || mb.startCalled || !mb.enableCalled) continue;
                    mb.startCalled = true;
                    Messages.Call(mb, "Start");
                }
            }
        }

        static void Bind(MonoBehaviour mb)
        {
            mb.messagesBound = true;
            mb.updateMessage = Messages.Bind(mb, "Update");
            mb.fixedUpdateMessage = Messages.Bind(mb, "FixedUpdate");
            mb.lateUpdateMessage = Messages.Bind(mb, "LateUpdate");
        }

        static MonoBehaviour[] Running()
        {
            if (deadBehaviours > 64)
            {
                behaviours.RemoveAll(b => b.isDestroyed);
                deadBehaviours = 0;
            }
            return behaviours.ToArray();
        }

        internal static void RunFixedUpdate()
        {
            foreach (MonoBehaviour mb in Running())
            {
                if (mb.isDestroyed || !mb.startCalled || !mb.enableCalled) continue;
                if (!mb.messagesBound) Bind(mb);
                if (mb.fixedUpdateMessage != null) Messages.Run(mb.fixedUpdateMessage);
            }
        }

        internal static void RunUpdate()
        {
            foreach (MonoBehaviour mb in Running())
            {
                if (mb.isDestroyed || !mb.startCalled || !mb.enableCalled) continue;
                if (!mb.messagesBound) Bind(mb);
                if (mb.updateMessage != null) Messages.Run(mb.updateMessage);
            }
        }

        internal static void RunLateUpdate()
        {
            foreach (MonoBehaviour mb in Running())
            {
                if (mb.isDestroyed || !mb.startCalled || !mb.enableCalled) continue;
                if (!mb.messagesBound) Bind(mb);
                if (mb.lateUpdateMessage != null) Messages.Run(mb.lateUpdateMessage);
            }
        }

        internal static void SendToAll(string message)
        {
            foreach (MonoBehaviour mb in Running())
                if (!mb.isDestroyed && mb.awakeCalled) Messages.Call(mb, message);
        }

        // ---- destruction ----

        internal static void DestroyNow(Object obj)
        {
            if (obj.isDestroyed) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t when t.gameObjectRef != null && t.gameObjectRef.transformRef == t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                case ScriptableObject so:
                    so.isDestroyed = true;
                    ScriptableObject.CallMessage(so, "OnDisable");
                    ScriptableObject.CallMessage(so, "OnDestroy");
                    Object.ForgetInstanceId(so.instanceId);
                    break;
                default:
                    obj.isDestroyed = true;
                    Object.ForgetInstanceId(obj.instanceId);
                    break;
            }
        }

        /// <summary>
        /// No RequireComponent dependency is checked before removal; Unity refuses to destroy a
        /// component that another component on the object requires and logs an error.
        /// </summary>
        static void DestroyComponent(Component c)
        {
            GameObject go = c.gameObjectRef;
            if (c is MonoBehaviour mb)
            {
                if (mb.enableCalled) Disable(mb);
                if (mb.awakeCalled) Messages.Call(mb, "OnDestroy");
                mb.StopAllCoroutines();
                Invokes.Cancel(mb, null);
                deadBehaviours++;
            }
            c.isDestroyed = true;
            if (go != null) RemoveRef(go.components, c);
            Object.ForgetInstanceId(c.instanceId);
        }

        static void CollectTree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transformRef.children) CollectTree(child.gameObjectRef, into);
        }

        static void DestroyGameObject(GameObject root)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(root, tree);
            foreach (GameObject go in tree)
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.isDestroyed && mb.enableCalled) Disable(mb);
            foreach (GameObject go in tree)
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.isDestroyed) continue;
                    if (mb.awakeCalled) Messages.Call(mb, "OnDestroy");
                    mb.StopAllCoroutines();
                    Invokes.Cancel(mb, null);
                }
            if (root.isDestroyed) return;
            Transform t = root.transformRef;
            if (t.parentRef != null) RemoveRef(t.parentRef.children, t);
            else if (root.sceneData != null) RemoveRef(root.sceneData.roots, root);
            t.parentRef = null;
            foreach (GameObject go in tree)
            {
                go.isDestroyed = true;
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour) deadBehaviours++;
                    c.isDestroyed = true;
                    Object.ForgetInstanceId(c.instanceId);
                }
                RemoveRef(gameObjects, go);
                Object.ForgetInstanceId(go.instanceId);
            }
        }

        // Unloads a scene: its objects are destroyed with OnDisable/OnDestroy.
        internal static void DestroyScene(SceneData scene)
        {
            foreach (GameObject go in scene.roots.ToArray())
                if (!go.isDestroyed && go.sceneData == scene) DestroyGameObject(go);
            scene.roots.Clear();
        }

        internal static void DestroyEverything()
        {
            foreach (GameObject go in gameObjects.ToArray())
                if (!go.isDestroyed && go.transformRef.parentRef == null) DestroyGameObject(go);
            gameObjects.Clear();
            behaviours.Clear();
            pendingStarts.Clear();
            assets.Clear();
            deadBehaviours = 0;
        }
    }
}
