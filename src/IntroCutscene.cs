/*
 * Drives the opening sequence while the loan-shark sequence is unfinished. At Start it blocks
 * jumping, healing and dropping the shell, spawns the starting shell and resets the location to
 * the start. When scene loading first completes, it either plays the intro cutscene or, if that
 * was already seen, unparents the second cutscene's objects. After the intro cutscene it marks it
 * seen, starts a play session, saves and shows the camera and movement tutorials.
 */
using NaughtyAttributes;
using System.Collections;
using UnityEngine;

public class IntroCutscene : MonoBehaviour
{
    public Shell shellPrefab;
    [Required]
    public CutsceneContent cutscene;
    [Required]
    public CutsceneContent cutscene2;
    /// <summary>
    /// Makes OnSceneLoaded act once per instance, even if loading completes again.
    /// </summary>
    bool playingScene;

    void Start()
    {
        playingScene = false;

        GameManager.events.OnSceneLoadingComplete += OnSceneLoaded;     

        if(!GameManager.instance.activeCrabfile.progressData[ProgressData.ShallowsProgress.FinishedLoanSharkSequence].unlocked)
        {
            SetLoanSharkSequenceValues();
        }
    }

    /// <summary>
    /// Also runs when the coroutine destroys this component, so the handler is removed before the
    /// event can fire again.
    /// </summary>
    private void OnDestroy()
    {
        GameManager.events.OnSceneLoadingComplete -= OnSceneLoaded;
    }

    [ContextMenu("Force play scene")]
    void OnSceneLoaded()
    {
        if (!playingScene)
        {
            playingScene = true;
            if (!GameManager.instance.activeCrabfile.progressData[ProgressData.ShallowsProgress.FinishedLoanSharkSequence].unlocked)
            {
                if (!GameManager.instance.activeCrabfile.progressData[ProgressData.ShallowsProgress.SawIntroCutscene].unlocked)
                {
                    StartCoroutine(IntroCutsceneRoutine());
                }
                else
                {
                    cutscene2.UnParentObjects();
                }

                CrabFile.current.locationData.SetLocationToStart();
            }
        }
    }

    void SetLoanSharkSequenceValues()
    {
        Player.singlePlayer.jumpBlocked = true;
        Player.singlePlayer.healBlocked = true;
        Player.singlePlayer.dropShellBlocked = true;
        GUIManager.instance.HUD.UpdateDrinkText();
        Player.singlePlayer.SpawnShell(shellPrefab);
        CrabFile.current.locationData.SetLocationToStart();
    }

    IEnumerator IntroCutsceneRoutine()
    {
        cutscene.ForcePlay();
        // One frame passes before playingCutscene is polled, so the wait does not end before the
        // cutscene has begun.
        yield return null;
        while (DialogueManager.instance.playingCutscene)
        {
            yield return null;
        }
        yield return null;
        while (GUIManager.instance.IsLoading(false))
        {
            yield return null;
        }
        yield return new WaitForSeconds(1.5f);
        // Set only after the cutscene, any loading screen and a further 1.5 seconds, and saved
        // right after by ForceSave.
        GameManager.instance.activeCrabfile.progressData[ProgressData.ShallowsProgress.SawIntroCutscene].unlocked = true;
        GameManager.instance.StartNewPlaySession(false);
        GameManager.instance.ForceSave(false);

        GUIManager.instance.HUD.SpawnTutorialSidePrompt(TutorialCollection.Tutorials.Camera);
        GUIManager.instance.HUD.SpawnTutorialSidePrompt(TutorialCollection.Tutorials.Movement);

        // Removes only this component, not its GameObject.
        Destroy(this);
    }
}
