/*
 * When the entity dies, starts the dialogue at dialogueIndex after an optional wait that locks
 * player movement. It is skipped if already seen, unless repeatable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Entity))]
public class StartDialogueOnDie : TriggerOnDie
{
    public string dialogueIndex;
    public float waitBeforeDialogue;
    public bool repeatable;

    protected override void Trigger()
    {
        if (!repeatable && DialogueManager.SeenDialogue(dialogueIndex)) return;

        // Runs on the GameManager so the routine keeps going even if this dying object is disabled
        // or destroyed.
        GameManager.instance.StartCoroutine(RunDialogueRoutine());
    }

    protected virtual IEnumerator RunDialogueRoutine()
    {
        if (waitBeforeDialogue > 0)
        {
            Player.singlePlayer.LockMovement(true, true);
            yield return new WaitForSecondsRealtime(waitBeforeDialogue);
            Player.singlePlayer.LockMovement(false, false);
        }

        DialogueManager.instance.StartChatter(dialogueIndex);
    }
}
