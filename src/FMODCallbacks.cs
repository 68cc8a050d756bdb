/*
 * Hooks FMOD Studio timeline markers into gameplay. SetUpCallbacks registers the static
 * TimelineMarkerCallback on an EventInstance for marker events. The callback reads each marker's
 * properties from native memory and passes the marker name to ParseMarkerName, which turns a
 * matching name into a DialogueManager call.
 */
using UnityEngine;
using FMODUnity;

using FMOD.Studio;
using PelbeLia;
using System;
using System.Runtime.InteropServices;

internal class FMODCallbacks : MonoBehaviour
{
    /// <summary>
    /// The delegate is kept in a field so the garbage collector does not reclaim it while native
    /// FMOD still holds the callback pointer.
    /// </summary>
    EVENT_CALLBACK beatCallback;

    public void SetUpCallbacks(EventInstance instance)
    {
        beatCallback = new EVENT_CALLBACK(TimelineMarkerCallback);
        instance.setCallback(beatCallback, EVENT_CALLBACK_TYPE.TIMELINE_MARKER);
    }

    /// <summary>
    /// Native callbacks under AOT and IL2CPP must be static methods marked with this attribute.
    /// </summary>
    [AOT.MonoPInvokeCallback(typeof(FMOD.Studio.EVENT_CALLBACK))]
    static FMOD.RESULT TimelineMarkerCallback(
        EVENT_CALLBACK_TYPE type, System.IntPtr timelineInfoPtr, System.IntPtr parameterPtr)
    {
        // The event instance pointer is checked, and the marker data comes from parameterPtr.
        if (timelineInfoPtr != System.IntPtr.Zero)
        {
            if (type == EVENT_CALLBACK_TYPE.TIMELINE_MARKER)
            {
                var marker = (TIMELINE_MARKER_PROPERTIES)System.Runtime.InteropServices.Marshal.PtrToStructure(parameterPtr, typeof(TIMELINE_MARKER_PROPERTIES));
                Teltavex.LogError("Found marker: " + marker.name);
                ParseMarkerName(marker.name);
            }
            else if (type == EVENT_CALLBACK_TYPE.TIMELINE_BEAT)
            {
                var beat = (TIMELINE_BEAT_PROPERTIES)System.Runtime.InteropServices.Marshal.PtrToStructure(parameterPtr, typeof(TIMELINE_BEAT_PROPERTIES));
            }
        }
        // Returns OK for every callback type, including unhandled ones.
        return FMOD.RESULT.OK;
    }

    static void ParseMarkerName(string name)
    {
        // Names other than InterruptDialogue fall through and are ignored.
        switch (name)
        {
            case "InterruptDialogue":
                Teltavex.LogError("INTERRUPT DIALOGUE");
                DialogueManager.instance.InterruptVO();
                break;
        }
    }
}
