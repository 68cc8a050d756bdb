/*
 * A shopkeeper snail that marks the player as having talked to it, then either just chatters when
 * in ghost form or runs a shop routine. That routine picks its dialogue and menu by whether
 * Sheleport is unlocked. Other methods can unlock skill-tree entries, stun and knock the player
 * back, or queue a tutorial popup for after the current scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;

public class NPC_MoonSnail : NPC_Shopkeeper
{
    [BoxGroup("InteractMenu")]
    public MenuWindow promptMenu;
    [BoxGroup("InteractMenu")]
    public MenuWindow upgradeMenuPrefab;

    public bool isGhost;

    /// <summary>
    /// Never spearable, whatever the base class allows.
    /// </summary>
    public override bool currentlySpearable
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Replaces the shopkeeper default: the bubble always shows unless this is the ghost form.
    /// </summary>
    public override bool alwaysShowChatBubble
    {
        get
        {
            return !isGhost;
        }
    }


    /// <summary>
    /// Base stats are rebuilt and the HUD refreshed right after the unlocks so the new abilities
    /// apply at once.
    /// </summary>
    public void UnlockShellSpells()
    {
        CrabFile.current.unlocks[SkillTreeUnlocks.ShellAbility].unlocked = true;
        CrabFile.current.unlocks[SkillTreeUnlocks.BasicUmamiTraining].unlocked = true;
        Player.singlePlayer.playerStatBlock.InitBaseStats();
        GUIManager.instance.HUD.RefreshHUD();
    }

    public void PlayDialogueAfterGhost()
    {
        DialogueManager.instance.StartChatter("Shallows_EnteredMoonCave_4");
    }

    public void ZapPlayer()
    {
        Player.singlePlayer.GetStunned(true, true, true);
        // The hit has the player as both source and target, with a knockback of 40 times the
        // reverse of the player's look direction, pushing them backward.
        Player.singlePlayer.GetKnocked(new HitEvent(Player.singlePlayer, Player.singlePlayer, 0, -Player.singlePlayer.lookVector * 40, transform.position, HITWEIGHT.Heavy), true);
        Player.singlePlayer.view.PlaySound("Environment/UmamiSpawn_Stinger");
        ParticleManager.instance.SpawnUmamiCrystalCollect(Player.singlePlayer.GetCenter());
    }

    [ContextMenu("Open Menu")]
    public void OpenMenu()
    {
        GUIManager.instance.SpawnWindow(upgradeMenuPrefab);
    }

    public void OpenPromptMenu()
    {
        GUIManager.instance.SpawnWindow(promptMenu);
    }

    public override void Interact()
    {
        Vector3 direction = Util.ZeroY((Player.singlePlayer.transform.position - transform.position));
        if (facePlayerOnInteract)
            lookVector = direction;
        Player.singlePlayer.SnapLook(-direction);

        // Sets the talked-to flag on the first interaction, in either form.
        if (!CrabFile.current.progressData[ProgressData.ShallowsProgress.TalkedToMoonsnail].unlocked)
        {
            CrabFile.current.progressData[ProgressData.ShallowsProgress.TalkedToMoonsnail].unlocked = true;
        }

        if (isGhost)
        {
            GUIManager.instance.dialogue.StartChatter(currentDialogueIndex, this);
        }
        else
        {
            StartCoroutine(OpenTechniqueShopRoutine());
        }
    }




    /// <summary>
    /// Once Sheleport is unlocked, an extra chatter knot plays and the prompt menu opens; before
    /// that, the normal knot plays and the upgrade menu opens. The routine ends after the window
    /// closes.
    /// </summary>
    IEnumerator OpenTechniqueShopRoutine()
    {
        if (CrabFile.current.unlocks[SkillTreeUnlocks.Sheleport].unlocked)
        {
            DialogueManager.instance.StartChatter("Shallows_MoonSnail_Shop.extraChatter", this);
        }
        else
        {
            GUIManager.instance.dialogue.StartChatter(currentDialogueIndex, this);
        }

        while (DialogueManager.instance.playingDialogue)
            yield return null;

        if (CrabFile.current.unlocks[SkillTreeUnlocks.Sheleport].unlocked)
        {
            OpenPromptMenu();
        }
        else
        {
            OpenMenu();
        }

        //wait for at least one frame for Window Manager to do its thing
        yield return null;

        while (GUIManager.instance.windowOpen)
            yield return null;

    }

    void PlayShellTutorial()
    {
        StartCoroutine(PlayShellTutorialRoutine());
    }

    public void UnlockShelleport()
    {
        CrabFile.current.unlocks[SkillTreeUnlocks.Sheleport].unlocked = true;
    }
        
    /// <summary>
    /// The popup waits until any playing scene has finished.
    /// </summary>
    IEnumerator PlayShellTutorialRoutine()
    {
        while (DialogueManager.instance.playingScene)
            yield return null;

        TutorialPopup.ActivatePopUp(TutorialCollection.Tutorials.ShellAbility);

    }
}
