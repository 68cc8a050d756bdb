/*
 * Animator state behaviour that, while its state updates, asks the parent HermitMimic to summon a
 * crystal at a local offset every crystalInterval seconds.
 */
using UnityEngine;

public class MoonHermitSpawnCrystalBehavior : StateMachineBehaviour
{
    protected HermitMimic mimic;
    public Vector3 crystalOffset;
    public float crystalInterval;

    float tick;

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!mimic) mimic = animator.GetComponentInParent<HermitMimic>();

        // tick resets only after a summon, so leftover time carries into the next visit.
        tick += Time.deltaTime;
        if (tick >= crystalInterval)
        {
            mimic.TrySummonCrystal(mimic.transform.position + mimic.transform.TransformVector(crystalOffset));
            tick = 0;
        }
    }
}
