/*
 * Inspector button that starts the dialogue chatter named by dialogueIndex through the
 * DialogueManager singleton, and does nothing outside Play mode.
 */
using NaughtyAttributes;
using UnityEngine;

public class DebugDialogue : MonoBehaviour
{

    public string dialogueIndex;
    [Button("Play Dialogue")]
    public void PlayDialogue()
    {
        if (!Application.isPlaying)
        {
            return;
        }
        
        DialogueManager.instance.StartChatter(dialogueIndex);
    }
}
