/*
 * Lets a scene event start an NPC's dialogue by name, either at once or after loading ends and a
 * 1.5-second pause with player controls blocked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NPCInvoker : MonoBehaviour
{
    public string NpcName;
    public string invokeName;

    public void InvokeNPC()
    {
        DialogueManager.instance.TryInvokeNPC(NpcName, invokeName);
    }

    public void YieldThenInvoke()
    {
        // The coroutine runs on GameManager, so it keeps going even if this object is disabled
        // afterwards.
        GameManager.instance.StartCoroutine(YieldThenInvokeRoutine(NpcName, invokeName));
    }

    IEnumerator YieldThenInvokeRoutine(string npc, string invoke)
    {
        while (GUIManager.instance.IsLoading(false))
        {
            yield return null;
        }
        Player.singlePlayer.blockControls = true;
        yield return new WaitForSeconds(1.5f);
        Player.singlePlayer.blockControls = false;
        DialogueManager.instance.TryInvokeNPC(npc, invoke);
    }
}
