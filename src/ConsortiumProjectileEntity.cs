using UnityEngine;

public class ConsortiumProjectileEntity : ProjectileEntity
{
    public int particleCount = 12;
    public float particleSpeed = 10f;
    public ProjectileEntity projectileOnImpact;

    bool hitOil;

    protected override void BreakOnHit() {
        base.BreakOnHit();
        // hitOil was stored on collision before the base handler ran. The puddle may be gone by
        // now.
        if (hitOil) {
            RingOfFire();
        }
    }

    protected override void OnCollisionEnter(Collision coll)
    {
        // If we hit an oil puddle, store that value, as it may be destroyed on impact and no longer queryable
        if (coll.collider.GetComponent<SludgeTrigger>()) hitOil = true;
        base.OnCollisionEnter(coll);
    }

    void RingOfFire() {
        for (int i = 0; i < particleCount; i++) {
            // Even yaw spacing: with 12 particles, i=3 gives 90 degrees. Each projectile moves
            // horizontally at particleSpeed.
            var rot = Quaternion.Euler(0, ((float)i / particleCount) * 360, 0);
            var dir = rot * Vector3.forward * particleSpeed;
            Create(projectileOnImpact, source, transform.position, rot, dir);
        }
    }
}
