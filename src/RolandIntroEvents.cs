/*
 * Runs its routine on the GameManager, so disabling this object does not stop it. The routine
 * waits for the cutscene to end plus half a second, then sets roland up and starts the intro
 * banter.
 */
using System.Collections;
using UnityEngine;

public class RolandIntroEvents : MonoBehaviour
{
    public Enemy roland;
    
    public void TeltavexRoland()
    {
        GameManager.instance.StartCoroutine(TeltavexRolandRoutine(roland));
    }

    IEnumerator TeltavexRolandRoutine(Enemy roland)
    {
        while (DialogueManager.instance.playingCutscene)
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);
        roland.hasBrain = true;
        roland.rb.isKinematic = false;
        roland.Teltavex();
        DialogueManager.instance.StartFightBanter("Roland_Chatter_Intro");
    }
}
