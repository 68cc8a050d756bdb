/*
 * Shows before and hides after until the chosen flag is unlocked in
 * GameManager.instance.activeCrabfile, then swaps them; the passed data is ignored.
 */
using UnityEngine;

public class BeforeAfterProgress : ProgressReaderBase {

    public GameObject before;
    public GameObject after;

    public override void UpdateState(ProgressData data) {
        var beatShallows = GameManager.instance.activeCrabfile.progressData[ParseChoice(myChoice)].unlocked;
        before.SetActive(!beatShallows);
        after.SetActive(beatShallows);
    }

}
