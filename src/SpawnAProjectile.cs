/*
 * Spawns a projectile aimed at the player rather than a plain copy, and does nothing unless
 * objectToSpawn has a ProjectileEntity.
 */
using UnityEngine;

public class SpawnAProjectile : SpawnAThing
{
    public float startingVelocity;

    protected override void Spawn()
    {
        ProjectileEntity pj = objectToSpawn.GetComponent<ProjectileEntity>();

        if (!pj) return;

        // The offset to the player's center is passed through ZeroY, normalized and scaled by
        // startingVelocity to give the launch velocity.
        Vector3 diff = (Player.singlePlayer.GetCenter() - transform.position);
        diff = diff.ZeroY().normalized * startingVelocity;

        ProjectileEntity newGO = ProjectileEntity.Create(pj, null, transform.position, Quaternion.identity, diff);
        newGO.homingTarget = Player.singlePlayer;
        newGO.transform.up = Vector3.up;
    }
}
