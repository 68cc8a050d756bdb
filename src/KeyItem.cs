/*
 * Key item that stores its pickup as a progress flag chosen by choice. Pickup sets the flag, runs
 * the Unlocked hook, starts acquire music, asks the game to check unlocks, then runs the base
 * pickup. Every instance also listens for progress checks and removes itself once its flag is set,
 * unless destroyIfUnlocked is off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KeyItem : Item
{
    public ProgressReaderBase.ChoiceEnum choice;

    public string acquireMusic;
    public string acquireDialogue;

    public bool destroyIfUnlocked = true;

    public override void ObtainItem()
    {
        print("Item Obtained: " + gameObject.name);
        CrabFile.current.progressData[ProgressReaderBase.ParseChoice(choice)].unlocked = true;
        Unlocked();
        AudioManager.StartSecondaryMusic(acquireMusic, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        GameManager.events.CheckUnlocks();

        base.ObtainItem();
    }

    /// <summary>
    /// Hook for subclasses. It runs after the flag is set and before the music starts.
    /// </summary>
    public virtual void Unlocked()
    {
    }

    protected override void Awake()
    {
        base.Awake();
        GameManager.events.OnProgressCheck += CheckProgressData;
        // Runs once at Awake, so an item already collected in the loaded save is removed without
        // waiting for an event.
        CheckProgressData(CrabFile.current.progressData);
    }

    protected void OnDestroy()
    {
        // Unsubscribing keeps the event from calling into a destroyed item.
        GameManager.events.OnProgressCheck -= CheckProgressData;
    }

    void CheckProgressData(ProgressData data)
    {
        if(data[ProgressReaderBase.ParseChoice(choice)].unlocked && destroyIfUnlocked)
        {
            Destroy(gameObject);
            return;
        }
    }

    protected override IEnumerator DelayedPickupRoutine(float visualDelay)
    {
        yield return new WaitForSeconds(visualDelay);
        PlayPickupAnimation();

        // Null or empty dialogue skips the chatter but still allows the notification.
        if(!string.IsNullOrEmpty(acquireDialogue))
        {
            DialogueManager.instance.StartChatter(acquireDialogue);
        }

        if(!hideNotification)
        {
            GUIManager.instance.HUD.itemNotification.Play(item.GetLocalizedName(), false, item.GetIcon(), item.GetLocalizedDesc(), amount);
        }
    }
}
