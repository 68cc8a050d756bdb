// Stand-in for FMOD Studio's API (FMOD.Studio): event instances, buses, VCAs and global parameters keep their state; nothing is heard.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    public enum PLAYBACK_STATE
    {
        PLAYING,
        STOPPED
    }

    [Flags]
    public enum EVENT_CALLBACK_TYPE : uint
    {
        TIMELINE_MARKER = 0x00000800,
        TIMELINE_BEAT = 0x00001000
    }

    public delegate RESULT EVENT_CALLBACK(EVENT_CALLBACK_TYPE type, IntPtr _event, IntPtr parameters);

    [StructLayout(LayoutKind.Sequential)]
    public struct TIMELINE_MARKER_PROPERTIES
    {
        public StringWrapper name;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct TIMELINE_BEAT_PROPERTIES
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct PARAMETER_ID
    {
        internal uint data1;
    }

    public struct PARAMETER_DESCRIPTION
    {
        public PARAMETER_ID id;
    }

    internal sealed class EventData
    {
        public string path;
        public bool playing;
        public bool paused;
        public bool released;
        public float volume = 1f;
        public float playedTime;
        public ATTRIBUTES_3D attributes;
        public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        public EVENT_CALLBACK callback;
        public EVENT_CALLBACK_TYPE callbackMask;
    }

    internal static class StudioState
    {
        internal static readonly Dictionary<IntPtr, EventData> instances = new Dictionary<IntPtr, EventData>();
        internal static readonly Dictionary<string, float> eventLengths = new Dictionary<string, float>();
        internal static readonly Dictionary<string, float> vcaVolumes = new Dictionary<string, float>();
        internal static readonly Dictionary<string, bool> busPaused = new Dictionary<string, bool>();
        internal static readonly Dictionary<string, float> globalParameters = new Dictionary<string, float>();
        internal static readonly List<string> parameterNames = new List<string>();
        static long nextHandle;

        static StudioState()
        {
            EngineLoop.onUpdate += Update;
            EngineLoop.onReset += Clear;
        }

        internal static EventInstance Create(string path)
        {
            var handle = new IntPtr(++nextHandle);
            instances[handle] = new EventData { path = path };
            return new EventInstance(handle);
        }

        internal static PARAMETER_ID IdOf(string name)
        {
            int index = parameterNames.IndexOf(name);
            if (index < 0)
            {
                parameterNames.Add(name);
                index = parameterNames.Count - 1;
            }
            return new PARAMETER_ID { data1 = (uint)index + 1 };
        }

        static void Update()
        {
            List<EventData> finished = null;
            foreach (var data in instances.Values)
            {
                // An event ends only if its path has an entry in eventLengths; without one it
                // plays until stopped, unlike FMOD, where a non-looping timeline ends by itself.
                if (!data.playing || data.paused || !eventLengths.TryGetValue(data.path, out float length)) continue;
                data.playedTime += Time.unscaledDeltaTime;
                if (data.playedTime >= length) (finished ?? (finished = new List<EventData>())).Add(data);
            }
            if (finished == null) return;
            foreach (var data in finished) data.playing = false;
            RemoveReleased();
        }

        internal static void RemoveReleased()
        {
            var gone = new List<IntPtr>();
            foreach (var pair in instances)
                if (pair.Value.released && !pair.Value.playing) gone.Add(pair.Key);
            foreach (var handle in gone) instances.Remove(handle);
        }

        static void Clear()
        {
            instances.Clear();
            eventLengths.Clear();
            vcaVolumes.Clear();
            busPaused.Clear();
            globalParameters.Clear();
            parameterNames.Clear();
        }
    }

    public struct EventInstance
    {
        internal IntPtr handle;

        internal EventInstance(IntPtr ptr) { handle = ptr; }

        EventData Data => StudioState.instances.TryGetValue(handle, out var data) ? data : null;

        public bool isValid() => Data != null;

        public RESULT start()
        {
            var data = Data;
            if (data == null) return RESULT.ERR_INVALID_HANDLE;
            data.playing = true;
            data.playedTime = 0f;
            return RESULT.OK;
        }

        /// <summary>
        /// The stop mode is ignored and the event stops at once, whereas FMOD with ALLOWFADEOUT
        /// first lets it fade out in a stopping state.
        /// </summary>
        public RESULT stop(STOP_MODE mode)
        {
            var data = Data;
            if (data == null) return RESULT.ERR_INVALID_HANDLE;
            data.playing = false;
            if (data.released) StudioState.instances.Remove(handle);
            return RESULT.OK;
        }

        public RESULT release()
        {
            var data = Data;
            if (data == null) return RESULT.ERR_INVALID_HANDLE;
            data.released = true;
            if (!data.playing) StudioState.instances.Remove(handle);
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            var data = Data;
            state = data != null && data.playing ? PLAYBACK_STATE.PLAYING : PLAYBACK_STATE.STOPPED;
            return data == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setPaused(bool paused)
        {
            var data = Data;
            if (data == null) return RESULT.ERR_INVALID_HANDLE;
            data.paused = paused;
            return RESULT.OK;
        }

        public RESULT setVolume(float volume)
        {
            var data = Data;
            if (data == null) return RESULT.ERR_INVALID_HANDLE;
            data.volume = volume;
            return RESULT.OK;
        }

        /// <summary>
        /// Any name is accepted and stored, while FMOD returns an error for a parameter the event
        /// does not define.
        /// </summary>
        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            var data = Data;
            if (data == null) return RESULT.ERR_INVALID_HANDLE;
            data.parameters[name] = value;
            return RESULT.OK;
        }

        public RESULT getParameterByName(string name, out float value)
        {
            var data = Data;
            value = 0f;
            if (data == null) return RESULT.ERR_INVALID_HANDLE;
            data.parameters.TryGetValue(name, out value);
            return RESULT.OK;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            var data = Data;
            if (data == null) return RESULT.ERR_INVALID_HANDLE;
            data.attributes = attributes;
            return RESULT.OK;
        }

        /// <summary>
        /// The callback and mask are only stored, and nothing in this file calls them, while FMOD
        /// calls back as the timeline reaches markers and beats.
        /// </summary>
        public RESULT setCallback(EVENT_CALLBACK callback, EVENT_CALLBACK_TYPE callbackmask)
        {
            var data = Data;
            if (data == null) return RESULT.ERR_INVALID_HANDLE;
            data.callback = callback;
            data.callbackMask = callbackmask;
            return RESULT.OK;
        }
    }

    public struct System
    {
        /// <summary>
        /// Any name gets an ID, with new names appended to parameterNames, while FMOD returns an
        /// error for a global parameter it does not know.
        /// </summary>
        public RESULT getParameterDescriptionByName(string name, out PARAMETER_DESCRIPTION parameter)
        {
            parameter = new PARAMETER_DESCRIPTION { id = StudioState.IdOf(name) };
            return RESULT.OK;
        }

        public RESULT setParameterByID(PARAMETER_ID id, float value, bool ignoreseekspeed = false)
        {
            int index = (int)id.data1 - 1;
            if (index < 0 || index >= StudioState.parameterNames.Count) return RESULT.ERR_INVALID_HANDLE;
            StudioState.globalParameters[StudioState.parameterNames[index]] = value;
            return RESULT.OK;
        }

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            StudioState.globalParameters[name] = value;
            return RESULT.OK;
        }

        public RESULT getParameterByName(string name, out float value)
        {
            StudioState.globalParameters.TryGetValue(name, out value);
            return RESULT.OK;
        }

        public RESULT getParameterByName(string name, out float value, out float finalvalue)
        {
            StudioState.globalParameters.TryGetValue(name, out value);
            finalvalue = value;
            return RESULT.OK;
        }
    }

    public struct Bus
    {
        readonly string path;

        internal Bus(string path) { this.path = path; }

        /// <summary>
        /// Only a flag per path is kept, and event updates never read it, while FMOD pauses every
        /// event routed through the bus.
        /// </summary>
        public RESULT setPaused(bool paused)
        {
            if (path == null) return RESULT.ERR_INVALID_HANDLE;
            StudioState.busPaused[path] = paused;
            return RESULT.OK;
        }
    }

    public struct VCA
    {
        readonly string path;

        internal VCA(string path) { this.path = path; }

        public RESULT setVolume(float volume)
        {
            if (path == null) return RESULT.ERR_INVALID_HANDLE;
            StudioState.vcaVolumes[path] = volume;
            return RESULT.OK;
        }
    }
}
