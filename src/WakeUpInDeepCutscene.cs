/*
 * Plays the deep wake-up intro once: after a scene load it skips if NemmaSavedKril is unlocked.
 * Otherwise, if SawDeepIntroScene is unset, it forces a save and runs a coroutine that breaks the
 * shell, stops focus and rolling, waits two frames, starts the chatter and marks the scene seen.
 */
using System.Collections;
using UnityEngine;
using NaughtyAttributes;

public class WakeUpInDeepCutscene : MonoBehaviour
{
    public string dialogueIndex;
    bool playingScene;

    private void Awake()
    {
		playingScene = false;
        // Subscribed in Awake and removed in OnDestroy so the event never calls into a destroyed
        // component.
        GameManager.events.OnSceneLoadingComplete += OnSceneLoaded;
    }
    private void OnDestroy()
    {
        GameManager.events.OnSceneLoadingComplete -= OnSceneLoaded;
    }

    [Button("Play")]
    void OnSceneLoaded()
    {
        //skip scene if player has already completed the game
        if (CrabFile.current.progressData[ProgressData.TheUnfathomProgress.NemmaSavedKril].unlocked == true) return;

		// playingScene is never reset, so this component reacts to at most one load, including a
		// press of the Play button.
		if (!playingScene)
		{
			playingScene = true;
			if (!GameManager.instance.activeCrabfile.progressData[ProgressData.TheUnfathomProgress.SawDeepIntroScene].unlocked)
			{
				// Force a save so that for the rest of the game you're loading into a save point
				GameManager.instance.ForceSave(true);
				
				StartCoroutine(OnSceneLoadedRoutine());
			}
		}
	}

    IEnumerator OnSceneLoadedRoutine()
	{
        if (Player.singlePlayer.HasEquippedShell)
            Player.singlePlayer.equippedShell.TakeDamage(99999);

        Player.singlePlayer.StopFocus();
		Player.singlePlayer.StopRolling();
		Player.singlePlayer.depressed = true;
		// The two yields delay the chatter by two frames after the player's state changes.
		yield return null;
        yield return null;

		DialogueManager.instance.StartChatter(dialogueIndex, null);

		GameManager.instance.activeCrabfile.progressData[ProgressData.TheUnfathomProgress.SawDeepIntroScene].unlocked = true;
	}
}
