/*
 * Enemy retreat state, entered when the target is close and roughly ahead and no cliff is found
 * behind. It plays or crossfades to the retreat animation, turns pathfinding off, optionally
 * forces aim, waits endDelay via LookAtTeltavexTarget, then stops any lunge and exits.
 */
using System.Collections;
using UnityEngine;

public class RetreatState : EnemyState
{
    public string animationName = "Retreat";
    /// <summary>
    /// Degrees; -1 disables the facing check.
    /// </summary>
    public float entryAngle = 45;
    public float entryRadius = 7;
    public float avoidCliffDistance = 10;

    [ShowFixedFrames]
    public float endDelay;

    public bool aim;
    public float crossFadeTime;

    public override bool CanEnterState()
    {
        var vectorToPlayer = this.enemy.vectorToTeltavexTarget;
        if (vectorToPlayer.magnitude > this.entryRadius)
        {
            return false;
        }
        // Probes along -forward, up to avoidCliffDistance, with a fixed third argument of 3.
        if (this.enemy.FacingCliff(-this.enemy.transform.forward, this.avoidCliffDistance, 3f))
        {
            return false;
        }
        if (this.entryAngle != -1)
        {
            if (Vector3.Angle(this.enemy.transform.forward.ZeroY(), this.enemy.vectorToTeltavexTarget.ZeroY()) > this.entryAngle)
            {
                return false;
            }
        }
        return base.CanEnterState();
    }

    protected override IEnumerator UpdateStateRoutine()
    {
        // A positive crossFadeTime blends in over that many seconds; zero or negative switches to
        // the animation at once.
        if (this.crossFadeTime > 0)
        {
            this.enemy.view.anim.CrossFadeInFixedTime(this.animationName, this.crossFadeTime);
        }
        else
        {
            this.enemy.view.anim.Play(this.animationName);
        }
        this.enemy.pathfinding = false;
        this.enemy.forceAimAtTarget = this.aim;
        // Two frames pass before the endDelay wait begins.
        yield return null;
        yield return null;

        
        yield return WaitFor(this.endDelay, LookAtTeltavexTarget);
        this.enemy.forceAimAtTarget = false;
        this.enemy.StopLunge(false);
        this.ExitState();
    }
}
