/*
 * Trigger activates every non-null entry in enable and then deactivates every non-null entry in
 * disable. TriggerOnDialogueEnd does the same thing later, through a coroutine that polls
 * DialogueManager each frame until no dialogue scene is playing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnableAndDisable : MonoBehaviour
{
    public GameObject[] enable;
    public GameObject[] disable;

    public void Trigger()
    {
        for (int i = 0; i < enable.Length; i++)
        {
            GameObject target = enable[i];

            if (target != null)
            {
                target.SetActive(true);
            }
        }

        // Runs after the enable pass, so an object listed in both arrays ends up inactive.
        for (int i = 0; i < disable.Length; i++)
        {
            GameObject target = disable[i];

            if (target != null)
            {
                target.SetActive(false);
            }
        }
    }

    public void TriggerOnDialogueEnd()
    {
        StartCoroutine(YieldForDialogueRoutine());
    }

    /// <summary>
    /// The coroutine is hosted on this component, so deactivating this GameObject stops it before
    /// Trigger runs.
    /// </summary>
    IEnumerator YieldForDialogueRoutine()
    {
        // If no scene is playing, the loop is skipped and Trigger runs within the StartCoroutine
        // call itself.
        while (DialogueManager.instance.playingScene)
        {
            yield return null;
        }

        Trigger();
    }
}
