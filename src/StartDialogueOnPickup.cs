/*
 * On picking up the item, plays the dialogue at dialogueIndex, skipping it if already seen unless
 * repeatable, with the same locked wait as the death version.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StartDialogueOnPickup : TriggerOnPickup
{
    public string dialogueIndex;
    public float waitBeforeDialogue;
    public bool repeatable;

    protected override void Trigger()
    {
        if (!repeatable && DialogueManager.SeenDialogue(dialogueIndex)) return;
        GameManager.instance.StartCoroutine(RunDialogueRoutine());
    }


    protected virtual IEnumerator RunDialogueRoutine()
    {
        if (waitBeforeDialogue > 0)
        {
            Player.singlePlayer.LockMovement(true, true);
            // A realtime wait, so Time.timeScale neither stretches nor pauses the delay; movement
            // stays locked only during it.
            yield return new WaitForSecondsRealtime(waitBeforeDialogue);
            Player.singlePlayer.LockMovement(false, false);
        }

        DialogueManager.instance.StartChatter(dialogueIndex);
    }
}
