/*
 * Runs the base update, then keeps before objects active only while myChoice is locked and after
 * objects only once it is unlocked; null array slots are skipped.
 */
using NaughtyAttributes;
using UnityEngine;

public class ProgressReaderEnabler : ProgressReaderBase
{
    [Label("Only Active Before Progress")]
    public GameObject[] before;
    [Label("Only Active After Progress")]
    public GameObject[] after;

    public override void UpdateState(ProgressData data)
    {
        base.UpdateState(data);
        for (int i = 0; i < before.Length; i++)
        {
            if (before[i])
            {
                before[i].SetActive(!data[ParseChoice(myChoice)].unlocked);
            }
        }
        for (int i = 0; i < after.Length; i++)
        {
            if (after[i])
            {
                after[i].SetActive(data[ParseChoice(myChoice)].unlocked);
            }
        }
    }
}
