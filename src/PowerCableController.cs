/*
 * Shows power running along a cable. When power turns on, a shader value and an audio positioner
 * on the spline go from 0 to 1 over splineLength / powerSpeed seconds. The object's tag also
 * switches with the power state.
 */
using DG.Tweening;
using Dreamteck.Splines;
using NaughtyAttributes;
using UnityEngine;

public class PowerCableController : ProgressReaderBase
{
    [SerializeField]
    private MeshRenderer mr;
    [SerializeField]
    private SplineComputer spline;
    [SerializeField]
    private SplinePositioner sfxSplinePositioner;
    [SerializeField]
    private float powerSpeed = 50f;

    private float splineLength;

    [SerializeField]
    private bool forcePoweredOn;

    private bool powered;

    void Awake()
    {
        // The length is measured once here and also sets the animation time; a 100 unit spline at
        // speed 50 animates for 2 seconds.
        splineLength = (float)spline.CalculateLength();
        mr.material.SetFloat("_Length", splineLength);
        mr.material.SetFloat("_Anim", 0f);
    }

    public override void UpdateState(ProgressData data)
    {
        if (boolIsPowered)
        {
            // Animates only on an off-to-on change; a cable that is already powered or forced on
            // jumps straight to 1.
            if (!powered && !forcePoweredOn)
            {
                mr.material.SetFloat("_Anim", 0f);
                mr.material.DOFloat(1f, "_Anim", splineLength / powerSpeed);

                DOTween.To(() => sfxSplinePositioner.GetPercent(), x => sfxSplinePositioner.SetPercent(x), 1.0f, splineLength / powerSpeed);
            }
            else
            {
                mr.material.SetFloat("_Anim", 1f);
            }
        }
        else
        {
            // Stops any running tween on the material before resetting, so an unfinished power-up
            // cannot push the value back up.
            mr.material.DOKill();
            mr.material.SetFloat("_Anim", 0f);
        }

        powered = boolIsPowered;

        // Powered cables are tagged Electric and unpowered ones Slippery.
        gameObject.tag = powered ? "Electric" : "Slippery";

        base.UpdateState(data);
    }

    public virtual bool boolIsPowered
    {
        get
        {
            // forcePoweredOn overrides the progress data.
            if (forcePoweredOn) return true;
            return GameManager.instance.activeCrabfile.progressData[ParseChoice(myChoice)].unlocked;
        }
    }
}
