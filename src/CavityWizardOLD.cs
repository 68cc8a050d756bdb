/*
 * A GroundedWizardOLD that attacks with a steered lunge. AttackRoutine stops pathfinding, hands
 * LookAtPlayer and preBiteTime to WaitForFixed and fires the attack trigger; animation event 0
 * then starts BiteRoutine, which sets the body's velocity each fixed step for biteTime and
 * restores pathfinding two seconds later. AttackTrigger needs pathfinding and the player within
 * attackDistance and biteAngle, plus the height limit below.
 */
using System.Collections; using System.Collections.Generic;
using UnityEngine;

public class CavityWizardOLD : GroundedWizardOLD
{
    public float biteVelocity;
    public float biteAngle = 20f;

    public float preBiteTime = 1f;
    public float biteTime;
    public float biteRotationSpeed;

    public override void AnimationTrigger(int index)
    {
        if (index == 0)
        {
            // BITE
            StartCoroutine(BiteRoutine());
        }
    }

    protected void LookAtPlayer()
    {
        // Flattening the turned forward keeps the body upright.
        Vector3 fwd = Vector3.RotateTowards(transform.forward, vectorToPlayer, Mathf.Deg2Rad * biteRotationSpeed * Time.fixedDeltaTime, 0);
        transform.forward = fwd.ZeroY();
    }

    protected override IEnumerator AttackRoutine()
    {
        pathfinding = false;
        StartCoroutine(WaitForFixed(preBiteTime, LookAtPlayer));
        view.anim.SetTrigger(animTriggerAttack);
        yield return null;
    }

    IEnumerator BiteRoutine()
    {
        // move forward fast in a small radius
        float t = biteTime;
        // The lunge starts from the current facing, and the first step replaces the body's
        // velocity, vertical part included, with this vector.
        Vector3 vel = biteVelocity * transform.forward;
        while (t > 0)
        {
            rb.velocity =  vel;
            t -= Time.fixedDeltaTime;
            // Turns toward vectorToPlayer at most biteRotationSpeed degrees per second, e.g. 45 at
            // 0.02 s allows 0.9° per step; the next line keeps the speed and drops the vertical
            // part.
            Vector3 fwd = Vector3.RotateTowards(vel, vectorToPlayer, Mathf.Deg2Rad * biteRotationSpeed * Time.fixedDeltaTime, 0);
            vel = (fwd.normalized * vel.magnitude).ZeroY();
            transform.forward = vel;
            yield return new WaitForFixedUpdate();
        }
        yield return new WaitForSeconds(2f);
        pathfinding = true;
    }

    protected override bool AttackTrigger()
    {
        if (pathfinding)
        {
            //physics raycast. If player is close enough...
            if (vectorToPlayer.magnitude < attackDistance && Vector3.Angle(transform.forward, vectorToPlayer) < biteAngle) 
            {
                // The height check uses the single player, not the teltavex target. The difference
                // must be under 1.5.
                return Mathf.Abs(transform.position.y - Player.singlePlayer.transform.position.y) < 1.5f;
            }
        }
        return false;
    }
}
