/*
 * Applies a configurable sequence of progress edits when Set is called: write one progress flag,
 * raise the global progress check, write a second flag, then autosave. Each step is switched on
 * independently, and the enabled steps always run in that order.
 */
using NaughtyAttributes;
using UnityEngine;

public class ComplexProgressSetter : MonoBehaviour
{
    public bool setBeforeCheck;
    public bool checkProgress;
    public bool setAfterCheck;
    
    [ShowIf(nameof(setBeforeCheck))] public ProgressReaderBase.ChoiceEnum setBeforeCheckChoice;
    [ShowIf(nameof(setBeforeCheck))] public bool setBeforeCheckTrueFalse = true;
    [ShowIf(nameof(setAfterCheck))] public ProgressReaderBase.ChoiceEnum setAfterCheckChoice;
    [ShowIf(nameof(setAfterCheck))] public bool setAfterCheckTrueFalse = true;

    public bool saveAfterSet = false;

    public void Set()
    {
        // ParseChoice turns the inspector enum into a key of CrabFile.current.progressData. This
        // flag is written before the check, so anything reacting to CheckProgress already sees it.
        if (setBeforeCheck)
        {
            CrabFile.current.progressData[ProgressReaderBase.ParseChoice(setBeforeCheckChoice)].unlocked = setBeforeCheckTrueFalse;
        }
        
        if (checkProgress)
        {
            GameManager.events.CheckProgress();
        }

        // Written after the check, so the check raised above runs without this value.
        if (setAfterCheck)
        {
            CrabFile.current.progressData[ProgressReaderBase.ParseChoice(setAfterCheckChoice)].unlocked = setAfterCheckTrueFalse;
        }

        if (saveAfterSet)
        {
            GameManager.instance.AutoSave(true);
        }
    }
}
