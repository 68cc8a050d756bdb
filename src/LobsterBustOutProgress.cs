/*
 * Shows before while the LobsterWallPermaBroken flag is locked and after once it is unlocked.
 */
using UnityEngine;

public class LobsterBustOutProgress : ProgressReaderBase
{
    public Transform before, after;
    public override void UpdateState(ProgressData data)
    {
        before.gameObject.SetActive(!data[ProgressData.ShallowsProgress.LobsterWallPermaBroken].unlocked);
        after.gameObject.SetActive(data[ProgressData.ShallowsProgress.LobsterWallPermaBroken].unlocked);
    }
}
