/*
 * At cutscene end, invokes the assigned UnityEvent if there is one and finishes in the same step.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class TriggerOnCutsceneEnd : CutsceneEndRoutine
{
    public UnityEvent unityEvent;

    public override IEnumerator EndOfSceneRoutine()
    {
        if (unityEvent != null)
        {
            unityEvent.Invoke();
        }
        yield break;
    }
}
