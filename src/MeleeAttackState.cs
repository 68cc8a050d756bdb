/*
 * Enemy melee attack state. CanEnterState gates entry by distance, the vertical offset for
 * swimmers, facing angle and cliffs. UpdateStateRoutine then fires the animation, sets the enemy's
 * aim, pathfinding and chase speed, and loops each frame while the attack is active, steering by
 * the chosen chase mode. Afterwards it clears movement, waits out endLag, undoes the aim offset
 * and exits. OnBreak resets those enemy settings when the state is interrupted, and subclasses
 * tune the loop through attackActive, chaseActive, readyToSetBool and currentAimSpeed.
 */
using System.Collections;
using UnityEngine;
using NaughtyAttributes;

public class MeleeAttackState : EnemyState
{
    /// <summary>
    /// Trigger ends the attack when enemy.attacking goes false. Time ends it at endAttackTime and
    /// also drives animationBool.
    /// </summary>
    public enum ANIMATIONMODE
    {
        Trigger,
        Time
    }
    /// <summary>
    /// Player steers relative to the target using the preferred radius band. Forward aims along the
    /// enemy's facing as it is each frame. StartingForward keeps the facing captured when the
    /// routine began.
    /// </summary>
    public enum CHASEMODE
    {
        Player,
        Forward,
        StartingForward
    }

    [BoxGroup("Behavior")]
    public ANIMATIONMODE animationMode;
    [BoxGroup("Behavior")]
    public string animationTrigger = "Attack";
    /// <summary>
    /// Used only in Time mode: set true during the attack, and set false when the loop ends or on
    /// break.
    /// </summary>
    [BoxGroup("Behavior")]
    public string animationBool = "";
    [BoxGroup("Behavior")]
    [ShowIf("isBoolMode")]
    [ShowFixedFrames]
    public float attackTime;
    [BoxGroup("Behavior")]
    [ShowFixedFrames]
    public float endLag;
    /// <summary>
    /// When true, forceAimAtTarget is set again on every frame of endLag.
    /// </summary>
    [BoxGroup("Behavior")]
    public bool aimDuringEndLag;
    [BoxGroup("Behavior")]
    public bool blockIfFacingCliff;
    [BoxGroup("Behavior")]
    [ShowIf("blockIfFacingCliff")]
    public float maxCliffHeight;
    [SerializeField, BoxGroup("Entry")]
    protected float entryAngle = -1;

    [SerializeField, BoxGroup("Entry")]
    protected float entryRadius;

    [ReadOnly]
    public float endAttackTime;

    /// <summary>
    /// Captured at routine start for StartingForward only, and not read by the other modes.
    /// </summary>
    Vector3 forwardDirection;

    [BoxGroup("Chase")]
    public CHASEMODE chaseMode;
    [BoxGroup("Chase")]
    public float chaseSpeed = 1;
    [BoxGroup("Chase")]
    [ShowFixedFrames]
    public float chaseTime;
    /// <summary>
    /// Copied to enemy.teltavexTargetOffset at start and reset to zero in OnBreak.
    /// </summary>
    [BoxGroup("Chase")]
    public Vector3 chaseTargetOffset;
    [BoxGroup("Chase")]
    public Character.PATHFINDINGMODE pathfindingMode;

    [BoxGroup("Aim")]
    public float aimSpeedMultiplier = 1;
    [BoxGroup("Aim")]
    [ShowFixedFrames]
    public float aimTime;
    /// <summary>
    /// Copied to enemy.aimOffset at start. On exit, lookVector is rotated around Y by its negative.
    /// </summary>
    [BoxGroup("Aim")]
    public float preferredAimAngle;

    /// <summary>
    /// Seconds since the routine started, advanced at the top of each loop pass. It is compared
    /// against chaseTime, aimTime, chaseDelay and the 0.5 s minimum.
    /// </summary>
    protected float t;

    /// <summary>
    /// Ensures SetBool(true) is sent only once per run.
    /// </summary>
    bool setAnimationBool;

    /// <summary>
    /// Falls back to the trigger name when the object has no name.
    /// </summary>
    public override string ToString()
    {
        if (!string.IsNullOrEmpty(name))
        {
            return name;
        }
        return animationTrigger;
    }

    [SerializeField,BoxGroup("Behavior")]
    protected Vector2 preferredRadiusMinMax = Vector2.zero;

    /// <summary>
    /// Example: (2, 5) with sizeScalar 1.5 gives (3, 7.5).
    /// </summary>
    protected Vector2 scaledPreferredRadius
    {
        get
        {
            return this.preferredRadiusMinMax * this.enemy.sizeScalar;
        }
    }
  
    public void SetEntryRadius(float f)
    {
        this.entryRadius = f;
    }

    [ShowNativeProperty]
    protected float scaledEntryRadius
    {
        get
        {
            if(this.enemy)
            {
                return this.entryRadius * this.enemy.sizeScalar;
            }
            return this.entryRadius;
        }
    }

    /// <summary>
    /// Each local check can veto entry on its own; base.CanEnterState is consulted only after all
    /// of them pass.
    /// </summary>
    public override bool CanEnterState()
    {
        if(this.enemy.vectorToTeltavexTarget.magnitude > this.scaledEntryRadius)
        {
            return false;
        }
        // Swimming enemies refuse entry when the target's y offset from them exceeds 0.5.
        if(this.enemy.canSwim && this.enemy.vectorToTeltavexTarget.y > 0.5f)
        {
            return false;
        }
        if (this.entryAngle != -1)
        {
            if(Vector3.Angle(this.enemy.transform.forward.ZeroY(), this.enemy.vectorToTeltavexTarget.ZeroY()) > this.entryAngle)
            {
                return false;
            }
        }
        // Uses a fixed 6-unit distance along the current facing, whereas StateIsValid uses the
        // enemy's current ledge avoidance distance.
        if (this.blockIfFacingCliff && this.enemy.FacingCliff(this.enemy.transform.forward, 6f, maxCliffHeight))
        {
            return false;
        }
        return base.CanEnterState();
    }

    [ContextMenu("Debug print enter state")]
    public void PrintCanEnterState()
    {
        var FACING_CLIFF = "";
        var IN_RELATIVE_RADIUS = this.enemy.vectorToTeltavexTarget.magnitude + "/" + this.scaledEntryRadius;
        if (this.blockIfFacingCliff)
        {
            FACING_CLIFF = this.enemy.FacingCliff(this.enemy.transform.forward, 6f, maxCliffHeight).GetHashCode().ToString();
        }
        var IN_ANGLE = "";
        if (this.entryAngle != -1)
        {
            IN_ANGLE = Vector3.Angle(this.enemy.transform.forward.ZeroY(), this.enemy.vectorToTeltavexTarget.ZeroY()).ToString() + "/" + this.entryAngle;
        }
    }

    /// <summary>
    /// The cliff check runs only when the base already reports the state as valid, so it can only
    /// turn true into false.
    /// </summary>
    public override bool StateIsValid()
    {
        var GENERIC_VALIDITY = base.StateIsValid();
        if (GENERIC_VALIDITY)
        {
            if (this.blockIfFacingCliff && this.enemy.FacingCliff(this.enemy.transform.forward, this.enemy.currentLedgeAvoidanceDistance, maxCliffHeight))
            {
                return false;
            }
        }
        return GENERIC_VALIDITY;
    }

    /// <summary>
    /// Read by the ShowIf on attackTime; it is true in Time mode.
    /// </summary>
    private bool isBoolMode
    {
        get
        {
            return this.animationMode == ANIMATIONMODE.Time;
        }
    }

    /// <summary>
    /// Example in Time mode: the routine starts at 12.0 with attackTime 0.8, so this stays true
    /// until Time.time passes 12.8.
    /// </summary>
    protected virtual bool attackActive
    {
        get
        {
            if (this.animationMode == ANIMATIONMODE.Trigger)
            {
                return this.enemy.attacking;
            }
            if (this.animationMode == ANIMATIONMODE.Time)
            {
                return this.endAttackTime > Time.time;

            }
            return false;
        }
    }

    /// <summary>
    /// Assigned to enemy.pathfinding each frame of the attack loop.
    /// </summary>
    protected virtual bool chaseActive
    {
        get
        {
            return this.t < this.chaseTime;
        }
    }

    /// <summary>
    /// False after the first SetBool in a run, and always false in Trigger mode.
    /// </summary>
    protected virtual bool readyToSetBool
    {
        get
        {
            return !this.setAnimationBool && this.animationMode == ANIMATIONMODE.Time;
        }
    }

    /// <summary>
    /// Called at start and then every frame, so overrides that delay readiness, as
    /// LobsterJoustState does with chaseDelay, still get the bool set later.
    /// </summary>
    void TestSetAnimationBool()
    {
        if (this.readyToSetBool)
        {
            this.setAnimationBool = true;
            this.enemy.view.anim.SetBool(animationBool, true);
        }
    }

    protected override IEnumerator UpdateStateRoutine()
    {
        // Per-run reset, since the state can be entered again after an earlier run.
        this.setAnimationBool = false;
        this.t = 0;
        if (this.animationMode == ANIMATIONMODE.Trigger)
        {
            this.enemy.view.anim.SetTrigger(this.animationTrigger);
        }
        else if (this.animationMode == ANIMATIONMODE.Time)
        {
            this.TestSetAnimationBool();
            // In Time mode the trigger is optional; an empty string skips it.
            if (!string.IsNullOrEmpty(this.animationTrigger))
            {
                this.enemy.view.anim.SetTrigger(this.animationTrigger);
            }
            this.endAttackTime = Time.time + this.attackTime;
        }

        if(this.chaseMode == CHASEMODE.StartingForward)
        {
            this.forwardDirection = this.transform.forward;
        }
        this.enemy.teltavexTargetOffset = this.chaseTargetOffset;

        this.enemy.aimOffset = this.preferredAimAngle;
        this.enemy.pathfindingMode = this.pathfindingMode;
        // Aim is forced only when aimTime is positive. In that case the enemy's
        // aimAtTargetRoutine, if set, is stopped with StopCoroutine.
        var forcingAim = this.aimTime > 0;
        this.enemy.forceAimAtTarget = forcingAim;
        if(this.enemy.forceAimAtTarget && this.enemy.aimAtTargetRoutine != null)
        {
            StopCoroutine(this.enemy.aimAtTargetRoutine);
        }
        // The t < 0.5 clause keeps the loop running for about half a second, so an attackActive
        // that is false on the first frames does not end the state at once.
        while (this.attackActive || this.t < 0.5f)
        {
            this.t += Time.deltaTime;
            this.TestSetAnimationBool();
            // Recomputed each frame. UpdateChasePlayer may switch it off again for non-swimmers
            // inside the preferred band.
            this.enemy.pathfinding = this.chaseActive;
            // Losing the target exits at once, skipping the cleanup and endLag that follow the
            // loop.
            if (!this.enemy.teltavexTarget)
            {
                this.ExitState();
                yield break;    
            }
            if(this.chaseMode == CHASEMODE.Player)
            {
                this.UpdateChasePlayer();
            } 
            else if (this.chaseMode == CHASEMODE.Forward)
            {
                this.UpdateChaseForward();
            }
            else if (this.chaseMode == CHASEMODE.StartingForward)
            {
                this.UpdateChaseStartingForward();
            }
            
            // Forced aim is released once, on the first frame t passes aimTime.
            if(this.t > this.aimTime && forcingAim)
            {
                forcingAim = false;
                this.enemy.forceAimAtTarget  = false;            
            }
            this.UpdateAim();
            // Reads t against chaseTime directly, so chaseSpeed ignores subclass chaseActive
            // overrides such as chaseDelay.
            this.enemy.chaseSpeedMultiplier = this.t < this.chaseTime ? this.chaseSpeed : 1;

            yield return null;
        }

        // Fixes lookVector to the current facing, with ZeroY applied.
        this.enemy.lookVector = this.enemy.transform.forward.ZeroY();
        this.enemy.forceAimAtTarget = false;
        this.enemy.pathfinding = false;
        this.enemy.chaseSpeedMultiplier = 1;
        if (this.animationMode == ANIMATIONMODE.Time)
        {
            this.enemy.view.anim.SetBool(this.animationBool, false);
        }

        // Counted down by frame deltas, so the wait ends on the first frame the total reaches
        // endLag. A zero or negative value skips it.
        var endLagRemaining = this.endLag;
        while(endLagRemaining > 0)
        {
            endLagRemaining -= Time.deltaTime;
            if (this.aimDuringEndLag)
            {
                this.enemy.forceAimAtTarget = true;
            }
            yield return null;
        }
        this.enemy.forceAimAtTarget = false;
        // Example: with preferredAimAngle 30, lookVector turns 30 degrees back around Y.
        if (this.enemy.aimOffset != 0)
        {

            this.enemy.aimOffset = 0;
            this.enemy.lookVector = Quaternion.Euler(0, -this.preferredAimAngle, 0) * this.enemy.lookVector;
        }
        forcingAim = false;
        this.ExitState();
    }

    /// <summary>
    /// The override multiplier applies only during aimTime; after that the enemy gets 1.
    /// </summary>
    protected virtual void UpdateAim()
    {
        this.enemy.aimSpeedMultiplier = this.t < this.aimTime ? currentAimSpeed : 1;
    }

    protected virtual float currentAimSpeed
    {
        get
        {
            return aimSpeedMultiplier;
        }
    }

    protected override void TryDebugState()
    {
    }

    /// <summary>
    /// Three cases by distance d to the target. When d is below min, the enemy backs off as
    /// described below. When d is between min and max, swimmers match the target's height and
    /// others stop pathfinding. When d is at or beyond max, the enemy keeps the target's position
    /// as its destination.
    /// </summary>
    void UpdateChasePlayer()
    {
        this.enemy.pathfindingTarget = this.enemy.teltavexTarget.transform.position;
        var minMax = this.scaledPreferredRadius;
        // When the target is too close, the pathfinding target becomes a world position 1.2
        // times minChaseDistance from the enemy, away from the target's direction.
        if (this.enemy.vectorToTeltavexTarget.magnitude < minMax.x)
        {
            var vectorToMinRange = (this.enemy.vectorToTeltavexTarget.normalized * this.enemy.minChaseDistance * 1.2f);
            // Swimmers keep the full vertical offset to the target while backing off, while
            // walkers subtract a ZeroY offset.
            if (this.enemy.canSwim)
            {
                this.enemy.pathfindingTarget = this.enemy.transform.position + new Vector3(-vectorToMinRange.x, this.enemy.vectorToTeltavexTarget.y, -vectorToMinRange.z);
            }
            else
            {
                this.enemy.pathfindingTarget = this.enemy.transform.position - vectorToMinRange.ZeroY();
            }
            
            Debug.DrawLine(this.enemy.GetCenter(), this.enemy.pathfindingTarget, Color.yellow);
        }
        else if (this.enemy.vectorToTeltavexTarget.magnitude < minMax.y)
        {
            if (this.enemy.canSwim)
            {
                // Keeps the enemy's own x and z but moves it to the target's height.
                this.enemy.pathfindingTarget = new Vector3(this.enemy.transform.position.x, this.enemy.teltavexTarget.transform.position.y, this.enemy.transform.position.z);
            }
            else
            {
                this.enemy.pathfinding = false;
            }
        }
    }

    void UpdateChaseForward()
    {
        // The target point is 5 units beyond minChaseDistance ahead and is rebuilt from the
        // current position each frame, so it moves along with the enemy.
        this.enemy.pathfindingTarget = this.enemy.transform.position + this.enemy.transform.forward * (this.enemy.minChaseDistance + 5);
    }
    void UpdateChaseStartingForward()
    {
        // Same as Forward, but along the facing captured at routine start.
        this.enemy.pathfindingTarget = this.enemy.transform.position + this.forwardDirection * (this.enemy.minChaseDistance + 5);
    }

    /// <summary>
    /// Red marks the scaled entry radius. Yellow marks the unscaled preferred band, only when its
    /// max is positive. Green marks the point at the negative chaseTargetOffset.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(this.enemy.transform.position + this.transform.forward * scaledEntryRadius, 1);
        
        Gizmos.color = Color.yellow;
        if (preferredRadiusMinMax.y > 0)
        {
            Gizmos.DrawWireSphere(this.enemy.transform.position + this.transform.forward * preferredRadiusMinMax.x, 0.5f);
            Gizmos.DrawWireSphere(this.enemy.transform.position + this.transform.forward * preferredRadiusMinMax.y, 0.7f);
            Gizmos.DrawLine(this.enemy.transform.position + this.transform.forward * preferredRadiusMinMax.x, this.enemy.transform.position + this.transform.forward * preferredRadiusMinMax.y);
        }

        if (this.chaseTargetOffset != Vector3.zero)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(this.enemy.transform.position - this.chaseTargetOffset, 0.5f);
        }
    }

    /// <summary>
    /// Clears what the routine's normal end clears. It also resets aimSpeedMultiplier,
    /// pathfindingMode and teltavexTargetOffset to defaults and resets the animation trigger.
    /// </summary>
    protected override void OnBreak()
    {
        this.enemy.pathfinding = false;
        this.enemy.forceAimAtTarget = false;
        this.enemy.chaseSpeedMultiplier = 1;

        if (this.enemy.aimOffset != 0)
        {

            this.enemy.aimOffset = 0;
            this.enemy.lookVector = Quaternion.Euler(0, -this.preferredAimAngle, 0) * this.enemy.lookVector;
        }
        this.enemy.aimSpeedMultiplier = 1;
        this.enemy.pathfindingMode = Character.PATHFINDINGMODE.Default;
        this.enemy.teltavexTargetOffset = Vector3.zero;
        if (this.animationMode == ANIMATIONMODE.Time)
        {
            this.enemy.view.anim.SetBool(this.animationBool, false);
        }
        this.enemy.view.anim.ResetTrigger(this.animationTrigger);
    }

    [Button]
    public void SetNameAndTriggerToObjectName()
    {
        this.name = this.gameObject.name;
        this.animationTrigger = this.gameObject.name;
    }
}
