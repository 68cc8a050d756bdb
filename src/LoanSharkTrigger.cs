/*
 * A CutsceneTrigger whose scene start also stops secondary music and marks the loan-shark sequence
 * finished.
 */
using UnityEngine;

public class LoanSharkTrigger : CutsceneTrigger
{
    protected override void OnPlayScene()
    {
        AudioManager.StopSecondaryMusic();
        GameManager.instance.activeCrabfile.progressData[ProgressData.ShallowsProgress.FinishedLoanSharkSequence].unlocked = true;
    }
}
