/*
 * Ring projectile that, after the base movement update each physics step, turns its hitbox rotator
 * to face the player flat on the XZ plane.
 */
using UnityEngine;

public class RingProjectileEntity : ProjectileEntity {
    public Transform hitboxRotator;

    protected override void FixedUpdate() {
        base.FixedUpdate();
        hitboxRotator.forward = Util.ZeroY(Player.singlePlayer.transform.position - transform.position);
    }
}
