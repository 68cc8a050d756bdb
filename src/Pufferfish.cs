/*
 * Crab with an inflated state mirrored to the animator's Inflated bool; MegaInflate also plays its
 * own animation, and being downed deflates it first. At Start, tetherEnd is replaced by the leg's
 * target transform, and spear yanks use a fixed distance of 10.
 */
using UnityEngine;
using NaughtyAttributes;
using DG.Tweening;

public class Pufferfish : Crab
{
    public Transform tetherStart;
    public Transform tetherEnd;
    public Transform weightTransform;
    public ProceduralLeg leg;

    [HideInInspector]
    public bool inflated = false;
    bool fixedUpdatePassed = false;
    protected override void Start()
    {
        base.Start();
        tetherEnd = leg.legTarget.transform;
    }

    public void MegaInflate()
    {
        Inflate();
        view.anim.Play("MegaInflate");
    }
    [Button]
    public void Inflate()
    {
        inflated = true;
        view.anim.SetBool("Inflated", inflated);
    }

    [Button]
    public void Deflate()
    {
        inflated = false;
        view.anim.SetBool("Inflated", inflated);
    }

    public override float spearYankDistance => 10f;

    protected override void PhysicsUpdate()
    {
        // Set on every physics step, before the base update runs.
        fixedUpdatePassed = true;
        base.PhysicsUpdate();
    }

    public override void GetDowned()
    {
        Deflate();
        base.GetDowned();
    }
}
