// Stand-in for Unity's UnityEngine.MonoBehaviour: the script base class with coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awakeCalled;
        internal bool enableCalled;
        internal bool startCalled;
        internal bool startQueued;
        internal readonly List<Coroutine> runningCoroutines = new List<Coroutine>();
        internal Action updateMessage;
        internal Action fixedUpdateMessage;
        internal Action lateUpdateMessage;
        internal bool messagesBound;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (isDestroyed) return null;
            if (gameObjectRef == null || gameObjectRef.sceneData == null || !gameObjectRef.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            if (routine.owner == this) Coroutines.Stop(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) return;
            foreach (Coroutine c in runningCoroutines.ToArray())
                if (c.routine == routine) Coroutines.Stop(c);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in runningCoroutines.ToArray()) Coroutines.Stop(c);
        }

        public void Invoke(string methodName, float time) => Invokes.Add(this, methodName, time);

        public void CancelInvoke() => Invokes.Cancel(this, null);

        public static void print(object message) => Debug.Log(message);
    }
}
