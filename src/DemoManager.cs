/*
 * Runs the demo's narration and respawn flow. Dialogue snippets are queued by index into a list,
 * and one coroutine started in Awake plays them in order through FMOD, showing each subtitle and
 * waiting for the event to stop. The static fields respawnPoint, playedIntro and playedClips
 * survive scene reloads, and RestartDemo clears only the first two. Start may play the intro
 * cutscene and queue snippets 0 to 2, and PlaySnippet hands control back when the clip
 * David_Demo_3 plays. A player death stops the audio, then plays the death clip a second later if
 * health is still zero or less.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using NaughtyAttributes;
using FMOD.Studio;
using DG.Tweening;

[System.Serializable]
public class DemoDialogueSnippet
{
    public string subtitle;
    public string clip;
}

public class DemoManager : MonoBehaviour
{
    public bool playDavid = true;
    public bool skipIntro;
    public DemoDialogueSnippet[] dialogueSnippets;

    /// <summary>
    /// Set in Awake; DemoTrigger and EndDemoRoutine reach the manager through it.
    /// </summary>
    public static DemoManager instance;
    /// <summary>
    /// restarting lets us load a saved position
    /// </summary>
    [HideInInspector]
    public static Vector3 respawnPoint;
    /// <summary>
    /// Next child checkpoint the L dev key teleports to; it wraps to 0 after the last one.
    /// </summary>
    private int currentRespawnIndex;

    public int deathClipIndex;

    [SerializeField]
    List<DemoDialogueSnippet> queuedSnippets = new List<DemoDialogueSnippet>();
    /// <summary>
    /// Static, so indices stay marked as played across scene reloads and later unforced requests
    /// for them are ignored.
    /// </summary>
    static List<int> playedClips = new List<int>();

    private EventInstance currentDavidInstance;
    private Coroutine currentSnippetsRoutine;

    /// <summary>
    /// Filled in Awake from child Checkpoint components, in hierarchy order.
    /// </summary>
    Checkpoint[] respawns = new Checkpoint[0];

    [Required]
    public Animator introAnimation;
    public Transform introAnimationCam;

    /// <summary>
    /// Static, so the intro plays once until RestartDemo clears it.
    /// </summary>
    static bool playedIntro;

    void Awake()
    {
        instance = this;
        // Started once here; the routine waits two seconds, then polls the queue every frame.
        currentSnippetsRoutine = StartCoroutine(PlaySnippetsRoutine());
        GameManager.events.OnPlayerDied += PlayerDied;
        respawns = GetComponentsInChildren<Checkpoint>();
    }

    IEnumerator Start()
    {
        GUIManager.instance.DisplaySubtitle("");
        // Vector3.zero means no checkpoint was reached, so a checkpoint at the world origin is
        // treated as none.
        if (respawnPoint != Vector3.zero)
        {
            Player.singlePlayer.transform.position = respawnPoint;
        }
        CrabFile.current.inventoryData.wallet.SetCurrency(InventoryData.CURRENCY.UmamiCrystals, 0);
        // The intro needs playDavid set, skipIntro clear and no earlier intro; it hides the HUD
        // and locks controls until PlaySnippet plays the clip David_Demo_3.
        if (playDavid && !skipIntro && !playedIntro)
        {
            GUIManager.instance.EnableHUD(false);
            Player.singlePlayer.blockControls = true;
            playedIntro = true;
            CameraController.instance.StartCutscene(introAnimationCam, 0.6f, true, Ease.InOutCubic, true);
            introAnimation.Play("Intro");
            yield return new WaitForSeconds(3f);
            // Forced, so these three queue even if their indices are already in playedClips from
            // an earlier run.
            QueueDialogueSnippet(0, true);
            QueueDialogueSnippet(1, true);
            QueueDialogueSnippet(2, true);
        }
        else
        {
            GUIManager.instance.EnableHUD(true);
            introAnimationCam.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (GameManager.DevKeyDown(KeyCode.L))
        {
            // Teleports first, then advances; with 3 checkpoints, repeated presses visit 0, 1, 2,
            // 0.
            respawns[currentRespawnIndex].SetPlayerToCheckpoint();
            currentRespawnIndex++;
            if (currentRespawnIndex >= respawns.Length)
            {
                currentRespawnIndex = 0;
            }
        }
    }

    void PlayerDied()
    {
        StartCoroutine(PlayerDiedRoutine());
    }

    IEnumerator PlayerDiedRoutine()
    {
        StopAllAudio();
        yield return new WaitForSeconds(1f);
        // The clip is skipped if health rose above zero during the one-second wait.
        if(Player.singlePlayer.health <= 0f)
        PlaySnippet(dialogueSnippets[deathClipIndex]);
    }

    /// <summary>
    /// Unless forced, an index already played is ignored; an out-of-range or null entry is dropped
    /// and not marked played, and a forced index is added to playedClips again.
    /// </summary>
    public void QueueDialogueSnippet(int index, bool force = false)
    {
        if (playedClips.Contains(index) && !force)
        {
            return;
        }
        if (dialogueSnippets.Length > index && dialogueSnippets[index] != null)
        {
            queuedSnippets.Add(dialogueSnippets[index]);
            playedClips.Add(index);
        }
    }

    void StopAllAudio()
    {
        // Besides the current FMOD event, the snippet coroutine and the queue are cleared, so
        // nothing queued before the death plays.
        currentDavidInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        if (currentSnippetsRoutine != null)
        {
            StopCoroutine(currentSnippetsRoutine);
        }
        queuedSnippets.Clear();
    }

    void PlaySnippet(DemoDialogueSnippet snippet)
    {
        currentDavidInstance = AudioManager.PlayOneShotSource(snippet.clip);
        GUIManager.instance.DisplaySubtitle(snippet.subtitle);
        // This clip ends the intro lockout from Start, restoring HUD, controls and the gameplay
        // camera.
        if (snippet.clip == "David_Demo_3")
        {
            GUIManager.instance.EnableHUD(true);
            Player.singlePlayer.blockControls = false;
            introAnimationCam.gameObject.SetActive(false);
            CameraController.instance.StopCutscene(0.6f, Ease.InOutCubic);
        }
    }

    IEnumerator PlaySnippetsRoutine()
    {
        yield return new WaitForSeconds(2f);
        while (true)
        {
            yield return null;
            if (queuedSnippets.Count > 0)
            {
                // With playDavid off, queued snippets are still removed, one per second, without
                // playing.
                if (playDavid)
                {
                    PlaySnippet(queuedSnippets[0]);
                    while (true)
                    {
                        yield return null;
                        currentDavidInstance.getPlaybackState(out PLAYBACK_STATE pbs);
                        // Waits until FMOD reports STOPPED; in the editor the K dev key skips
                        // ahead.
                        if (pbs == PLAYBACK_STATE.STOPPED || (GameManager.DevKeyDown(KeyCode.K) && Application.isEditor))
                        {
                            break;
                        }
                        // With this second yield the state is polled every other frame.
                        yield return null;
                    }
                }
                queuedSnippets.RemoveAt(0);
                // One-second gap between snippets; the subtitle is cleared only if the queue is
                // empty after the gap.
                yield return new WaitForSeconds(1f);
                if (queuedSnippets.Count == 0)
                {
                    GUIManager.instance.DisplaySubtitle("");
                }
            }
        }
    }

    /// <summary>
    /// Clearing these before the reload lets the player start at the scene's own position and see
    /// the intro again; playedClips is kept.
    /// </summary>
    public static void RestartDemo()
    {
        respawnPoint = Vector3.zero;
        playedIntro = false;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void EndDemo()
    {
        StartCoroutine(EndDemoRoutine());
    }

    IEnumerator EndDemoRoutine()
    {
        yield return new WaitForSeconds(3f);
        // Not forced, so index 13 plays only if it has never been queued.
        instance.QueueDialogueSnippet(13);
        introAnimation.Play("Outro");
        yield return new WaitForSeconds(8f);
        // After the outro it waits with no time limit for R to restart or Q to quit.
        while (true)
        {
            if (GameManager.DevKeyDown(KeyCode.R))
            {
                RestartDemo();
                yield break;
            }
            if (GameManager.DevKeyDown(KeyCode.Q))
            {
                Application.Quit();
                yield break;
            }
            yield return null;
        }
    }
}
