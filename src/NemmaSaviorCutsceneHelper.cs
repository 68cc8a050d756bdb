/*
 * Gives cutscene events two actions: dealing heavy damage to a listed set of swarmites, and
 * starting a chatter by dialogue index.
 */
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;

public class NemmaSaviorCutsceneHelper : MonoBehaviour
{
    public List<Swarmite> swarmitesToKill;
    public string dialogueIndex;

    public void KillSwarmites()
    {
        // Walking from the end means that removing the current entry during the loop skips none of
        // the rest.
        for (var i = swarmitesToKill.Count - 1; i >= 0; i--)
        {
            swarmitesToKill[i].TakeDamage(999);
        }
    }

    public void StartDialogue()
    {
        DialogueManager.instance.StartChatter(dialogueIndex, null);
    }
}
