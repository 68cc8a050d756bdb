/*
 * A shopkeeper that starts secondary music with its chatter, opens a menu once the dialogue ends,
 * and stops the music after the window closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class NPC_BottomFeedersBartender : NPC_Shopkeeper
{
    public MenuWindow menuPrefab;
    public string musicIndex;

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
    /// The music spans both the dialogue and the whole time the menu window stays open.
    /// </summary>
    IEnumerator OpenShopRoutine()
    {
        GUIManager.instance.dialogue.StartChatter(dialogueIndex, this);
        AudioManager.StartSecondaryMusic(musicIndex);
        while (DialogueManager.instance.playingDialogue)
            yield return null;

        OpenMenu();
        while (GUIManager.instance.windowOpen)
            yield return null;

        AudioManager.StopSecondaryMusic();
    }
}
