/*
 * Starts a cutscene or dialogue when the player enters the trigger, or stays in it when
 * checkConstantly is set. A CutsceneContent, assigned or found on this object, is played through
 * the dialogue manager; otherwise dialogueIndex starts chatter or fight banter, optionally after a
 * black fade. After firing, this object's colliders are switched off, and reActivateOnDialogueEnd
 * switches them back on when the next dialogue ends. If destroyIfSeen is set and the dialogue path
 * was already visited, the target object is destroyed instead, at Start and on contact.
 */
using UnityEngine;
using FMODUnity;
using NaughtyAttributes;

public class CutsceneTrigger : MonoBehaviour
{
    public enum DIALOGUETYPE { Chatter, RealTimeBanter, }

    /// <summary>
    /// Hidden when content is set, because content takes precedence over dialogueIndex when
    /// triggering.
    /// </summary>
    [HideIf("hasContent")] public DIALOGUETYPE dialogueType;
    [HideIf("hasContent")] public bool fadeOnStart;
    public string dialogueIndex;
    public CutsceneContent content;

    public bool checkProgressOnTrigger;
    public bool preventTriggerIfPlayerControlsInactive;
    [ShowIf("destroyIfSeen")]
    public GameObject objectToDestroy;
    public bool destroyIfSeen = true;

    public bool setProgressBoolTrue;
    [ShowIf("setProgressBoolTrue")]
    public ProgressReaderBase.ChoiceEnum progressChoice;

    public bool reActivateOnDialogueEnd;

    /// <summary>
    /// Parent at first enable, kept after detaching so ParentInactive can follow its active state.
    /// </summary>
    Transform parent;
    public bool checkConstantly;

    public bool hasContent => content != null;

    private void OnEnable()
    {
        if (!content) content = GetComponent<CutsceneContent>();
        if (content)
        {
            // Recorded only once, so re-enabling after the detach does not overwrite it with null.
            if (!parent) parent = transform.parent;
            // Detached so it survives its parent being disabled; OnTriggerEnter follows the parent's
            // active state instead.
            if (transform.parent) transform.SetParent(null, true);

        }
    }

    void ReActivate()
    {
        SetTriggersEnabled(true);
        // Unsubscribes itself, so only the first dialogue that ends turns the colliders back on.
        GameManager.events.OnDialogueEnded -= ReActivate;
    }

    private bool ParentInactive()
    {
        // With no parent recorded this is false, so unparented triggers are never blocked here.
        return parent && !parent.gameObject.activeInHierarchy;
    }

    private bool TryDestroyIfSeen()
    {
        // A visit count above zero means the path has been played. With no objectToDestroy, the
        // trigger's own object is destroyed.
        if (destroyIfSeen && !string.IsNullOrEmpty(dialogueIndex) &&
            DialogueManager.story.state.VisitCountAtPathString(dialogueIndex) > 0)
        {
            Destroy(objectToDestroy ? objectToDestroy : gameObject);
            return true;
        }

        return false;
    }

    void Start()
    {
        TryDestroyIfSeen();
    }

    public void SetContent(CutsceneContent c)
    {
        content = c;
    }

    void OnTriggerStay(Collider coll)
    {
        // Routed through OnTriggerEnter so that all of its checks apply to stays as well.
        if (checkConstantly) OnTriggerEnter(coll);
    }

    private void OnTriggerEnter(Collider coll)
    {
        // These checks are needed because OnTriggerStay forwards here, and the detached object
        // does not inherit its parent's inactive state.
        if (!enabled) return;
        if (!gameObject.activeInHierarchy) return;
        if (ParentInactive()) return;

        if (GUIManager.instance.loading) return;
        if (preventTriggerIfPlayerControlsInactive && !Player.singlePlayer.inputEnabled) return;

        if (DebugSettings.settings.noClipActive) return;

        // Only the player's colliders start a scene.
        if (!Entity.DoesColliderMapToEntity(coll, Player.singlePlayer)) return;

        if (TryDestroyIfSeen()) return;

        Player.singlePlayer.StopRolling();
        Player.singlePlayer.StopBlocking(false, true);
        // Horizontal speed is zeroed while vertical speed is kept, so a falling player keeps
        // falling.
        Player.singlePlayer.velocity = new Vector3(0, Player.singlePlayer.velocity.y, 0);

        // If a scene is already playing, nothing below runs and the colliders stay on, so a later
        // contact can still fire.
        if (!DialogueManager.instance.playingScene)
        {
            if (!content) content = GetComponent<CutsceneContent>();
            if (content)
            {
                DialogueManager.instance.PlayCutscene(content);
                if (reActivateOnDialogueEnd)
                    GameManager.events.OnDialogueEnded += ReActivate;
            }
            else if (!string.IsNullOrEmpty(dialogueIndex))
            {
                if (fadeOnStart)
                {
                    // StartDialogue is passed to the loader as a callback instead of being called
                    // here.
                    GUIManager.instance.Load(GUIManager.instance.blackFadeLoader, StartDialogue, false);
                }
                else
                {
                    StartDialogue();
                }

                if (reActivateOnDialogueEnd)
                    GameManager.events.OnDialogueEnded += ReActivate;
            }

            // Subclass hook. It runs whether content, a dialogue path or neither was found.
            OnPlayScene();

            SetTriggersEnabled(false);

            if (setProgressBoolTrue)
            {
                // StartDialogue also sets this flag, and it can run later through the fade
                // callback.
                CrabFile.current.progressData[ProgressReaderBase.ParseChoice(progressChoice)].unlocked = true;
            }

            if (checkProgressOnTrigger) GameManager.events.CheckProgress();
        }
    }

    public void StartDialogue()
    {
        // Calls Trigger on every component of this object that defines it.
        SendMessage("Trigger");

        if (dialogueType == DIALOGUETYPE.Chatter)
        {
            DialogueManager.instance.StartChatter(dialogueIndex);
        }
        else if (dialogueType == DIALOGUETYPE.RealTimeBanter)
        {
            DialogueManager.instance.StartFightBanter(dialogueIndex);
        }

        if (setProgressBoolTrue)
        {
            CrabFile.current.progressData[ProgressReaderBase.ParseChoice(progressChoice)].unlocked = true;
        }
    }

    protected virtual void OnPlayScene() { }

    /// <summary>
    /// Affects only colliders on this object, not on its children.
    /// </summary>
    private void SetTriggersEnabled(bool enabled)
    {
        foreach (Collider c in GetComponents<Collider>())
        {
            c.enabled = enabled;
        }
    }
}
