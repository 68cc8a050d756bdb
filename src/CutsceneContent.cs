using System.Collections;
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// One cutscene: its content objects, an optional timeline and the dialogue knots (scenes) played
/// in order as cutscene dialogue. DialogueManager.PlayCutscene runs PlayCutsceneRoutine; when it
/// ends, every CutsceneEndRoutine on this object runs in turn.
/// </summary>
public class CutsceneContent : MonoBehaviour
{
    /// <summary>
    /// Every cutscene from Awake until it is destroyed, active or not.
    /// </summary>
    private static List<CutsceneContent> _currentCutscenes = new List<CutsceneContent>();
    public static IEnumerable<CutsceneContent> currentCutscenes => _currentCutscenes;

    /// <summary>
    /// The puppet standing in for the hidden player while a cutscene with one plays.
    /// </summary>
    public static Player activePlayerPuppet { get; private set; }
    public static bool hasActivePlayerPuppet => activePlayerPuppet != null;

    [BoxGroup("Content")] public GameObject content;
    [BoxGroup("Content")] public Player playerPuppet;
    [BoxGroup("Content")] public Transform cutsceneCamera;
    [BoxGroup("Content")] public Transform[] objectsToUnparent = new Transform[0];

    [BoxGroup("Scenes")] public PlayableDirector director;
    [BoxGroup("Scenes")] public string[] scenes = new string[0];

    [BoxGroup("Options")] public bool fadeOnStart;
    [BoxGroup("Options")] public bool fadeOnEnd;
    [BoxGroup("Options")] public bool preventRumble;
    [BoxGroup("Options")] public bool preventSFX;

    /// <summary>
    /// A cutscene that loads a level at its end leaves the screen to that load.
    /// </summary>
    public bool loadOnEnd => GetComponent<LoadLevelOnCutsceneEnd>() != null;

    [ShowNativeProperty] public bool allScenesOver { get; private set; }

    private bool finishing;
    private bool ended;

    private void Awake()
    {
        _currentCutscenes.Add(this);
    }

    private void OnDestroy()
    {
        _currentCutscenes.Remove(this);
        if (playerPuppet && activePlayerPuppet == playerPuppet)
        {
            activePlayerPuppet = null;
        }
    }

    public void ForcePlay()
    {
        DialogueManager.instance.PlayCutscene(this);
    }

    public void SetContentActive(bool active)
    {
        if (content)
        {
            content.SetActive(active);
        }
    }

    /// <summary>
    /// Moves the listed objects out of the content to the scene root, keeping their world pose,
    /// so they stay in the world once the content is switched off.
    /// </summary>
    public void UnParentObjects()
    {
        for (int i = 0; i < objectsToUnparent.Length; i++)
        {
            if (objectsToUnparent[i])
            {
                objectsToUnparent[i].SetParent(null, true);
            }
        }
    }

    /// <summary>
    /// The end routines are gathered first, so they still run if a level load destroys this
    /// object on the way.
    /// </summary>
    public IEnumerator PlayCutsceneRoutine()
    {
        var endRoutines = GetComponents<CutsceneEndRoutine>();
        allScenesOver = false;
        finishing = false;
        ended = false;
        GameManager.events.TriggerCutsceneStarted(this);

        if (fadeOnStart)
        {
            GUIManager.instance.Load(GUIManager.instance.blackFadeLoader, StartContent);
            yield return null;
            while (GUIManager.instance.IsLoading())
            {
                yield return null;
            }
        }
        else
        {
            StartContent();
        }

        for (int i = 0; i < scenes.Length && !finishing; i++)
        {
            DialogueManager.instance.StartCutsceneDialogue(scenes[i]);
            yield return null;
            while (!finishing && DialogueManager.instance.playingDialogue)
            {
                yield return null;
            }
        }

        while (!finishing && director && director.state == PlayState.Playing)
        {
            yield return null;
        }

        if (!finishing)
        {
            if (fadeOnEnd)
            {
                FadeAndFinish();
            }
            else
            {
                EndContent();
            }
        }

        while (!ended)
        {
            yield return null;
        }

        for (int i = 0; i < endRoutines.Length; i++)
        {
            if (endRoutines[i])
            {
                yield return endRoutines[i].EndOfSceneRoutine();
            }
        }

        allScenesOver = true;
    }

    /// <summary>
    /// Ends the cutscene behind a black fade. Later calls while it is ending do nothing.
    /// </summary>
    public void FadeAndFinish()
    {
        if (finishing)
        {
            return;
        }
        finishing = true;
        GUIManager.instance.Load(GUIManager.instance.blackFadeLoader, EndContent);
    }

    /// <summary>
    /// Called while the screen is already black. A cutscene that fades at its end still fades, so
    /// that fade lifts the blackout; otherwise the content ends at once.
    /// </summary>
    public void Skip()
    {
        if (fadeOnEnd)
        {
            FadeAndFinish();
        }
        else
        {
            finishing = true;
            EndContent();
        }
    }

    private void StartContent()
    {
        SetContentActive(true);
        GUIManager.instance.cutsceneMode = true;
        if (playerPuppet)
        {
            activePlayerPuppet = playerPuppet;
            Player.singlePlayer.gameObject.SetActive(false);
        }
        if (director)
        {
            director.Play();
        }
        if (cutsceneCamera)
        {
            CameraController.instance.StartCutscene(cutsceneCamera, 0);
        }
    }

    /// <summary>
    /// Runs once per play, however the cutscene ends.
    /// </summary>
    private void EndContent()
    {
        if (ended)
        {
            return;
        }
        finishing = true;
        ended = true;

        if (playerPuppet && activePlayerPuppet == playerPuppet)
        {
            activePlayerPuppet = null;
            Player.singlePlayer.gameObject.SetActive(true);
        }
        UnParentObjects();
        SetContentActive(false);
        GUIManager.instance.cutsceneMode = false;
        if (cutsceneCamera)
        {
            CameraController.instance.StopCutscene(0);
        }
        GameManager.events.TriggerCutsceneEnded(this);
    }
}
