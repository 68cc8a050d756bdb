/*
 * Base unlock pickup. It marks unlocks[choiceItem], runs the subclass Unlocked hook, starts
 * acquire music and asks the game to check unlocks. Unlike KeyItem, it does not call the base
 * ObtainItem.
 */
using UnityEngine;

public class UnlockItem : Item
{
    public SkillWorldUnlocks choiceItem;
    public string acquireMusic;

    public override void ObtainItem()
    {
        print("Item Obtained: " + gameObject.name);
        CrabFile.current.unlocks[choiceItem].unlocked = true;
        Unlocked();
        AudioManager.StartSecondaryMusic(acquireMusic, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        GameManager.events.CheckUnlocks();
    }

    public virtual void Unlocked()
    {
    }
}
