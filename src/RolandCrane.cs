/*
 * Plays the crane's descend and ascend animations. Ascend also, 0.05 seconds later, finds the
 * cutscene spot named CerealBox and parents it to hookTarget, keeping its world position.
 */
using UnityEngine;

public class RolandCrane : MonoBehaviour
{
    private Transform cerealBox;
    public Transform hookTarget;

    public Animator anim;

    public void GrabCerealBox()
    {
        cerealBox = CutsceneSpot.GetSpot("CerealBox").transform;
        cerealBox.SetParent(hookTarget, true);
    }

    public void Descend()
    {
        anim.Play("anim_rolandCraneDescend");
    }

    public void Ascend()
    {
        anim.Play("anim_rolandCraneAscend");
        Invoke("GrabCerealBox", 0.05f);
    }
}
