/*
 * Runs the hair dryer's attack. After the plug seats itself in the boss, a shoot loop sets the
 * animator's Shoot trigger at random intervals while the boss still reports this appliance as
 * plugged, and every frame the dryer turns toward the player. Three seconds after the boss lets
 * go, active clears, the attack loop ends, and the dryer floats back to its idle pose while its
 * plug pops out. Shoot fires one projectile, with a spread that grows with distance.
 */
using DG.Tweening;
using FMODUnity;
using NaughtyAttributes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VoltaiHairDryer : VoltaiAppliance
{
    [BoxGroup("Shoot Behavior")] public float maxTargetingRandomization;
    [BoxGroup("Shoot Behavior")] public Vector3 aimCorrection;
    [BoxGroup("Shoot Behavior")] public float waitBeforeShoot;
    [BoxGroup("Shoot Behavior")] public float waitAfterShoot;
    [BoxGroup("Shoot Behavior")] public Transform projectileSpawn;
    [BoxGroup("Shoot Behavior")] public ProjectileEntity projectile;
    [BoxGroup("Shoot Behavior")] public float projectileSpeed;
    [BoxGroup("Shoot Behavior")] public ParticleSystem particle;
    [BoxGroup("Shoot Behavior")] public Vector2 randomShootInterval;
    public Vector2 pivotAimClamp;
    public AnimationCurve extraHeightCurve;
    protected override void Awake()
    {
        base.Awake();
        startingPosLocal = transform.localPosition;
    }
    public override IEnumerator AttackRoutine(Voltai voltai)
    {
        this.voltai = voltai;
        // Waits for the plug to seat; PlugInRoutine ends at once if the boss is already dead.
        yield return plug.StartCoroutine(plug.PlugInRoutine(voltai));
        // Started before Plug; it waits two seconds before its first trigger anyway.
        StartCoroutine(ShootRoutine());
        Plug();
        yield return new WaitForSeconds(1);
        // The boss may have been destroyed during the one-second wait.
        if (voltai)
        {
            voltai.GetComponent<BossBanter>().TryPlayOnAnimationTrigger(2);
        }
        while (active)
        {
            AimAtPlayer();
            yield return null;
        }
        // Reached once ShootRoutine clears active.
        Unplug();
    }
    public override void Unplug()
    {
        FloatToIdlePosition();
        base.Unplug();
    }
    IEnumerator ShootRoutine()
    {
        yield return new WaitForSeconds(2);
        float start = Time.time;
        // If the boss has not marked this appliance as plugged by the end of the first two
        // seconds, no shot is triggered and active clears five seconds after the start.
        while (voltai.pluggedAppliance == this)
        {
            anim.SetTrigger("Shoot");
            yield return new WaitForSeconds(Random.Range(randomShootInterval.x, randomShootInterval.y));
        }
        yield return new WaitForSeconds(3);
        active = false;
    }
    void FloatToIdlePosition()
    {
        // Tweens the pivot back to yaw 90 and the body to no rotation over 2 seconds, and the
        // height to the curve's value at 1 over 1 second.
        transform.parent.DOLocalRotate(new Vector3(0, 90, 0), 2).SetEase(Ease.InSine);
        transform.DOLocalRotate(Vector3.zero, 2).SetEase(Ease.InSine);
        transform.DOLocalMove(new Vector3(transform.localPosition.x, extraHeightCurve.Evaluate(1), transform.localPosition.z), 1);
    }
    void AimAtPlayer()
    {
        // The pivot yaws toward the player at a rate of 5 per second of frame time and is then
        // clamped to pivotAimClamp. localEulerAngles.y reads back between 0 and 360, so the clamp
        // limits use that range.
        transform.parent.forward = Vector3.Slerp(transform.parent.forward, Util.ZeroY(Player.singlePlayer.transform.position - transform.parent.position).normalized, Time.deltaTime * 5);
        Vector3 pivotEuler = transform.parent.localEulerAngles;
        pivotEuler.y = Mathf.Clamp(pivotEuler.y, pivotAimClamp.x, pivotAimClamp.y);
        transform.parent.localEulerAngles = pivotEuler;
        Vector3 toPlayer = Player.singlePlayer.transform.position - transform.position;

        Vector3 correctedIdea = Player.singlePlayer.transform.position - projectileSpawn.position;
        // The angle between the line to the player from the body and the line from the muzzle is
        // added as pitch, to make up for the muzzle offset.
        float angle = Vector3.Angle(toPlayer, correctedIdea);
        transform.forward = toPlayer;
        transform.Rotate(new Vector3(Mathf.Abs(angle), 0, 0), Space.Self);

        // Height follows extraHeightCurve at where the clamped yaw falls between the limits: 0 at
        // pivotAimClamp.x, 1 at pivotAimClamp.y.
        transform.localPosition = new Vector3(transform.localPosition.x, extraHeightCurve.Evaluate(Mathf.InverseLerp(pivotAimClamp.x, pivotAimClamp.y, pivotEuler.y)), transform.localPosition.z);
    }
    public void Shoot()
    {
        Vector2 randomTarget = Random.insideUnitCircle * maxTargetingRandomization;
        // The random offset is scaled by the muzzle-to-player distance, so the spread keeps a
        // steady angle. With maxTargetingRandomization 0.1 and a distance of 20, the aim point
        // lands up to 2 units off.
        Vector3 targetPositon = Player.singlePlayer.transform.position + new Vector3(randomTarget.x, 0, randomTarget.y) * Vector3.Distance(projectileSpawn.position, Player.singlePlayer.transform.position);
        AudioManager.PlayOneShot("Voltai/voltai_hairFire", projectileSpawn.position);
        particle.Play();
        ProjectileEntity newProjectile = Instantiate(projectile);
        newProjectile.transform.position = projectileSpawn.position;
        newProjectile.Launch(voltai, (targetPositon - projectileSpawn.position).normalized * projectileSpeed);
    }
}
