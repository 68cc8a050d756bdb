/*
 * Enemy ranged attack state. It fires an animation trigger and waits startLag. While
 * enemy.attacking holds, it keeps the pathfinding target on the target and forces aim for aimTime,
 * then waits endLag and exits. Entry needs a distance inside the entryRadius band, an optional
 * facing angle and optional line of sight. When those fail, a fallbackState that can enter takes
 * over, both in the entry check and in EnterState.
 */
using System.Collections;
using UnityEngine;

public class RangedAttackState : EnemyState
{
    [SerializeField, NaughtyAttributes.BoxGroup("Entry")]
    protected float entryAngle = -1;
    /// <summary>
    /// x is the minimum and y the maximum distance to the target, neither scaled by size.
    /// </summary>
    public Vector2 entryRadius;

    [NaughtyAttributes.BoxGroup("Behavior")]
    public float startLag = 0.5f;
    [NaughtyAttributes.BoxGroup("Behavior")]
    public float aimSpeedMultiplier = 1;
    [NaughtyAttributes.BoxGroup("Behavior")]
    public float aimTime = 0;
    [NaughtyAttributes.BoxGroup("Behavior")]
    public string animationTrigger = "Attack";
    [NaughtyAttributes.BoxGroup("Behavior")]
    public float endLag;
    [NaughtyAttributes.BoxGroup("Behavior")]
    public bool requireLineOfSight;
    [NaughtyAttributes.BoxGroup("Behavior")]
    public AIState fallbackState;

    public override string ToString()
    {
        if (!string.IsNullOrEmpty(name))
        {
            return name;
        }
        return animationTrigger;
    }

    public override bool CanEnterState()
    {
        return this.CanEnterState(true);
    }

    /// <summary>
    /// Collects results in CAN instead of returning early, so base.CanEnterState and both distance
    /// tests always run.
    /// </summary>
    public bool CanEnterState(bool fallback = true)
    {
        var CAN = true;
        var baseCan = base.CanEnterState();
        if (!baseCan)
        {
            CAN = false;
        }

        // Reads teltavexTarget without a null check, so a line-of-sight requirement needs a target to
        // be set.
        if (this.requireLineOfSight && !this.character.LineOfSight(this.character.teltavexTarget.GetCenter()))
        { 
            CAN = false;
        }

        var vectorToPlayer = this.enemy.vectorToTeltavexTarget;
        if (vectorToPlayer.magnitude > this.entryRadius.y)
        {
            CAN = false;
        }

        vectorToPlayer = this.enemy.vectorToTeltavexTarget;
        if (vectorToPlayer.magnitude < this.entryRadius.x)
        {
            CAN = false;
        }

        if (this.entryAngle != -1)
        {
            if (Vector3.Angle(this.enemy.transform.forward.ZeroY(), this.enemy.vectorToTeltavexTarget.ZeroY()) > this.entryAngle)
            {
                CAN = false;
            }
        }

        // Example: a target 2 units away with entryRadius (4, 12) fails. If fallbackState can
        // enter, this returns true and EnterState later redirects.
        if (fallback && CAN == false)
        {
            if (this.fallbackState && this.fallbackState.CanEnterState())
            {
                return true;
            }
        }

        return CAN;
    }

    /// <summary>
    /// True when the target is closer than the minimum range, the same bound StateIsValid rejects.
    /// </summary>
    public override bool chaseInvalidated
    {
        get
        {
            return this.enemy.vectorToTeltavexTarget.magnitude < this.entryRadius.x;
        }
    }

    public override void EnterState()
    {
        // Re-checked with fallback disabled. If this state fails and the fallback can enter, the
        // fallback is entered and this state is not. If neither can, base entry still proceeds.
        var canEnter = this.CanEnterState(false);
        if (!canEnter)
        {
            if (this.fallbackState && this.fallbackState.CanEnterState())
            {
                this.fallbackState.EnterState();
                return;
            }
        }

        base.EnterState();
    }

    protected override IEnumerator UpdateStateRoutine()
    {
        this.enemy.view.anim.SetTrigger(this.animationTrigger);
        // enemy.attacking is first tested only after this wait.
        yield return new WaitForSeconds(startLag);
        var t = 0f;
        // Leaves on the first frame enemy.attacking is false, so an attack that is already over
        // goes straight to the endLag wait.
        while (this.enemy.attacking)
        {
            t += Time.deltaTime;
            this.enemy.pathfindingTarget = this.enemy.teltavexTarget.transform.position;
            // Aim is forced only for the first aimTime seconds of the loop; with aimTime 0 it is
            // never forced.
            this.enemy.forceAimAtTarget = t < this.aimTime;
            this.enemy.aimSpeedMultiplier = this.aimSpeedMultiplier;
            // Pathfinding stays off each frame even though pathfindingTarget keeps tracking the
            // target.
            this.enemy.pathfinding = false;
            yield return null;
        }
        this.enemy.forceAimAtTarget = false;
        this.enemy.pathfinding = false;
        this.enemy.chaseSpeedMultiplier = 1;
        yield return new WaitForSeconds(this.endLag);
        this.ExitState();
    }

    /// <summary>
    /// A too-close target invalidates the state before base validity is consulted; the maximum
    /// range is not rechecked here.
    /// </summary>
    public override bool StateIsValid()
    {
        var vectorToPlayer = this.enemy.vectorToTeltavexTarget;
        if (vectorToPlayer.magnitude < this.entryRadius.x)
        {
            return false;
        }
        return base.StateIsValid();
    }

    protected override void OnBreak()
    {
        this.enemy.pathfinding = false;
        this.enemy.forceAimAtTarget = false;
        this.enemy.chaseSpeedMultiplier = 1;
        this.enemy.aimSpeedMultiplier = 1;
        this.enemy.view.anim.ResetTrigger(this.animationTrigger);
    }

    /// <summary>
    /// Drawn from this component's transform, not the enemy's.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(this.transform.position + this.transform.forward * entryRadius.x, 1);
        Gizmos.DrawLine(this.transform.position + this.transform.forward * this.entryRadius.x, this.transform.position + this.transform.forward * this.entryRadius.y);
        Gizmos.DrawWireSphere(this.transform.position + this.transform.forward * entryRadius.y, 1);
    }
}
