/*
 * A shopkeeper prawn that also runs a story beat. Once every prerequisite shop scene has been
 * visited, TestPhase, hooked to dialogue-ended events, queues one routine. That routine waits for
 * a quiet moment, sets VisitedAllShops and fades to black before playing a follow-up chatter. The
 * next interaction then plays the trash-day dialogue and cutscene instead of the shop, and later
 * interactions open the shop with its own music.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using NaughtyAttributes;
using PelbeLia;
using FMODUnity;
using UnityEngine.Serialization;

public class NPC_Prawnathan : NPC_Shopkeeper
{
    /// <summary>
    /// When set, Interact falls straight back to the base NPC behaviour.
    /// </summary>
    public bool nonShopkeepVariant;
    
    [Required]
    public MenuWindow menuPrefab;
    [Required]
    public CutsceneContent trashDayCutscene;
    /// <summary>
    /// Story path strings; each must have a visit count above zero for SeenOtherShops to pass.
    /// </summary>
    public List<string> prerequisiteShopScenes;
    /// <summary>
    /// Stops TestPhase from starting the phase routine more than once.
    /// </summary>
    private bool nextPhaseQueued;

    /// <summary>
    /// Only with a trash-day cutscene does it subscribe TestPhase, which is removed only in
    /// OnDestroy. If the other shops are seen and either the open ocean was entered or the
    /// garbage-day scene is unseen, it is detached to the scene root and activated.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        if (trashDayCutscene)
        {
            GameManager.events.OnDialogueEnded += TestPhase;
            if (SeenOtherShops())
            {
                if (CrabFile.current.progressData[ProgressData.OpenOceanProgress.EnteredOpenOcean].unlocked ||
                !CrabFile.current.progressData[ProgressData.NewCarciniaProgress.SeenGarbageDayScene].unlocked)
                {
                    transform.SetParent(null);
                    gameObject.SetActive(true);
                }
            }
        }

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (trashDayCutscene)
        {
            GameManager.events.OnDialogueEnded -= TestPhase;
        }
    }

    /// <summary>
    /// Returns true at once when VisitedAllShops is set. Otherwise it stops at the first path with
    /// zero visits and returns false, logging every path it checks. An empty list returns true.
    /// </summary>
    private bool SeenOtherShops()
    {
        if (CrabFile.current.progressData[ProgressData.NewCarciniaProgress.VisitedAllShops].unlocked)
        {
            return true;
        }
        for (int i = 0; i < prerequisiteShopScenes.Count; i++)
        {
            if (DialogueManager.story.state.VisitCountAtPathString(prerequisiteShopScenes[i]) == 0)
            {
                Teltavex.LogError("Haven't seen: " + prerequisiteShopScenes[i]);
                return false;
            }
            else
            {
                Teltavex.LogError("HAVE seen: " + prerequisiteShopScenes[i]);
            }
        }
        return true;
    }

    void TestPhase()
    {
        if (!nextPhaseQueued && !CrabFile.current.progressData[ProgressData.NewCarciniaProgress.VisitedAllShops].unlocked && SeenOtherShops())
        {
            nextPhaseQueued = true;
            GameManager.instance.StartCoroutine(NextPhaseRoutine());
        }
    }

    [ContextMenu("Debug Cutscene")]
    void DebugCutscene()
    {
        GameManager.instance.StartCoroutine(NextPhaseRoutine());
    }

    /// <summary>
    /// Waits until no scene or window is running, the game is unpaused and player input is on, then
    /// one more frame. Setting VisitedAllShops before the fade makes later TestPhase calls do
    /// nothing.
    /// </summary>
    IEnumerator NextPhaseRoutine()
    {
        while (DialogueManager.instance.playingScene || GUIManager.instance.windowOpen || GameManager.instance.IsPaused() || !Player.singlePlayer.inputEnabled)
        {
            yield return null;
        }

        yield return null;
        CrabFile.current.progressData[ProgressData.NewCarciniaProgress.VisitedAllShops].unlocked = true;
        GUIManager.instance.Load(GUIManager.instance.blackFadeLoader, TriggerNextPhase);
    }

    void TriggerNextPhase()
    {
        // Raising a progress check lets listeners such as NPC.ProgressCheck update before the
        // follow-up chatter starts.
        GameManager.events.CheckProgress();
        DialogueManager.instance.StartChatter("PrawnShop_SeenAllShops");
    }

    protected override void Start()
    {
        base.Start();
    }

    public void OpenMenu()
    {
        GUIManager.instance.SpawnWindow(menuPrefab);
    }

    public override void Interact()
    {
        if (nonShopkeepVariant)
        {
            base.Interact();
            return;
        }
        Vector3 direction = Util.ZeroY((Player.singlePlayer.transform.position - transform.position));
        if (facePlayerOnInteract)
            lookVector = direction;
        Player.singlePlayer.SnapLook(-direction);
        // The trash-day branch is taken only between setting VisitedAllShops and seeing the
        // garbage-day scene.
        if (CrabFile.current.progressData[ProgressData.NewCarciniaProgress.VisitedAllShops].unlocked && !CrabFile.current.progressData[ProgressData.NewCarciniaProgress.SeenGarbageDayScene].unlocked)
        {

            StartCoroutine(TrashDayRoutine());
        }
        else
        {
            StartCoroutine(OpenShopRoutine());
        }
    }

    IEnumerator TrashDayRoutine()
    {
        GUIManager.instance.dialogue.StartChatter("PrawnShop_ThatsMyShell", this);
        // One frame passes before playingDialogue is polled.
        yield return null;
        while (DialogueManager.instance.playingDialogue)
        {
            yield return null;
        }

        CrabFile.current.progressData[ProgressData.NewCarciniaProgress.LeftCitySincePlacingMap].unlocked = false;

        DialogueManager.instance.PlayCutscene(trashDayCutscene);
        yield return null;
        // Marked one frame after the cutscene starts, so later interactions go to the shop
        // routine.
        CrabFile.current.progressData[ProgressData.NewCarciniaProgress.SeenGarbageDayScene].unlocked = true;
        while (DialogueManager.instance.playingScene)
        {
            yield return null;
        }
    }

    IEnumerator OpenShopRoutine()
    {
        GUIManager.instance.dialogue.StartChatter(dialogueIndex, this);
        AudioManager.StartSecondaryMusic("Music/ShopMusic/Music_PrawnShop");
        while (DialogueManager.instance.playingDialogue)
            yield return null;
        OpenMenu();
        while (GUIManager.instance.windowOpen)
            yield return null;

        AudioManager.StopSecondaryMusic();
    }
}
