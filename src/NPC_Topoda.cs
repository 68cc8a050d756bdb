/*
 * Topoda's shop NPC. Interact turns the NPC and player toward each other and starts a routine.
 * That routine picks the shop or post-fight chatter from the technique shop flag and waits for it
 * to end. If the flag is set by then, it opens the shop window, waits for it to close and offers
 * the mantis punch if none is owned. UnlockShop sets the flag, and GiveMantisPunch waits for any
 * scene before picking up a new mantis punch instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

[System.Serializable]
public class NPC_Topoda : NPC_Shopkeeper
{
    public MenuWindow shopMenuPrefab;
    public Item mantisPunchPrefab;


    public void OpenMenu()
    {
        GUIManager.instance.SpawnWindow(shopMenuPrefab);
    }

    public override void Interact()
    {
        Vector3 targ = Player.singlePlayer.transform.position - transform.position;
        // Flattened to the horizontal so neither side tilts up or down.
        Vector3 lookDir = targ.ZeroY();

        if (facePlayerOnInteract)
        {
            lookVector = lookDir;
        }

        // Negated so the player faces the NPC rather than away.
        Player.singlePlayer.SnapLook(-lookDir);
        StartCoroutine(OpenTechniqueShopRoutine());
    }

    IEnumerator OpenTechniqueShopRoutine()
    {
        // Remembers the flag from before the dialogue, so shop music starts exactly once on either
        // path.
        bool shopStartedUnlocked = false;

        if (CrabFile.current.progressData[ProgressData.ExpiredGroveProgress.UnlockedTechniqueShop].unlocked)
        {
            shopStartedUnlocked = true;
            GUIManager.instance.dialogue.StartChatter("Topoda_OpenSkillShop", this);
        }
        else
        {
            GUIManager.instance.dialogue.StartChatter("Topoda_Chatter_PostFight", this);
        }

        if(shopStartedUnlocked)
        {
            AudioManager.StartSecondaryMusic("Music/ShopMusic/Music_Topoda_Shop", FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }

        while(DialogueManager.instance.playingDialogue)
        {
            yield return null;
        }

        // Checked again because the flag may have been set while the dialogue played. Only then
        // does the shop open.
        if(CrabFile.current.progressData[ProgressData.ExpiredGroveProgress.UnlockedTechniqueShop].unlocked)
        {
            if (!shopStartedUnlocked)
            {
                AudioManager.StartSecondaryMusic("Music/ShopMusic/Music_Topoda_Shop", FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }

            OpenMenu();

            while (GUIManager.instance.windowOpen || DialogueManager.instance.playingDialogue)
            {
                yield return null;
            }

            // One extra frame passes after the window and dialogue close before the next chatter
            // starts.
            yield return null;

            // An amount of 0 means the player has no mantis punch yet.
            if (CrabFile.current.inventoryData["Item_Tech_MantisPunch"].amount == 0)
            {
                GUIManager.instance.dialogue.StartChatter("Topoda_GiveMantisPunch", this);
            }


            AudioManager.StopSecondaryMusic(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
    }

    public void GiveMantisPunch()
    {
        GameManager.instance.StartCoroutine(GiveMantisPunchRoutine());
    }

    public void UnlockShop()
    {
        CrabFile.current.progressData[ProgressData.ExpiredGroveProgress.UnlockedTechniqueShop].unlocked = true;
    }

    IEnumerator GiveMantisPunchRoutine()
    {
        while (DialogueManager.instance.playingScene)
        {
            yield return null;
        }

        Item i = Instantiate(mantisPunchPrefab);
        i.Interact();
    }
}
