/*
 * Reacts when the Shell on this GameObject is equipped. On the first shell it plays chatter, then
 * the block tutorial, and may spawn a cutscene trigger at the player. In demo mode it can also
 * show the shell-ability tutorial. A static flag shared by all instances stops the cutscene
 * repeating until the player dies or returns to title. Event handlers are subscribed only while
 * the component is enabled.
 */
using UnityEngine;

public class FirstShell : MonoBehaviour
{
    [HideInInspector]
    public Shell shell;
    /// <summary>
    /// Static, so one value covers every FirstShell; ResetCutscene clears it.
    /// </summary>
    private static bool playedCutscene;
    public CutsceneTrigger cutsceneTrigger;
    public CutsceneContent cutsceneContent;

    public bool skipDialogue;

    private void OnEnable()
    {
        GameManager.events.OnShellEquipped += TestShellEquipped;
        GameManager.events.OnPlayerDied += ResetCutscene;
        GameManager.events.OnReturnToTitle += ResetCutscene;
    }
    private void OnDisable()
    {
        GameManager.events.OnShellEquipped -= TestShellEquipped;
        GameManager.events.OnPlayerDied -= ResetCutscene;
        GameManager.events.OnReturnToTitle -= ResetCutscene;
    }

    private void ResetCutscene()
    {
        playedCutscene = false;
    }
    private void TestShellEquipped(Shell s)
    {
        if (!shell)
            shell = GetComponent<Shell>();

        if (shell == s)
        {
            if (DebugSettings.settings.debugBuildSettings.demoModeActive)
            {
                // In demo mode, equipping any non-gun shell in TheExpiredGrove may show the
                // shell-ability tutorial.
                if(CrabFile.current.locationData.currentLevel == Level.TheExpiredGrove && shell is not ShellGun)
                {
                    PlayShellSpellTutorial();
                }
            }
           
            // The && binds tighter than ||. The block runs if the first shell was never obtained,
            // or if the cutscene has not played since the last reset and Nephro is undefeated.
            if (!CrabFile.current.progressData[ProgressData.ShallowsProgress.GotFirstShell].unlocked || 
                !playedCutscene && !CrabFile.current.progressData[ProgressData.ShallowsProgress.NephroDefeated].unlocked)
            {
                // Dialogue and the block tutorial happen only the first time, and only for a
                // non-gun shell.
                if(!CrabFile.current.progressData[ProgressData.ShallowsProgress.GotFirstShell].unlocked && shell is not ShellGun)
                {
                    if (!skipDialogue && !DebugSettings.settings.debugBuildSettings.demoModeActive)
                    {
                        DialogueManager.instance.StartChatter("FirstShell");
                        // The tutorial waits for the chatter to end. PlayBlockTutorial
                        // unsubscribes itself, so it fires only once.
                        GameManager.events.OnDialogueEnded += PlayBlockTutorial;
                    }
                    else
                    {
                        PlayBlockTutorial();
                    }
                }

                if (cutsceneTrigger)
                {
                    Instantiate(cutsceneTrigger, Player.singlePlayer.transform.position, Quaternion.identity).SetContent(cutsceneContent);
                }

                // This is set after the check above, so that check still sees the value from
                // before this equip.
                CrabFile.current.progressData[ProgressData.ShallowsProgress.GotFirstShell].unlocked = true;
                playedCutscene = true;
            }
        }
    }

    private void PlayBlockTutorial()
    {
        TutorialPopup.ActivatePopUp(TutorialCollection.Tutorials.Block, 0.1f);
        GameManager.events.OnDialogueEnded -= PlayBlockTutorial;
    }
    private void PlayShellSpellTutorial()
    {
        // The popup shows only while this progress flag is unset, and the flag is then set, so it
        // appears at most once per save.
        if(!CrabFile.current.progressData[ProgressData.ShallowsProgress.KilledMoonCavesGhostCrab].unlocked)
            TutorialPopup.ActivatePopUp(TutorialCollection.Tutorials.ShellAbility, 0.1f);
        CrabFile.current.progressData[ProgressData.ShallowsProgress.KilledMoonCavesGhostCrab].unlocked = true;

    }
}
