/*
 * Drives a toaster appliance in the Voltai fight that turns toward the player and fires toast
 * while the boss has it plugged in. AttackRoutine plugs in, starts ShootRoutine and then aims
 * every frame while active is true. ShootRoutine alternates between two muzzle points until the
 * boss's pluggedAppliance changes, then clears active. That ends the aiming loop and unplugs.
 * Unplugging tweens the toaster back to the local position recorded in Awake.
 */
using System.Collections;
using DG.Tweening;
using FMODUnity;
using NaughtyAttributes;
using UnityEngine;

public class VoltaiToaster : VoltaiAppliance
{
    [BoxGroup("Toaster Behavior")] public Transform massager;
    [BoxGroup("Toaster Behavior")] public Vector3 floatOffset;

    [BoxGroup("Toaster Behavior")] public float waitBeforeShoot;
    [BoxGroup("Toaster Behavior")] public float waitAfterShoot;

    [BoxGroup("Toaster Behavior")] public bool attacking;

    [BoxGroup("Toaster Behavior")] public float toastShotYield1 = 2;

    [BoxGroup("Toaster Behavior")] public float toastShotYield2 = 2;

    [BoxGroup("Toaster Behavior")] public Collider mainCollider;

    [BoxGroup("Toaster Behavior")] public float toastVelocity = 10;

    [BoxGroup("Toaster Behavior")] public ProjectileEntity toast;

    [BoxGroup("Toaster Behavior")] public Transform toastSpot1;
    [BoxGroup("Toaster Behavior")] public Transform toastSpot2;

    private int toastsShot = 0;

    protected override void Awake()
    {
        base.Awake();
        // Rest point for the float tweens, read after base.Awake from the scene placement.
        startingPosLocal = transform.localPosition;
    }
    
    public override IEnumerator AttackRoutine(Voltai voltai)
    {
        this.voltai = voltai;
        // Runs on the plug's own MonoBehaviour and waits for it to finish before Plug is called.
        yield return plug.StartCoroutine(plug.PlugInRoutine(voltai));
        Plug();
        StartCoroutine(ShootRoutine());
        //necessary wind up to prevent issue where toast shoots at intro
        yield return new WaitForSeconds(1);
        voltai.GetComponent<BossBanter>().TryPlayOnAnimationTrigger(4);
        // Ends when ShootRoutine sets active to false after the boss switches appliance.
        while (active)
        {
            AimAtPlayer();
            yield return null;
        }

        Unplug();
    }

    private IEnumerator ShootRoutine()
    {
        //necessary wind up to prevent issue where toast shoots at intro
        yield return new WaitForSeconds(2);
        // With the defaults of 2 and 2, shots go out about 2, 4 and 6 seconds after the routine
        // starts, alternating spot 1 and spot 2. The check runs once per pair, so a switch
        // mid-pair still lets the second shot fire.
        while (voltai.pluggedAppliance == this)
        {
            yield return new WaitForEndOfFrame();
            ShootToast(toastSpot1);
            yield return new WaitForSeconds(toastShotYield1);
            yield return new WaitForEndOfFrame();
            ShootToast(toastSpot2);
            yield return new WaitForSeconds(toastShotYield2);
        }
        active = false;
    }

    public override void Unplug()
    {
        FloatToIdlePosition();
        base.Unplug();
    }

    private void ShootToast(Transform toastSpot)
    {
        toastsShot++;
        var newProjectile = Instantiate(toast);
        newProjectile.transform.position = toastSpot.transform.position;
        
        newProjectile.transform.rotation = toastSpot.transform.rotation;
        newProjectile.Launch(voltai, toastSpot.transform.forward * toastVelocity);
        // Only the projectile's first physical collider ignores mainCollider, so the toast is not
        // stopped by the toaster's own body as it spawns.
        Physics.IgnoreCollision(newProjectile.physicalColliders[0], mainCollider);
        AudioManager.PlayOneShot("Voltai/Voltai_SpawnToast", toastSpot.position);
    }

    private void FloatToAttackPosition()
    {
        transform.DOLocalMove(startingPosLocal + floatOffset, 1).SetEase(Ease.InOutSine);
    }

    private void FloatToIdlePosition()
    {
        transform.DOLocalMove(startingPosLocal, .8f).SetEase(Ease.InSine);
        // Undoes the parent turn made by AimAtPlayer and zeroes this object's local rotation, over
        // the same 0.8 seconds as the move.
        transform.parent.DOLocalRotate(new Vector3(0, 90, 0), .8f).SetEase(Ease.InSine);
        transform.DOLocalRotate(Vector3.zero, .8f).SetEase(Ease.InSine);
    }

    private void AimAtPlayer()
    {
        if (!attacking)
        {
            // A Slerp by Time.deltaTime * 5 closes a share of the gap each frame, about 8% at 60
            // fps, so turning eases out. The parent only yaws because its target is flattened by
            // ZeroY, while the massager tracks the player in full 3D.
            transform.parent.forward = Vector3.Slerp(transform.parent.forward,
                (Player.singlePlayer.transform.position - transform.parent.position).ZeroY().normalized,
                Time.deltaTime * 5);
            massager.forward = Vector3.Slerp(
                massager.forward,
                Player.singlePlayer.transform.position - massager.position,
                Time.deltaTime * 5);
        }
    }
}
