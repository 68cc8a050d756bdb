/*
 * Chases the enemy's teltavex target. After one frame it sets the enemy's chase speed, aim, offset
 * and pathfinding mode, fires animation triggers and waits delayBeforeStart. It then turns on
 * pathfinding and, each frame, steers, may strafe sideways when line of sight is blocked, and
 * keeps the chase sound looping. The loop ends on leaving the leash radius, a chase timeout,
 * facing a cliff, or once a next state is ready and the minimum chase time has passed. OnBreak
 * restores the enemy fields, and a static list tracks states that repel nearby allies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using NaughtyAttributes;

public class ChaseState : EnemyState
{
    /// <summary>
    /// Shared across all enemies; TestAllRepels walks it.
    /// </summary>
    public static List<ChaseState> repellingChaseStates = new List<ChaseState>();
    [BoxGroup("Idle States")]
    public AIState idleState;
    [BoxGroup("Idle States")]
    public AIState timeoutState;
    [BoxGroup("Idle States")]
    public float extraReturnToIdleDistance;

    [BoxGroup("Chase Behavior")]
    public Character.PATHFINDINGMODE pathfindingMode;
    [BoxGroup("Chase Behavior")]
    [ShowFixedFrames]
    public float delayBeforeStart;
    [BoxGroup("Chase Behavior")]
    public Vector2 minChaseTime;
    [BoxGroup("Chase Behavior")]
    public float chaseTimeoutOverride = -1;
    [BoxGroup("Chase Behavior")]
    public bool strafeIfLosBlocked;
    [BoxGroup("Chase Behavior")]
    [ShowIf("strafeIfLosBlocked")]
    public float strafeEntryTime = 1f;
    [BoxGroup("Chase Behavior")]
    [ShowIf("strafeIfLosBlocked")]
    public float strafeExitTime = 0.6f;
    [BoxGroup("Chase Behavior")]
    [ShowIf("strafeIfLosBlocked")]
    public float strafeRaycastDistance = 5f;
    [BoxGroup("Chase Behavior")]
    [ShowIf("strafeIfLosBlocked")]
    public float maxStrafeDistance = 50f;
    /// <summary>
    /// A boss script with enableChaseTimeout off makes this infinite. Otherwise -1 means the global
    /// default is used, and any other value overrides it.
    /// </summary>
    public float maxChaseTime
    {
        get
        {
            if (enemy.bossScript && enemy.bossScript.enableChaseTimeout == false)
                return Mathf.Infinity;

            if (chaseTimeoutOverride != -1)
                return chaseTimeoutOverride;

            return GlobalSettings.settings.defaultChaseTimeout;
        }
    }
    public Vector3 chaseTargetOffset;
    [BoxGroup("Chase Behavior")]
    public float chaseAngleOffset;
    [BoxGroup("Chase Behavior")]
    public float speedMultiplier = 1f;
    [BoxGroup("Chase Behavior")]
    public float aimMultiplier = 1f;
    [BoxGroup("Animation")]
    public string entryAnimationTrigger;
    [BoxGroup("Animation")]
    public string exitAnimationTrigger;
    [BoxGroup("SFX")]
    public string chaseLoopEvent;
    [BoxGroup("etc")]
    public bool repelFromOtherEnemies;
    [BoxGroup("etc")]
    [ShowIf("repelFromOtherEnemies")]
    public Vector2 repelRadiusMinMax;
    [BoxGroup("etc")]
    [ShowIf("repelFromOtherEnemies")]
    public Vector2 repelForceMinMax;
    public override string ToString()
    {
        return "Chase";
    }

    private bool strafing;
    private bool strafeRight;
    private float strafeTick;

    /// <summary>
    /// Entries whose object is inactive are skipped, and each state pushes only while it is its
    /// enemy's current state.
    /// </summary>
    public static void TestAllRepels()
    {
        for (int i = repellingChaseStates.Count, j = 0; j < i; j++)
        {
            var cState = repellingChaseStates[j];
            if (cState.gameObject.activeInHierarchy)
            {
                cState.TryRepelEnemies();   
            }
        }
    }
    public override void EnterState()
    {
        base.EnterState();
        if (repelFromOtherEnemies)
        {
            // The guard keeps repeated entries from adding the state twice.
            if (!repellingChaseStates.Contains(this))
            {
                repellingChaseStates.Add(this);
            }
        }
    }

    void TryRepelEnemies()
    {
        if (enemy.currentAIState == this)
        {
            AIState.TryRepelEnemies(enemy, repelRadiusMinMax, repelForceMinMax);
        }
    }

    /// <summary>
    /// Exits at once, then backdates the next state's entry time by a second on the following
    /// frame; teltavex stays blocked for 1.2 seconds.
    /// </summary>
    IEnumerator ChaseTimeoutRoutine()
    {
        enemy.preventTeltavex = true;
        _next = timeoutState ? timeoutState : idleState;
        ExitState();

        //make sure the idle state timer always passes
        yield return null;
        _next.timeEnteredState = Time.time - 1.0f;

        yield return new WaitForSeconds(1.2f);
        enemy.preventTeltavex = false;
    }

    protected override IEnumerator UpdateStateRoutine()
    {
        yield return null;
        strafeTick = 0f;
        // Pathfinding stays off through the entry frame and delayBeforeStart, then turns on below.
        enemy.pathfinding = false;
        enemy.timeFacedCliff = 0;
        enemy.teltavex = true;
        enemy.teltavexTargetOffset = chaseTargetOffset;
        enemy.chaseSpeedMultiplier = speedMultiplier;
        enemy.aimSpeedMultiplier = aimMultiplier;
        enemy.aimOffset = chaseAngleOffset;
        enemy.pathfindingMode = pathfindingMode;
        // For example, minChaseTime (1, 3) might yield 2.1 seconds before the state may leave on
        // its own.
        float minTime = Random.Range(minChaseTime.x, minChaseTime.y);
        float t = 0f;

        if (!string.IsNullOrEmpty(entryAnimationTrigger))
        {
            enemy.view.anim.SetTrigger(entryAnimationTrigger);
        }

        if (!string.IsNullOrEmpty(exitAnimationTrigger))
        {
            // Clears a leftover exit trigger so it does not fire as the chase begins.
            enemy.view.anim.ResetTrigger(exitAnimationTrigger);
        }

        if (delayBeforeStart > 0)
            yield return new WaitForSeconds(delayBeforeStart);

        enemy.pathfinding = true;

        if (!string.IsNullOrEmpty(chaseLoopEvent))
        {
            AudioManager.StartLoop(chaseLoopEvent, enemy.transform);
        }

        // In these modes _next was chosen on entry; when there is none, timeoutState stands in.
        // The loop runs until that state can be entered and minTime has passed.
        if (transitionType == TRANSITIONTYPE.RandomOnEntry ||
            transitionType == TRANSITIONTYPE.Direct)
        {
            if (!_next)
                _next = timeoutState;

            while (!_next.CanEnterState() || t < minTime)
            {
                ProcessChasing();

                // When a boss cannot de-aggro while out of range, the timeout and cliff checks are
                // skipped that frame.
                if (outsideOfIdleRadius)
                {

                    // Out of range de-aggros non-bosses, and bosses only when canDeTeltavex allows
                    // it.
                    if (!enemy.isBoss || enemy.bossScript.canDeTeltavex)
                    {
                        _next = idleState;
                        ExitState();
                        yield return null;
                        yield break;
                    }
                }
                else if (_next.chaseInvalidated)
                {
                    // Re-picks while the planned next state reports chaseInvalidated.
                    PickNextState();
                }
                else
                {
                    if (t > maxChaseTime)
                    {
                        yield return ChaseTimeoutRoutine();
                        yield break;
                    }
                    else if (enemy.timeFacedCliff > 5)
                    {
                        _next = timeoutState ? timeoutState : idleState;
                        ExitState();
                        yield return null;
                        yield break;
                    }
                }

                t += Time.deltaTime;

                yield return null;
            }
        }
        else if (transitionType == TRANSITIONTYPE.RandomOnExit)
        {
            // Picks every frame without the default fallback, and each successful pick replaces
            // _next. The loop breaks once _next is another state and minTime has passed; a timeout
            // here exits directly.
            while (true)
            {
                ProcessChasing();

                if (outsideOfIdleRadius)
                {
                    if (!enemy.isBoss || enemy.bossScript.canDeTeltavex)
                    {
                        _next = idleState;
                        ExitState();
                        yield return null;
                        yield break;
                    }
                }
                else if (t > maxChaseTime)
                {
                    _next = timeoutState ? timeoutState : idleState;
                    ExitState();
                    yield return null;
                    yield break;
                }

                PickNextState(false);
                if (_next != null && _next != this && t > minTime)
                    break;

                t += Time.deltaTime;

                yield return null;
            }
        }

        // Reached when a loop ends normally, or for Custom, which skips both loops and exits right
        // after the setup.
        ExitState();
    }

    /// <summary>
    /// The strafe state is updated before the look vector, so steering uses this frame's decision.
    /// </summary>
    void ProcessChasing()
    {
        if (strafeIfLosBlocked)
            CheckStrafeState();
        UpdateLookVector();
        MaintainLoops();
    }

    void UpdateLookVector()
    {
        enemy.lookVector = enemy.vectorToTeltavexTarget;
        enemy.forceAimAtTarget = true;

        if (strafing)
        {
            // While strafing, the target is a point to the side, minChaseDistance + 2 away.
            enemy.pathfindingTarget = enemy.transform.position + (strafeRight ? enemy.transform.right : -enemy.transform.right) * (enemy.minChaseDistance + 2);
            return;
        }

        Vector3 aimVec = Vector3.zero;

        // Default and RocketShip keep the enemy's own heading, take the vertical part from the
        // target direction, and rotate by -chaseAngleOffset. Direct aims along the unnormalized
        // target vector. Other modes leave aimVec zero, which puts the target at the enemy's own
        // position.
        if (pathfindingMode == Character.PATHFINDINGMODE.Default || pathfindingMode == Character.PATHFINDINGMODE.RocketShip)
        {
            aimVec = new Vector3(enemy.transform.forward.x, enemy.vectorToTeltavexTarget.normalized.y, enemy.transform.forward.z);
            aimVec = Quaternion.Euler(0, -chaseAngleOffset, 0) * aimVec;
        }
        else if (pathfindingMode == Character.PATHFINDINGMODE.Direct)
        {
            aimVec = enemy.vectorToTeltavexTarget;
        }

        // For example, minChaseDistance 3 puts the target 5 units along aimVec.
        enemy.pathfindingTarget = enemy.transform.position + (aimVec * (enemy.minChaseDistance + 2));
    }

    bool outsideOfIdleRadius
    {
        get
        {
            // Example: teltavexRadius 10 and extra 5 gives a leash of 20 units.
            if (enemy.vectorToTeltavexTarget.magnitude > (enemy.teltavexRadius * 1.5f) + extraReturnToIdleDistance)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Removing it keeps TestAllRepels from walking a disabled state.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        if (repellingChaseStates.Contains(this))
        {
            repellingChaseStates.Remove(this);
        }
    }

    /// <summary>
    /// Undoes everything UpdateStateRoutine set on the enemy, so a break at any point leaves no
    /// chase settings behind.
    /// </summary>
    protected override void OnBreak()
    {
        enemy.pathfinding = false;
        enemy.ResetLedgeAvoidance();
        enemy.chaseSpeedMultiplier = 1f;
        enemy.aimSpeedMultiplier = 1f;
        enemy.teltavexTargetOffset = Vector3.zero;
        enemy.pathfindingMode = Character.PATHFINDINGMODE.Default;
        enemy.aimOffset = 0;
        enemy.forceAimAtTarget = false;

        if (repellingChaseStates.Contains(this))
        {
            repellingChaseStates.Remove(this);
        }

        if (!string.IsNullOrEmpty(exitAnimationTrigger))
        {
            enemy.view.anim.SetTrigger(exitAnimationTrigger);
        }

        if (!string.IsNullOrEmpty(chaseLoopEvent))
        {
            AudioManager.StopLoop(chaseLoopEvent, enemy.transform);
        }
    }

    void MaintainLoops()
    {
        if (!string.IsNullOrEmpty(chaseLoopEvent))
        {
            AudioManager.MaintainLoop(chaseLoopEvent, enemy.transform);
        }
    }

    /// <summary>
    /// Visibility is a linecast against environment layers from the focus point to the target's
    /// center. While strafing, strafeExitTime of continuous visibility ends the strafe, and a
    /// blocked frame restarts the count. Otherwise, strafeEntryTime of continuous blockage within
    /// maxStrafeDistance starts it. The tick is not reset when strafing starts or stops, so it
    /// carries into the other count.
    /// </summary>
    void CheckStrafeState()
    {
        if (!enemy.teltavexTarget)
        {
            return;
        }

        bool targetVisible = !Physics.Linecast(enemy.GetFocusPos(), enemy.teltavexTarget.GetCenter(), GlobalSettings.settings.environmentLayers);

        if (strafing)
        {
            if (targetVisible)
            {
                strafeTick += Time.deltaTime;
                if (strafeTick > strafeExitTime)
                {
                    strafing = false;
                    return;
                }
            }
            else
            {
                strafeTick = 0;
                return;
            }
        }
        else
        {
            if (enemy.vectorToTeltavexTarget.magnitude > maxStrafeDistance)
            {
                return;
            }

            if (!targetVisible)
            {
                strafeTick += Time.deltaTime;
                if (strafeTick > strafeEntryTime)
                {
                    TryStartStrafe();
                    return;
                }
            }
            else
            {
                strafeTick = 0;
            }
        }
    }

    /// <summary>
    /// Tries a random side first, then the other one. A side is used when a line from a point
    /// strafeRaycastDistance to that side reaches the target unblocked. If both sides are blocked,
    /// strafing stays off and the next blocked frame tries again.
    /// </summary>
    void TryStartStrafe()
    {
        bool hitLeft = Util.Coinflip();

        for (int i = 0; i < 2; i++)
        {
            if (Physics.Linecast(enemy.GetFocusPos() + (hitLeft ? enemy.transform.right : -enemy.transform.right) * strafeRaycastDistance, enemy.teltavexTarget.GetCenter(), GlobalSettings.settings.environmentLayers))
            {
                hitLeft = !hitLeft;
            }
            else
            {
                strafeRight = hitLeft;
                strafing = true;
                return;
            }
        }
    }
}
