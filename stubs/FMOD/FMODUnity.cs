// Stand-in for FMOD's Unity integration (FMODUnity.RuntimeManager, RuntimeUtils, EventReference, StudioEventEmitter): no sound is played.
using System;
using System.Collections.Generic;
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    public static class RuntimeManager
    {
        public static FMOD.Studio.System StudioSystem => new FMOD.Studio.System();

        public static EventInstance CreateInstance(string path) => StudioState.Create(path);

        public static void PlayOneShot(string path, Vector3 position)
        {
            var instance = CreateInstance(path);
            instance.set3DAttributes(RuntimeUtils.To3DAttributes(position));
            instance.start();
            instance.release();
        }

        /// <summary>
        /// The position is set once here, while FMOD's version attaches the instance to the object
        /// so the sound follows it as it plays.
        /// </summary>
        public static void PlayOneShotAttached(string path, GameObject gameObject)
        {
            var instance = CreateInstance(path);
            instance.set3DAttributes(RuntimeUtils.To3DAttributes(gameObject.transform.position));
            instance.start();
            instance.release();
        }

        /// <summary>
        /// Any path gives a bus here, while FMOD's RuntimeManager throws when no bus has that path.
        /// </summary>
        public static Bus GetBus(string path) => new Bus(path);

        public static VCA GetVCA(string path) => new VCA(path);
    }

    public static class RuntimeUtils
    {
        public static ATTRIBUTES_3D To3DAttributes(Vector3 position)
        {
            return new ATTRIBUTES_3D { position = new VECTOR { x = position.x, y = position.y, z = position.z } };
        }
    }

    [Serializable]
    public struct EventReference
    {
        public string Path;
    }

    public class StudioEventEmitter : MonoBehaviour
    {
        public EventReference EventReference;
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        EventInstance instance;

        public EventInstance EventInstance => instance;

        public void Play()
        {
            if (!instance.isValid()) instance = RuntimeManager.CreateInstance(EventReference.Path);
            foreach (var pair in parameters) instance.setParameterByName(pair.Key, pair.Value);
            instance.set3DAttributes(RuntimeUtils.To3DAttributes(transform.position));
            instance.start();
        }

        public void Stop()
        {
            if (!instance.isValid()) return;
            instance.stop(STOP_MODE.ALLOWFADEOUT);
            instance.release();
            instance = default;
        }

        public void SetParameter(string name, float value, bool ignoreseekspeed = false)
        {
            parameters[name] = value;
            if (instance.isValid()) instance.setParameterByName(name, value, ignoreseekspeed);
        }

        void OnDestroy() => Stop();
    }
}
