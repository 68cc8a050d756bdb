/*
 * When the entity dies, sets the chosen progress entry's unlocked flag to setEnabled and resends
 * all progress data to the dialogue's ink flags.
 */
using UnityEngine;

public class SetProgressOnDie : TriggerOnDie
{
    public ProgressReaderBase.ChoiceEnum progressChoice;
    public bool setEnabled = true;

    protected override void Trigger()
    {
        CrabFile.current.progressData[ProgressReaderBase.ParseChoice(progressChoice)].unlocked = setEnabled;
        DialogueManager.instance.UpdateInkProgressFlags(CrabFile.current.progressData);
    }
}
