/*
 * Runs a crab boss that stays still and undamageable until ActivateMoltedKing turns on its brain
 * and physics. Spearing and damage wait for teltavex, and focusing waits for a visible renderer.
 * It adds a kill-check for grabs, a ground shockwave projectile and a death that clears an
 * animation layer.
 */
using NaughtyAttributes;
using UnityEngine;

public class MoltedKing : Crab
{
    public override bool canBeFocused => base.canBeFocused && view.mainRenderer.enabled;
    /// <summary>
    /// Cannot be speared or damaged until teltavex, so it stays immune while dormant.
    /// </summary>
    public override bool currentlySpearable => base.currentlySpearable && teltavex;
    public override bool canBeDamaged => base.canBeDamaged && teltavex;
    public float executeHPThreshold = 160;
    [BoxGroup("Ground Shockwave")]
    public ProjectileEntity groundShockwaveObject;
    [BoxGroup("Ground Shockwave")]
    public Transform groundShockwaveSpawnPosition;
    [BoxGroup("Ground Shockwave")]
    public MeshRenderer groundMR;
    /// <summary>
    /// Brain, non-kinematic physics and the end of invincibility are switched on together.
    /// </summary>
    public void ActivateMoltedKing() {
        PelbeLia.Teltavex.LogError("Does this work");
        hasBrain = true;
        rb.isKinematic = false;
        CancelInvincibility();
    }
    public override void GrabEntity(Entity e, Transform grabTransform, Transform grabCameraTransform = null) {
        // The animator learns whether this grab will execute: targets at or below 160 health by
        // default.
        view.anim.SetBool("GrabWillKill", e.health <= executeHPThreshold);
        base.GrabEntity(e, grabTransform, grabCameraTransform);
    }

    public void StartBossfightVisuals() {
        bossScript.StartVisuals();
    }

    public void GroundShockwave() {
        ProjectileEntity proj = Instantiate(groundShockwaveObject);
        // The shockwave is launched with zero velocity and moved to the spawn point after
        // launching. It is handed the ground renderer it works with.
        proj.Launch(this, Vector3.zero, null, false);
        proj.transform.position = groundShockwaveSpawnPosition.position;
        proj.GetComponent<GroundShockwave>().groundMR = groundMR;
    }

    public override void Die(HitEvent killEvent) {
        // Animation layer 1 is zeroed before base death handling, so its pose stops blending into
        // the death.
        view.anim.SetLayerWeight(1, 0);
        base.Die(killEvent);
    }
}
