/*
 * Records the home-shell plot value, then slows time to half speed, plays the ending after three
 * real seconds, and ends slow motion 1.5 seconds later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class StartEndingCutscene : MonoBehaviour
{
    public CutsceneContent endScene;

    IEnumerator StartSceneRoutine()
    {
        GameManager.instance.SetSlowMo(0.5f);
        // Real-time waits keep these delays fixed while time scale is slowed.
        yield return new WaitForSecondsRealtime(3);
        endScene.ForcePlay();
        yield return new WaitForSecondsRealtime(1.5f);
        GameManager.instance.EndSlowMo();
    }

    public void StartScene()
    {
        AchievementThrower.SetValue("Plot_HomeShellReturned", 1);
        // Runs on the game manager, so the sequence continues if this object is disabled.
        GameManager.instance.StartCoroutine(StartSceneRoutine());
    }

}
