/*
 * Animator progress reader that is active only when both myChoice and choice2 are unlocked in the
 * active save file; forceUnlock plays no part here.
 */
using UnityEngine;

public class DoubleProgressReaderAnimator : ProgressReaderAnimator
{
    public ChoiceEnum choice2;

    public override bool boolIsActive
    {
        get
        {
            return GameManager.instance.activeCrabfile.progressData[ParseChoice(myChoice)].unlocked && GameManager.instance.activeCrabfile.progressData[ParseChoice(choice2)].unlocked;
        }
    }
}
