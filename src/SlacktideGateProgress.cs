/*
 * Gate animator whose state reads the FrontGateOpened flag directly instead of myChoice. OpenGate
 * sets that flag, raises a progress check, then plays the gate sound at the gate.
 */
using UnityEngine;

public class SlacktideGateProgress : ProgressReaderAnimator
{
    public override bool boolIsActive
    {
        get
        {
            return CrabFile.current.progressData[ProgressData.ShallowsProgress.FrontGateOpened].unlocked;
        }
    }

    public void OpenGate()
    {
        // The flag must be written before CheckProgress, or readers would still see the gate
        // closed.
        WriteSaveData();
        GameManager.events.CheckProgress();
        AudioManager.PlayOneShot("Environment/CombGate", transform.position);
    }

    protected void WriteSaveData()
    {
        CrabFile.current.progressData[ProgressData.ShallowsProgress.FrontGateOpened].unlocked = true;
    }
}
