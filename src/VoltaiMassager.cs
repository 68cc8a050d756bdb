/*
 * Runs the massager's attack. Once the plug seats, Plug starts the effect and enables the hitbox
 * object, and each frame the massager tracks the player unless poking is set. A watcher polls once
 * a second and clears active when the boss no longer reports this appliance as plugged. That ends
 * the attack loop, and Unplug then stops the effect, hides the hitbox and floats the massager back
 * to idle.
 */
using DG.Tweening;
using FMODUnity;
using NaughtyAttributes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VoltaiMassager : VoltaiAppliance
{
    [BoxGroup("Massager Behavior")] public Transform massager;
    [BoxGroup("Massager Behavior")] public Vector3 floatOffset;
    [BoxGroup("Massager Behavior")] public float waitBeforeShoot;
    [BoxGroup("Massager Behavior")] public float waitAfterShoot;
    [BoxGroup("Massager Behavior")] public bool poking;
    [BoxGroup("Massager Behavior")] public ParticleSystem vfx;
    [BoxGroup("Massager Behavior")] public GameObject hitbox;
    [BoxGroup("Massager Behavior")] public Vector2 randomShootTimes;
    Vector3 startingRotLocal;
    public Vector2 pivotAimClamp;
    public AnimationCurve extraHeightCurve;
    protected override void Awake()
    {
        base.Awake();
        startingPosLocal = transform.localPosition;
        // Captured so FloatToIdlePosition can tween the head back to its starting local rotation.
        startingRotLocal = massager.localEulerAngles;
    }
    public override IEnumerator AttackRoutine(Voltai voltai)
    {
        this.voltai = voltai;
        yield return plug.StartCoroutine(plug.PlugInRoutine(voltai));
        Plug();
        StartCoroutine(ShootRoutine());
        voltai.GetComponent<BossBanter>().TryPlayOnAnimationTrigger(1);
        while (active)
        {
            AimAtPlayer();
            yield return null;
        }
        Unplug();
    }
    public override void Plug()
    {
        vfx.Play();
        hitbox.SetActive(true);
        base.Plug();
    }
    public override void Unplug()
    {
        FloatToIdlePosition();
        vfx.Stop();
        hitbox.SetActive(false);
        base.Unplug();
    }
    IEnumerator ShootRoutine()
    {
        float start = Time.time;
        while (voltai.pluggedAppliance == this)
        {
            // Because of the one-second poll, active can clear up to a second after the boss lets
            // go.
            yield return new WaitForSeconds(1);
        }
        active = false;
    }
    void FloatToIdlePosition()
    {
        // Over 2 seconds the pivot returns to yaw 90 and the head to its starting rotation; over 1
        // second the height returns to the curve's value at 1.
        transform.parent.DOLocalRotate(new Vector3(0, 90, 0), 2).SetEase(Ease.InOutCubic);
        massager.DOLocalRotate(startingRotLocal, 2).SetEase(Ease.InOutCubic);
        transform.DOLocalMove(new Vector3(transform.localPosition.x, extraHeightCurve.Evaluate(1), transform.localPosition.z), 1);
    }
    void AimAtPlayer()
    {
        // While poking is true, aim and height stay frozen.
        if (!poking)
        {
            transform.parent.forward = Vector3.Slerp(transform.parent.forward, Util.ZeroY(Player.singlePlayer.transform.position - transform.parent.position).normalized, Time.deltaTime * 5);
            Vector3 pivotEuler = transform.parent.localEulerAngles;
            pivotEuler.y = Mathf.Clamp(pivotEuler.y, pivotAimClamp.x, pivotAimClamp.y);
            transform.parent.localEulerAngles = pivotEuler;

            // The head turns more slowly than the pivot, at a rate of 2 per second of frame time,
            // and can pitch as well as yaw.
            massager.forward = Vector3.Slerp(massager.forward, Player.singlePlayer.transform.position - massager.position, Time.deltaTime * 2);
            // Height follows extraHeightCurve at where the clamped yaw falls between the two
            // limits.
            transform.localPosition = new Vector3(transform.localPosition.x, extraHeightCurve.Evaluate(Mathf.InverseLerp(pivotAimClamp.x, pivotAimClamp.y, pivotEuler.y)), transform.localPosition.z);
        }
    }
}
