/*
 * Shows before until the GotStringQuest flag is unlocked and after from then on, so exactly one is
 * active.
 */
using UnityEngine;

public class GotStringQuestProgress : ProgressReaderBase
{
    public GameObject before, after;

    public override void UpdateState(ProgressData data)
    {
        bool got = data[ProgressData.ShallowsProgress.GotStringQuest].unlocked;
        before.SetActive(!got);
        after.SetActive(got);
    }
}
