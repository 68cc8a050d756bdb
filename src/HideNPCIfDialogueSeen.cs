/*
 * Toggles this object on whether its NPC's current dialogue has been seen, subscribing to
 * progress-check events and checking once on Awake against the current save.
 */
using UnityEngine;

public class HideNPCIfDialogueSeen : ProgressReaderBase
{
    NPC NPC;
    
    protected void Awake()
    {
        GameManager.events.OnProgressCheck += CheckProgressData;
        CheckProgressData(CrabFile.current.progressData);
    }
    
    protected virtual void OnDestroy()
    {
        // Unsubscribes so the static event keeps no destroyed listener.
        GameManager.events.OnProgressCheck -= CheckProgressData;
    }

    public override void UpdateState(ProgressData data)
    {
        if (!NPC)
        {
            NPC = GetComponent<NPC>();
        }

        // An empty or missing dialogue index leaves the active state unchanged.
        if (NPC && !string.IsNullOrEmpty(NPC.currentDialogueIndex))
        {
            gameObject.SetActive(DialogueManager.SeenDialogue(NPC.currentDialogueIndex));
        }
    }
}
