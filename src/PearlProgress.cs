/*
 * Destroys its object once the PearlPickedUp flag is unlocked, so the pearl is gone on later
 * loads.
 */
using UnityEngine;

public class PearlProgress : ProgressReaderBase
{
    public override void UpdateState(ProgressData data)
    {
        if (data[ProgressData.ShallowsProgress.PearlPickedUp].unlocked)
        {
            Destroy(this.gameObject);
        }
    }
}
