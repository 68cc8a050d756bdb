/*
 * An NPC whose interaction skips dialogue and opens the fight-club menu one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NPC_FightClub : NPC
{
    public MenuWindow menuPrefab;
    public Encounter Encounter;
    public void OpenMenu()
    {
        // Open is called on the assigned window reference directly; no copy is spawned.
        menuPrefab.Open();
    }

    public override void Interact()
    {
        Vector3 direction = Util.ZeroY((Player.singlePlayer.transform.position - transform.position));
        if (facePlayerOnInteract)
            lookVector = direction;
        Player.singlePlayer.SnapLook(-direction);
        StartCoroutine(OpenFightClubMenuRoutine());
    }

    IEnumerator OpenFightClubMenuRoutine()
    {
        // The menu opens one frame after Interact.
        yield return null;

        OpenMenu();
    }

}
