/*
 * Projectile that leaves a gunk puddle at its position when it explodes, without calling the base
 * Explode.
 */
using UnityEngine;

public class GlobProjectile : ProjectileEntity
{
    public GameObject gunkPuddle;
    protected override void Explode()
    {
        Instantiate(gunkPuddle, transform.position, Quaternion.identity);
    }
}
