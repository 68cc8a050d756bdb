/*
 * Queues a level swap to PinBarge for when the next dialogue ends. StartScene subscribes SwapLevel
 * and, if no scene is playing, starts the slurry boat chatter; SwapLevel fades, loads and
 * unsubscribes.
 */
using UnityEngine;
using PelbeLia;

public class StartSlurryScene : MonoBehaviour
{
    /// <summary>
    /// Static, so across all instances only one swap can be queued until SwapLevel clears it.
    /// </summary>
    static bool levelSwapSubscribed;

    protected static void SwapLevel()
    {
        Teltavex.LogError("Swapping to slurry.");
        GUIManager.instance.Load(GUIManager.instance.blackFadeLoaderText, LevelDirector.SwapLevelRoutine(Level.PinBarge));
        GameManager.events.OnDialogueEnded -= SwapLevel;
        levelSwapSubscribed = false;
    }

    public void StartScene()
    {
        if (!levelSwapSubscribed)
        {
            levelSwapSubscribed = true;
            
            Teltavex.LogError("Queueing slurry level swap.");
            GameManager.events.OnDialogueEnded += SwapLevel;
            if (!DialogueManager.instance.playingScene) GUIManager.instance.Load(StartDialogue);
        }
    }

    private void StartDialogue()
    {
            DialogueManager.instance.StartChatter("Slurry_boat_cutscene");
    }
}
