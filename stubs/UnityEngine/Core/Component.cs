// Stand-in for Unity's UnityEngine.Component and Behaviour: a part attached to a GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class Component : Object
    {
        internal GameObject gameObjectRef;

        public GameObject gameObject => gameObjectRef;

        public Transform transform => gameObjectRef != null ? gameObjectRef.transform : null;

        /// <summary>
        /// Compares strings only, so an undefined tag just gives false; Unity reports an error for
        /// a tag not defined in the tag manager.
        /// </summary>
        public bool CompareTag(string tag) => gameObjectRef.CompareTag(tag);

        public T GetComponent<T>() => gameObjectRef.GetComponent<T>();
        public T[] GetComponents<T>() => gameObjectRef.GetComponents<T>();
        public bool TryGetComponent<T>(out T component) => gameObjectRef.TryGetComponent(out component);
        public T GetComponentInChildren<T>() => gameObjectRef.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => gameObjectRef.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObjectRef.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObjectRef.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObjectRef.GetComponentInParent<T>(false);
        public T[] GetComponentsInParent<T>() => gameObjectRef.GetComponentsInParent<T>(false);

        public void SendMessage(string methodName) => gameObjectRef.SendMessage(methodName, null, SendMessageOptions.RequireReceiver);

        public void SendMessageUpwards(string methodName) => SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            for (Transform t = transform; t != null; t = t.parent)
                received |= Messages.Send(t.gameObject, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (this is MonoBehaviour mb) Lifecycle.EnabledChanged(mb);
                else OnEnabledChanged();
            }
        }

        internal virtual void OnEnabledChanged() { }

        public bool isActiveAndEnabled => !isDestroyed && enabledValue && gameObjectRef != null && gameObjectRef.activeInHierarchy
                                          && (!(this is MonoBehaviour mb) || mb.enableCalled);
    }
}
