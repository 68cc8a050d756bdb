/*
 * A shopkeeper greeter that runs a fixed chatter knot with shop music, opens its menu and stops
 * the music when the window closes. It uses the inherited interaction when no menu is assigned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NPC_ShelfishDesiresGreeter : NPC_Shopkeeper
{
    public MenuWindow menuPrefab;

    public void OpenMenu()
    {
        GUIManager.instance.SpawnWindow(menuPrefab);
    }

    public override void Interact()
    {
        Vector3 direction = Util.ZeroY((Player.singlePlayer.transform.position - transform.position));
        if (facePlayerOnInteract)
            lookVector = direction;
        Player.singlePlayer.SnapLook(-direction);
        StartCoroutine(OpenShopRoutine());
    }

    /// <summary>
    /// With no menu prefab assigned, nothing here runs except the inherited Interact.
    /// </summary>
    IEnumerator OpenShopRoutine()
    {
        if(menuPrefab) {
            GUIManager.instance.dialogue.StartChatter("NPC_ShellfishGreeter", this);
            AudioManager.StartSecondaryMusic("Music/ShopMusic/Music_ShellfishDesires");
            while (DialogueManager.instance.playingDialogue)
                yield return null;
            OpenMenu();
            while (GUIManager.instance.windowOpen)
                yield return null;

            AudioManager.StopSecondaryMusic();
        }
        else {
            base.Interact();
        }
    }
}
