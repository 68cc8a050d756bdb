/*
 * While enabled, checks after each dialogue ends whether every path in prerequisiteShopScenes has
 * a visit count above zero; an empty list passes at once. It then starts a routine that waits
 * until no scene is playing and the game is unpaused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewCarciniaIntro : MonoBehaviour
{
    private List<string> prerequisiteShopScenes = new List<string>();

    private void OnEnable()
    {
        GameManager.events.OnDialogueEnded += TestNextPhase;
    }

    private void OnDisable()
    {
        GameManager.events.OnDialogueEnded -= TestNextPhase;
    }

    private void TestNextPhase()
    {
        for (int i = 0; i < prerequisiteShopScenes.Count; i++)
        {
            if (DialogueManager.story.state.VisitCountAtPathString(prerequisiteShopScenes[i]) == 0)
            {
                return;
            }
        }
        StartCoroutine(NextPhaseRoutine());
    }

    private IEnumerator NextPhaseRoutine()
    {
        while (DialogueManager.instance.playingScene || GameManager.instance.IsPaused())
        {
            yield return null;
        }

        yield return null;
    }
}
