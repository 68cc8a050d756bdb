/*
 * A shopkeeper that plays its dialogue knot and then opens a blacksmith menu, giving the menu a
 * reference back to itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class NPC_Blacksmith : NPC_Shopkeeper
{

    public MenuWindow menuPrefab;
    /// <summary>
    /// The spawned window is cast to Menu_Blacksmith; if the prefab is another kind, null is
    /// returned and no back-reference is set.
    /// </summary>
    public Menu_Blacksmith OpenMenu()
    {
        MenuWindow menu = null;
        menu = GUIManager.instance.SpawnWindow(menuPrefab) as Menu_Blacksmith;
        if (menu is Menu_Blacksmith blacksmithMenu)
        {
            blacksmithMenu.blacksmith = this;
            return blacksmithMenu;
        }
        else
            return null;
    }

    /// <summary>
    /// base.Interact is not called; the routine starts the chatter itself.
    /// </summary>
    public override void Interact()
    {
        Vector3 direction = Util.ZeroY((Player.singlePlayer.transform.position - transform.position));
        if (facePlayerOnInteract)
            lookVector = direction;
        Player.singlePlayer.SnapLook(-direction);
        StartCoroutine(OpenTechniqueShopRoutine());
    }

    IEnumerator OpenTechniqueShopRoutine()
    {
        // Uses the raw dialogueIndex rather than currentDialogueIndex.
        GUIManager.instance.dialogue.StartChatter(dialogueIndex, this);
        while (DialogueManager.instance.playingDialogue)
            yield return null;
        OpenMenu();
    }
}
