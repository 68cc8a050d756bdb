/*
 * While enabled, rechecks the listed enemies on every kill event, and once all of them are dead it
 * unlocks one progress entry, refreshes the dialogue flags and fires OnClearEvent.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;

public class EncounterClearProgress : MonoBehaviour
{
    [BoxGroup("Enemies")]
    [Label("Enemies in Encounter")]
    [InfoBox("NO INSTANTIATING")]
    public Entity[] encounterEnemies;

    public UnityEvent OnClearEvent;

    public ProgressReaderBase.ChoiceEnum progressToSetOnComplete;

    private bool cleared;

    private void OnEnable()
    {
        // Kills that happen while this is disabled are not seen, but the next kill seen after
        // re-enabling rechecks the whole list.
        GameManager.events.OnEntityKilled += CheckAllEnemiesDead;
    }
    private void OnDisable()
    {
        GameManager.events.OnEntityKilled -= CheckAllEnemiesDead;
    }

    private void CheckAllEnemiesDead(HitEvent e)
    {
        if (cleared)
        {
            return;
        }

        // Null slots are skipped, so an array holding only nulls counts as cleared on the first
        // kill seen.
        for (int i = 0; i < encounterEnemies.Length; i++)
        {
            //empty slots
            if (encounterEnemies[i] == null)
            {
                continue;
            }
            //Any enemy alive
            else if (!encounterEnemies[i].dead)
            {
                return;
            }
        }

        // Only the first clear reaches here; later kills return early above.
        cleared = true;
        CrabFile.current.progressData[ProgressReaderBase.ParseChoice(progressToSetOnComplete)].unlocked = true;
        // This must follow the unlock above, because it reads the progressData just changed.
        DialogueManager.instance.UpdateInkProgressFlags(CrabFile.current.progressData);
        OnClearEvent.Invoke();

    }
}
