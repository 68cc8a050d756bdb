/*
 * A GroundedWizard that attacks with a steered lunge. AttackTrigger allows an attack only while
 * pathfinding, with the player within attackDistance, within biteAngle of forward and within 1.5
 * units of the teltavex target's height. AttackRoutine then stops pathfinding, hands LookAtPlayer
 * and preBiteTime to WaitForFixed and fires the attack trigger; animation event 0 starts
 * BiteRoutine, which drives the lunge and turns pathfinding back on two seconds after it ends.
 */
using System.Collections; using System.Collections.Generic;
using UnityEngine;

public class CavityWizard : GroundedWizard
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
        Vector3 vel = biteVelocity * transform.forward;
        // If biteTime is zero or less the loop is skipped, and this horizontal stop is the only
        // velocity change.
        rb.velocity = new Vector3(0, rb.velocity.y, 0);
        while (t > 0)
        {
            rb.velocity =  vel;
            t -= Time.fixedDeltaTime;
            // Steering is capped at biteRotationSpeed degrees per second, e.g. 90 at 0.02 s allows
            // 1.8° per step.
            Vector3 fwd = Vector3.RotateTowards(vel, vectorToPlayer.ZeroY(), Mathf.Deg2Rad * biteRotationSpeed * Time.fixedDeltaTime, 0);
            // Keeps the lunge speed and flattens the direction to horizontal.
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
                return Mathf.Abs(transform.position.y - teltavexTarget.transform.position.y) < 1.5f;
            }
        }
        return false;
    }
}
