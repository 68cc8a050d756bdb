/*
 * At cutscene end, fires the optional extra events and then waits for the swap to the chosen level
 * and world index.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class LoadLevelOnCutsceneEnd : CutsceneEndRoutine
{
    public Level level;
    public int worldIndex;

    public UnityEvent additionalUnityEvents;

    public override IEnumerator EndOfSceneRoutine()
    {
        if (additionalUnityEvents != null)
        {
            additionalUnityEvents.Invoke();
        }

        // The end routine finishes only after the level swap completes.
        yield return LevelDirector.SwapLevelRoutine(level, worldIndex);
    }

}
