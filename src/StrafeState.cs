/*
 * Moves the enemy sideways around the teltavex target while pathfinding, each frame aiming at a
 * point five units along a strafe vector turned slightly toward the target. A strafe lasts a
 * random strafeTime, is extended while the queued next state cannot yet be entered, and ends as
 * soon as the enemy is hit, which the OnEntityHit subscription records in wasHit. Moving beyond
 * returnToIdleDistance, passing the extended time limit or facing a cliff sends the enemy to
 * idleState instead.
 */
using System.Collections;
using PelbeLia;
using NaughtyAttributes;
using UnityEngine;

/// <summary>
/// Circles the teltavex target sideways for a random time, alternating direction on each entry.
/// </summary>
public class StrafeState : EnemyState
{
    /// <summary>
    /// In this file only OnDrawGizmos reads this field; StateIsValid checks only maxEntryDistance.
    /// </summary>
    public float minEntryDistance = 8f;

    public float maxEntryDistance = 30;
    public float returnToIdleDistance = 60f;

    public float speedMultiplier = 1f;
    public float ledgeAvoidanceHeight = 6;
    public float ledgeAvoidanceDistance = 8;

    public Vector2 minMaxStrafeTime;
    public AIState idleState;
    public float delayOnEnd;

    private float currentNotMovingTime;
    private Vector3 previousStaticPosition;

    public bool lookInStrafeDirection;
    
    private bool wasHit;

    /// <summary>
    /// Starts at 0, then holds 1 or -1 and flips on each entry, so consecutive strafes alternate
    /// direction.
    /// </summary>
    private int coinflip;

    public override string ToString()
    {
        return "Strafe";
    }

    protected override IEnumerator UpdateStateRoutine()
    {
        wasHit = false;
        
        yield return null;

        enemy.pathfinding = true;
        enemy.teltavex = true;
        if (coinflip == 0)
        {
            coinflip = Util.Coinflip() ? 1 : -1;
        }
        else
        {
            coinflip = (coinflip == 1) ? -1 : 1;
        }
        int dir = coinflip;
        float t = 0;
        enemy.chaseSpeedMultiplier = speedMultiplier;

        float strafeTime = Random.Range(minMaxStrafeTime.x, minMaxStrafeTime.y);
        // Example: a range of (2, 5) and a roll of 3 give strafeTime 3 and a hard cap of 6
        // seconds, which is the roll plus the width of the range.
        float extraStrafeTime = strafeTime + minMaxStrafeTime.y - minMaxStrafeTime.x;

        // Strafing continues past strafeTime only while a queued _next cannot yet be entered; with
        // nothing queued it stops at strafeTime.
        while (!wasHit && 
               (t < strafeTime || _next != null && !_next.CanEnterState()))
        {
            Vector3 strafeVector = GetStrafeVector(dir);

            if (lookInStrafeDirection)
            {
                enemy.lookVector = strafeVector;
            }
            else
            {
                enemy.lookVector = enemy.vectorToTeltavexTarget;
            }
            
            enemy.pathfindingTarget = enemy.transform.position + strafeVector * 5;
            if (enemy.canSwim)
            {
                // Swimming enemies aim at the target's height instead of their own.
                enemy.pathfindingTarget.y = enemy.teltavexTargetPosition.y;
            }

            t += Time.deltaTime;

            if (enemy.vectorToTeltavexTarget.magnitude > returnToIdleDistance ||
                t >= extraStrafeTime || enemy.timeFacedCliff > 0)
            {
                yield return WaitFor(delayOnEnd, LookAtTeltavexTarget);

                idleState.EnterState();
                Break();
                yield return null;
                yield break;
            }

            yield return null;
        }

        // If the strafe ended with nothing queued, a state is picked before entering it.
        if (_next == null)
        {
            PickNextState(true);
        }

        _next.EnterState();
    }

    public override bool StateIsValid()
    {
        if (enemy.vectorToTeltavexTarget.magnitude > maxEntryDistance) return false;
        return base.StateIsValid();
    }

    protected override void OnBreak()
    {
        enemy.pathfinding = false;
        enemy.chaseSpeedMultiplier = 1;

        enemy.ResetLedgeAvoidance();
    }

    /// <summary>
    /// The rotation is in degrees, despite its name. Example: a target 25 units away on the flat
    /// gives 55 / 5 = 11, so forward is the target direction turned 79 degrees. Below 5 units the
    /// divisor stays at sqrt(5), about 2.24, which gives about 24.6 degrees. Because the turn is
    /// less than 90 degrees, each step also closes in on the target. The vector's length equals the
    /// flat distance to the target.
    /// </summary>
    public Vector3 GetStrafeVector(int dir)
    {
        
        Vector3 desiredPositionVector = enemy.teltavexTargetPosition - enemy.GetCenter();
        Vector3 desiredPositionVectorFlat = Util.ZeroY(desiredPositionVector);
        // angle ~13 => 3.9 ~ 5.2
        // angle ~30 => 4.9 ~ 7.1
        // angle ~45 => 7.4 ~ 10.2
        float radianRotation = 55 / (Mathf.Sqrt(Mathf.Max(desiredPositionVectorFlat.magnitude, 5)));

        Vector3 forward = Quaternion.AngleAxis(90 - radianRotation, Vector3.up) * desiredPositionVectorFlat;
        Vector3 backward = Quaternion.AngleAxis(-90 + radianRotation, Vector3.up) * desiredPositionVectorFlat;

        return dir > 0 ? forward : backward;
    }

    protected override void OnEnable()
    {
        if (Application.isPlaying)
        {
            GameManager.events.OnEntityHit += TestEntityHit;
        }
    }

    protected override void OnDisable()
    {
        if (Application.isPlaying)
        {
            GameManager.events.OnEntityHit -= TestEntityHit;
        }
    }

    /// <summary>
    /// Any hit on this enemy ends the strafe loop at its next check; the enemy then moves on to the
    /// next state rather than to idleState.
    /// </summary>
    void TestEntityHit(HitEvent e)
    {
        if (e.target == enemy)
        {
            wasHit = true;
        }
    }

    // Debug
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(enemy.transform.position + enemy.transform.forward * minEntryDistance, 1f);
        Gizmos.DrawWireSphere(enemy.transform.position + enemy.transform.forward * maxEntryDistance, 1f);
    }
}
