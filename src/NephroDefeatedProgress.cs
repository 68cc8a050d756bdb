/*
 * Shows before until the NephroDefeated flag is unlocked and after once it is, so exactly one is
 * active.
 */
using UnityEngine;

public class NephroDefeatedProgress : ProgressReaderBase
{
    public GameObject before, after;

    public override void UpdateState(ProgressData data)
    {
        bool isDefeated = data[ProgressData.ShallowsProgress.NephroDefeated].unlocked;
        before.SetActive(!isDefeated);
        after.SetActive(isDefeated);
    }
}
