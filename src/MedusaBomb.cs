/*
 * A projectile that detonates near the player: each update checks distance to the player's center
 * and, unless on the player team, calls BreakOnHit.
 */
using UnityEngine;

public class MedusaBomb : ProjectileEntity
{
    public float triggerRadius = 5;

    protected override void BreakOnHit()
    {
        // The broken flag makes this run once; it plays Explode and freezes the body.
        if (broken) return;

        broken = true;
        view.anim.Play("Explode");
        rb.isKinematic = true;
        rb.velocity = Vector3.zero;
    }

    protected override void UpdateEntity()
    {
        base.UpdateEntity();

        if (Vector3.Distance(transform.position, Player.singlePlayer.GetCenter()) < triggerRadius && team != TEAM.Player)
        {
            BreakOnHit();
        }
    }

    protected void Break()
    {
        //Stop event
        if (travelEventEmitter)
        {
            travelEventEmitter.Stop();
        }

        //Hide Hazard
        if (projectileObject)
        {
            projectileObject.SetActive(false);
        }

        // ExplodeVFX
        if (!isQuitting)
        {
            if (breakFX)
            {
                breakFX.SetActive(true);
                // Detached so the break effect survives the object's destruction one second later.
                breakFX.transform.SetParent(null);
            }
            Explode();
        }
        Destroy(gameObject, 1);
    }
}
