/*
 * A HUD hint that stays up until the player performs the action it teaches. Init destroys the
 * object if tutorials are off or the prompt was already seen; otherwise it picks the prompt text,
 * marks it seen and starts Appear, which subscribes to game events for the event-driven tutorial
 * types. Each frame, Update counts down a one-second lock, then polls TaskCompleted (an event
 * flag, the moon shell, or a player state per type). Complete then plays the animation and sound,
 * raises the completion event after two seconds, may start chatter, and destroys the object.
 * OnDestroy unsubscribes the handlers.
 */
using System.Collections;
using UnityEngine;

public class TutorialSidePrompt : MonoBehaviour
{

    [SerializeField]
    [NaughtyAttributes.ReadOnly]
    TutorialData data;

    public LocalizedText bodyText;

    [NaughtyAttributes.Required]
    public TutorialCollection tutorialCollection;   

    Animator anim;
    HUDManager manager;

    /// <summary>
    /// Seconds left before completion is checked. It is reset to 1 on every enable and counted down
    /// with scaled time, so it does not advance while timeScale is 0.
    /// </summary>
    float activeLockTime;

    /// <summary>
    /// complete stops Complete from being started twice; eventCompleted is set by the event
    /// handlers.
    /// </summary>
    bool complete = false;
    bool eventCompleted = false;

    private void OnEnable()
    {
        if (!anim)
        {
            anim = GetComponent<Animator>();
        }
        activeLockTime = 1f;
    }

    /// <summary>
    /// Returns false, having destroyed itself, when tutorials are off or the prompt was already
    /// seen; both the check and the mark pass true as the second argument. The Sprint tutorial
    /// shows altPrompt when the sprintMode setting is 1. The prompt is marked seen on display, not
    /// on completion.
    /// </summary>
    public bool Init(TutorialData data, HUDManager manager)
    {
        if (!UserSettings.GetBool("tutorialPopupsActive"))
        {
            DestroySelf();
            return false;
        }
        this.data = data;
        this.manager = manager;

        if (CrabFile.IsTutorialSeen(data.valueTableID, true))
        {
            DestroySelf();
            return false;
        }

        if (data.tutorialType == TutorialCollection.Tutorials.Sprint && UserSettings.GetInt("sprintMode") == 1)
        {
            bodyText.SetIndex(data.altPrompt);
        }
        else
        {
            bodyText.SetIndex(data.prompt);
        }

        CrabFile.TutorialSeen(data.valueTableID, true);

        GameManager.instance.StartCoroutine(Appear());

        return true;
    }
    bool promptActive => activeLockTime <= 0f;

    /// <summary>
    /// Destroys the prompt when there is no player. Completion is polled only after the lock ends
    /// and only until Complete has started.
    /// </summary>
    private void Update()
    {
        if (activeLockTime > 0f) 
        {
            activeLockTime -= Time.deltaTime;
        }

        if (Player.singlePlayer == null)
        {
            DestroySelf();
        }
        else if (promptActive && TaskCompleted() && !complete)
        {
            GameManager.instance.StartCoroutine(Complete());
        }
    }

    private void DestroySelf()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Subscribes at once, then just waits out the lock; Update makes the completion check itself.
    /// </summary>
    IEnumerator Appear()
    {
        InitCompletionEvents();
        while (!promptActive)
        {
            yield return null;
        }
    }

    private void OnDestroy()
    {
        RemoveCompletionEvents();
    }

    /// <summary>
    /// Runs on GameManager, so it waits for this object to be active before triggering the
    /// animator. When chatter follows, movement stays locked through the two-second wait plus half
    /// a second, and is released right after the chatter starts. Both waits use scaled time.
    /// </summary>
    IEnumerator Complete()
    {
        complete = true;
        while (!gameObject.activeInHierarchy)
        {
            yield return null;
        }

        anim.SetTrigger("Complete");

        AudioManager.PlayOneShot("UI/Tutorial/UI_Tutorial_World");

        if (!string.IsNullOrEmpty(data.postCompletionChatter))
        {
            Player.singlePlayer.LockMovement(true, true);
        }

        yield return new WaitForSeconds(2f);

        GameManager.events.TriggerTutorialPromptCompleted(data.tutorialType);

        if (!string.IsNullOrEmpty(data.postCompletionChatter))
        {
            yield return new WaitForSeconds(0.5f);
            DialogueManager.instance.StartChatter(data.postCompletionChatter);
            Player.singlePlayer.LockMovement(false);
        }

        DestroySelf();
    }

    /// <summary>
    /// Only these five types complete through events; the rest rely on polling in TaskCompleted.
    /// Each case must pair with the same handler in RemoveCompletionEvents so the unsubscribe
    /// matches.
    /// </summary>
    public void InitCompletionEvents()
    {
        switch (data.tutorialType)
        {
            case TutorialCollection.Tutorials.Jump:
                GameManager.events.OnPlayerJumped += CompleteEvent;
                break;
            case TutorialCollection.Tutorials.ShellAbility:
                GameManager.events.OnShellAbilityUsed += CompleteShellAbilityEvent;
                break;
            case TutorialCollection.Tutorials.UmamiAttacks:
                GameManager.events.OnUmamiTechniqueUsed += CompleteEvent;
                break;
            case TutorialCollection.Tutorials.KillPrawnathan:
                GameManager.events.OnEntityKilled += TestPrawnathanKilled;
                break;
            case TutorialCollection.Tutorials.ChargeAttack:
                GameManager.events.OnPlayerChargeAttacked += CompleteEvent;
                break;
            default:
                break;
        }
    }
    public void RemoveCompletionEvents()
    {
        switch (data.tutorialType)
        {
            case TutorialCollection.Tutorials.Jump:
                GameManager.events.OnPlayerJumped -= CompleteEvent;
                break;
            case TutorialCollection.Tutorials.ShellAbility:
                GameManager.events.OnShellAbilityUsed -= CompleteShellAbilityEvent;
                break;
            case TutorialCollection.Tutorials.UmamiAttacks:
                GameManager.events.OnUmamiTechniqueUsed -= CompleteEvent;
                break;
            case TutorialCollection.Tutorials.KillPrawnathan:
                GameManager.events.OnEntityKilled -= TestPrawnathanKilled;
                break;
            case TutorialCollection.Tutorials.ChargeAttack:
                GameManager.events.OnPlayerChargeAttacked -= CompleteEvent;
                break;
            default:
                break;
        }
    }

    private void CompleteShellAbilityEvent(TechHolder.ShellTech tech)
    {
        eventCompleted = true;
    }
    private void CompleteEvent()
    {
        eventCompleted = true;
    }

    /// <summary>
    /// Being in the moon shell counts as completion for any type. Movement needs a walk vector
    /// longer than 0.9. Heal also passes while health is above half, so at a health ratio of 0.6 it
    /// completes as soon as the lock ends.
    /// </summary>
    private bool TaskCompleted()
    {
        if (eventCompleted)
        {
            return true;
        }

        if (Player.singlePlayer.inMoonShell)
        {
            return true;
        }

        switch (data.tutorialType)
        {
            case TutorialCollection.Tutorials.Movement:
                return Player.singlePlayer.currentWalkVector.magnitude > 0.9f;
            case TutorialCollection.Tutorials.Camera:
                return Player.singlePlayer.updatedLookThisFrame;
            case TutorialCollection.Tutorials.Sprint:
                return Player.singlePlayer.sprinting;
            case TutorialCollection.Tutorials.Float:
                return Player.singlePlayer.gliding;
            case TutorialCollection.Tutorials.Sword:
                return Player.singlePlayer.attacking;
            case TutorialCollection.Tutorials.Focus:
                return Player.singlePlayer.focusedEnemy != null;
            case TutorialCollection.Tutorials.Dodge:
                return Player.singlePlayer.dodging;
            case TutorialCollection.Tutorials.Heal:
                return Player.singlePlayer.drinking || Player.singlePlayer.healthRatio > 0.5f;
            case TutorialCollection.Tutorials.Block:
                return Player.singlePlayer.blocking;
            case TutorialCollection.Tutorials.String:
                return Player.singlePlayer.retractingSpear;
            case TutorialCollection.Tutorials.Roll:
                return Player.singlePlayer.rolling;
            default:
                return false;
        } 
    }

    /// <summary>
    /// Any kill whose target is an Enemy completes the prompt; the entity is not checked further.
    /// </summary>
    private void TestPrawnathanKilled(HitEvent killEvent)
    {
        if(killEvent.target is Enemy)
        {
            CompleteEvent();
        }
    }
}
