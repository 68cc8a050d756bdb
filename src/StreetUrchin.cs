/*
 * Watches every entity hit event and reacts when this object's NPC is the hit's source. After a
 * second, if the player is alive, it plays dialogueIndex chatter and waits for the scene to
 * finish. The playingRoutine flag keeps a second reaction from starting meanwhile. Subscription
 * follows enable and disable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StreetUrchin : MonoBehaviour
{
    public string dialogueIndex;
    public Item technique;

    NPC npc;
    bool playingRoutine = false;

    private void OnEnable()
    {
        // The NPC is cached once, on the first enable.
        if (!npc)
            npc = GetComponent<NPC>();

        GameManager.events.OnEntityHit += TestHurtKril;
    }

    private void OnDisable()
    {
        GameManager.events.OnEntityHit -= TestHurtKril;
    }

    void TestHurtKril(HitEvent e)
    {
        if (e.source == npc && !playingRoutine)
        {
            StartCoroutine(HurtKrilRoutine());
        }
    }

    IEnumerator HurtKrilRoutine()
    {
        // Set before the first wait, so hits during the delay or the dialogue are ignored.
        playingRoutine = true;
        yield return new WaitForSeconds(1f);

        if (!Player.singlePlayer.dead)
        {
            DialogueManager.instance.StartChatter(dialogueIndex);
            // One frame passes before playingScene is polled, so it is not read in the same frame
            // the chatter was requested.
            yield return null;

            while (DialogueManager.instance.playingScene)
            {
                yield return null;
            }
        }

        playingRoutine = false;
    }

    void AcquireItem()
    {
        StartCoroutine(AcquireItemRoutine());
    }

    IEnumerator AcquireItemRoutine()
    {
        while (DialogueManager.instance.playingScene)
        {
            yield return null;
        }

        // Waits for any scene to end, then picks up a fresh instance of the technique prefab.
        Item i = Instantiate(technique);
        i.Interact();
    }
}
