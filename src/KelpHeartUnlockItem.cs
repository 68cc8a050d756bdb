/*
 * Kelp heart pickup that replaces the base ObtainItem. It lifts the player's heal block, refreshes
 * the drink HUD, plays the heart animation and calls Unlocked directly, with no unlock flag and no
 * acquire music. Unlocked then shows a tutorial popup and, on the game manager, waits before
 * starting the follow-up chatter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KelpHeartUnlockItem : UnlockItem
{
    public override void ObtainItem()
    {
        Player.singlePlayer.healBlocked = false;
        GUIManager.instance.HUD.UpdateDrinkText();
        Player.singlePlayer.anim.Play("PickupHeart");
        print("Item Obtained: " + gameObject.name);
        Unlocked();
    }

    public override void Unlocked()
    {
        GameManager.instance.StartCoroutine(UnlockRoutine());
    }

    protected override void Destroy()
    {
        Destroy(gameObject);
    }

    IEnumerator UnlockRoutine()
    {
        TutorialPopup.ActivatePopUp(TutorialCollection.Tutorials.GetKelpHearts, 1f, false, false, false);

        yield return new WaitForSeconds(1.2f);

        // WaitForSeconds counts scaled time. If time is still stopped after the first wait, this
        // loop holds the routine until it resumes, and only then does the extra half second run.
        while (Time.timeScale == 0)
            yield return null;

        yield return new WaitForSeconds(0.5f);
        DialogueManager.instance.StartChatter("GetKelpHearts");
    }
}
