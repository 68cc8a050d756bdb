/*
 * Runs Roland's rolling attack as one coroutine: a windup facing the first chosen heading, then
 * roll legs that each end in a bumper bounce, a crash, a three-second timeout or a hand-off to
 * bellyFlopState. Roland's OnBumpedBumper and OnBumpedWall events, subscribed while the component
 * is enabled, set the bumped and crashed flags that the loop polls. SelectTargetBumper and
 * rollTargetForward then choose the next heading. Once bounces reaches the random
 * currentMaxBounces, or no bumper qualifies, finalRoll turns on and Roland rolls along
 * rollTargetForwardOverride until readyToFlop passes. OnBreak clears the shared flags so a later
 * entry starts fresh.
 */
using System.Collections;
using System.Collections.Generic;
using PelbeLia;
using FMODUnity;
using NaughtyAttributes;
using UnityEngine;
using FMOD.Studio;

using STOP_MODE = FMOD.Studio.STOP_MODE;

/// <summary>
/// Rolling attack: Roland charges, bounces between bumpers a random number of times, then rolls at
/// the teltavex target and hands off to the belly flop once in range and angle.
/// </summary>
public class RolandBallState : EnemyState
{
    public string initialAnimationTrigger;
    [BoxGroup("Belly Flop")] public AIState bellyFlopState;
    /// <summary>
    /// x and y are the smallest and largest distance to the teltavex target at which the flop may
    /// start; readyToFlop rejects any distance outside that range.
    /// </summary>
    [BoxGroup("Belly Flop"), MinMaxSlider(0, 100)] public Vector2 bellyFlopRadius = new();
    /// <summary>
    /// Largest angle, in degrees, between the roll heading and the direction to the target for
    /// which readyToFlop allows the flop.
    /// </summary>
    public float bellyFlopAngle;
    public float initialChargeTime;
    public float bumperHitPauseTime;
    /// <summary>
    /// Both ends are inclusive, because maxBounces + 1 is passed to the integer Random.Range.
    /// </summary>
    public int minBounces, maxBounces;
    public float rollForce;
    public float endLag;
    public float bonkStunTime;
    
    [SerializeField, ReadOnly] private Bumper targetBumper;
    [ReadOnly, Required] public Roland roland;
    
    /// <summary>
    /// Heading used once the final roll is on or no bumper is targeted; SelectTargetBumper sets it.
    /// </summary>
    private Vector3 rollTargetForwardOverride;
    
    private bool crashed;
    private int bounces;
    private int currentMaxBounces;
    private bool forceRollAtPlayer;
    /// <summary>
    /// Time.time when rolling began; BumpWall ignores walls for 0.3 s after it and readyToFlop
    /// waits 0.4 s.
    /// </summary>
    private float lastStartedRolling;

    [Button("Init Refs", EButtonEnableMode.Editor)]
    void InitRefs()
    {
        roland = GetComponentInParent<Roland>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        roland.OnBumpedWall += BumpWall;
        roland.OnBumpedBumper += TryBumpBumper;
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        roland.OnBumpedWall -= BumpWall;
        roland.OnBumpedBumper -= TryBumpBumper;
    }
    
    /// <summary>
    /// Aims at the target bumper's knockback transform, or at the bumper itself when it has none,
    /// until the final roll; after that it uses the override. The vector is not normalized, so its
    /// length is the distance to the aim point.
    /// </summary>
    private Vector3 rollTargetForward {
        get {
            if (targetBumper && !finalRoll) {
                if (targetBumper.directionalKnockbackTransform) {
                    return (targetBumper.directionalKnockbackTransform.position - roland.transform.position);
                }
                return targetBumper.transform.position - roland.transform.position;
            }
            return rollTargetForwardOverride;
        }
    }

    protected override void OnBreak()
    {
        enemy.view.anim.SetBool("Crashed", false);
        bumped = false;
        crashed = false;
        rolling = false;
        bounces = 0;
        forceRollAtPlayer = false;
        rollTargetForwardOverride = Vector3.zero;
    }

    protected override IEnumerator UpdateStateRoutine()
    {
        // With no bumpers the state exits and the routine ends here.
        if (Bumper.allBumpers.Count == 0)
        {
            ExitState();
            yield break;
        }
        
        // Clears triggers left from an earlier run so a stale EndRoll, BellyFlop or Crash does not
        // fire as soon as the new animation starts.
        roland.view.anim.ResetTrigger("EndRoll");
        roland.view.anim.ResetTrigger("BellyFlop");
        roland.view.anim.ResetTrigger("Crash");
        enemy.view.anim.SetTrigger(initialAnimationTrigger);

        // Initialize
        roland.IgnoreCollisions(Player.singlePlayer, 0);
        
        float t = 0;
        bounces = 0;
        crashed = false;
        rolling = false;
        forceRollAtPlayer = false;
        rollTargetForwardOverride = Vector3.zero;
        
        // Example: minBounces 2 and maxBounces 4 give 2, 3 or 4 bounces, because the integer
        // overload of Random.Range excludes its upper bound.
        currentMaxBounces = Random.Range(minBounces, maxBounces + 1);
                
        // Windup
        SelectTargetBumper(enemy.vectorToTeltavexTarget);
        // The heading is recomputed every frame of the windup, so Roland keeps facing the chosen
        // bumper while it charges.
        while (t < initialChargeTime)
        {
            enemy.transform.forward = rollTargetForward;
            enemy.lookVector = rollTargetForward;
            t += Time.deltaTime;
            yield return null;
        }
        lastStartedRolling = Time.time;
        enemy.aimSpeedMultiplier = 0;
        rolling = true;
        
        AudioManager.StartLoop("Roland/Roland_Roll", this.transform, false, 5);

        
        // Each pass is one roll leg: roll until a bumper hit or a crash, wait out the hit pause,
        // then redirect along the newly chosen heading.
        while (!crashed)
        {
            t = 0;
            
            // Roll Forward for until bumped or flopped
            while (t < 3 && !bumped && !crashed) 
            {
                // The flop check runs only on the final roll, so Roland never flops before it
                // meets its bounce quota or is forced to roll at the target.
                if (finalRoll)
                {
                    if (readyToFlop)
                    {
                        // Undoes the IgnoreCollisions call made at the start before handing over
                        // to the flop.
                        roland.ResetCollisionIgnore(Player.singlePlayer);
                        
                        // Roland crashes in place
                        enemy.rb.velocity = Vector3.zero;

                        _next = bellyFlopState;
                        ExitState();
                        yield break;
                    }
                }
                RollForward();
                
                AudioManager.MaintainLoop("Roland/Roland_Roll", this.transform);
                // Resuming after each physics step means the RollForward force is added once per
                // FixedUpdate.
                yield return new WaitForFixedUpdate();
                t += Time.deltaTime;
            }
            
            // If we rolled for a while without being bumped, something is wrong; exit the state
            if (t >= 3)
            {
                roland.view.anim.SetTrigger("EndRoll");
                yield return new WaitForSeconds(1);
                ExitState();
                AudioManager.StopLoop("Roland/Roland_Roll", this.transform);

                yield break;
            }
            
            // A crash leaves the bounce loop for the stun sequence below.
            if (crashed) break;
            yield return null;
            while (roland.view.hitPauseActive) yield return null;

            // Find next target
            bumped = false;
            // Takes the next bumper within 50 degrees of the reflected velocity; if none
            // qualifies, SelectTargetBumper forces the final roll instead.
            SelectTargetBumper(cachedBumpVelocity, 50);
            
            // Redirect after bumper hit
            roland.rb.velocity = rollTargetForward.normalized * cachedBumpVelocity.magnitude;

            
            // One frame after the redirect, bumped is cleared again. A bumper event in that frame
            // still counts toward bounces, but the next leg rolls instead of redirecting at once.
            yield return null;
            bumped = false;
        }


        // Crash sequence: stop the roll sound, hold the Crashed pose for bonkStunTime, then wait
        // endLag before leaving.
        if (crashed)
        {
            bumped = false;
            crashed = false;
            rolling = false;
            AudioManager.StopLoop("Roland/Roland_Roll", this.transform);

            enemy.view.anim.SetBool("Crashed", true);

            yield return new WaitForSeconds(bonkStunTime);
            
            enemy.view.anim.SetBool("Crashed", false);
            yield return new WaitForSeconds(endLag);
            ExitState();
            yield break;
        }
        
        AudioManager.StopLoop("Roland/Roland_Roll", this.transform);

        ExitState();
    }

    /// <summary>
    /// True only when the target distance lies inside bellyFlopRadius, the heading is within
    /// bellyFlopAngle of the target direction and at least 0.4 s have passed since rolling began.
    /// Example: with radius (5, 15) and angle 30, a target 10 away at 20 degrees after 1 s of
    /// rolling gives true; the same target 4 away gives false.
    /// </summary>
    private bool readyToFlop
    {
        get
        {
            float distanceToTeltavexTarget = roland.vectorToTeltavexTarget.magnitude;
            if (distanceToTeltavexTarget > bellyFlopRadius.y || distanceToTeltavexTarget < bellyFlopRadius.x)
                return false;
            if (Vector3.Angle(roland.vectorToTeltavexTarget, rollTargetForward) > bellyFlopAngle)
                return false;
            if (Time.time < lastStartedRolling + 0.4f)
                return false;
            return true;
        }
    }

    /// <summary>
    /// Turns on once the bounce quota is met or SelectTargetBumper has given up on bumpers; while
    /// it is on, rollTargetForward ignores any bumper.
    /// </summary>
    private bool finalRoll => forceRollAtPlayer || bounces >= currentMaxBounces;

    private void RollForward()
    {
        enemy.transform.forward = rollTargetForward;
        enemy.lookVector = rollTargetForward;
        // The force is projected onto the ground plane, so Roland is pushed along slopes rather
        // than into or off them.
        enemy.rb.AddForce(Vector3.ProjectOnPlane(enemy.transform.forward * rollForce, roland.groundDetector.groundNormal));
        // Getting more than 200 units from the target counts as a crash, which ends the roll.
        if (enemy.vectorToTeltavexTarget.magnitude > 200)
        {
            Crash();
        }
    }

    /// <summary>
    /// Same aim-point rule that rollTargetForward uses.
    /// </summary>
    private Vector3 GetBumperTarget(Bumper bumper)
    {
        if (bumper.directionalKnockbackTransform)
        {
            return bumper.directionalKnockbackTransform.position;
        }
        return bumper.transform.position;
    }

    /// <summary>
    /// Accepts only bumpers that are farther from Roland than the target is, whose normal is at
    /// least 100 degrees from the approach, and that lie within maxAngle of forward when maxAngle
    /// is not negative. Of those it keeps the one whose direction is closest to the direction of
    /// the target. On the final roll it skips the search and falls through to the fallback.
    /// </summary>
    private void SelectTargetBumper(Vector3 forward, float maxAngle = -1)
    {
        // Pick target bumper based on where player is
        if (!finalRoll)
        {
            float minAngle = Mathf.Infinity;
            bool foundBumper = false;
            float distanceToPlayer = enemy.vectorToTeltavexTarget.magnitude;
            foreach (Bumper bumper in Bumper.allBumpers)
            {
                Vector3 bumperTarget = GetBumperTarget(bumper);
            
                // Distance check
                if (Vector3.Distance(enemy.cachedSelfTransform.position, bumperTarget) <= distanceToPlayer) continue;
            
                // Vector check: Some bumpers can't produce good angles on their own.
                Vector3 forwardVector = bumperTarget - enemy.cachedSelfTransform.position;
                if (Vector3.Angle(forwardVector, bumper.GetNormal(roland)) < 100) continue;
                    
                // Angle check: don't choose bumpers that are behind us
                float bumperAngle = Vector3.Angle(forwardVector, forward);
                if (maxAngle > -1 && bumperAngle > maxAngle) continue;

                // Angle from bumper to player check: Try to pick the bumper with the smallest angle from 
                // the bumper's position to both Roland and the player.
                if (Vector3.Angle(forwardVector, enemy.vectorToTeltavexTarget) > minAngle) continue;
                
                // Valid bumper found
                minAngle = Vector3.Angle(forwardVector, enemy.vectorToTeltavexTarget);
                targetBumper = bumper;
                foundBumper = true;
            }

            if (foundBumper) return;
        }

        targetBumper = null;
        forceRollAtPlayer = true;
        // With the default maxAngle of -1 this test is false for every angle, so the windup
        // fallback rolls along forward, which there is already the target direction.
        if (Vector3.Angle(forward, enemy.vectorToTeltavexTarget) <= maxAngle)
        {
            rollTargetForwardOverride = enemy.vectorToTeltavexTarget;
            Teltavex.LogError("Couldn't find a good bumper: rolling directly at player.");
        }
        else
        {
            rollTargetForwardOverride = forward;
            Teltavex.LogError("Couldn't find a good bumper: rolling directly forward.");
        }
    }

    private bool _bumped;
    private bool bumped
    {
        get => _bumped;
        set
        {
            if (_bumped != value)
            {
                _bumped = value;
            }
        }
    }

    private bool _rolling;
    private bool rolling
    {
        get => _rolling;
        set
        {
            if (_rolling != value)
            {
                _rolling = value;
            }
        }
    }

    /// <summary>
    /// Velocity reflected off the last bumper's normal with y zeroed; its length sets the speed
    /// after the redirect.
    /// </summary>
    private Vector3 cachedBumpVelocity;

    /// <summary>
    /// A wall crashes Roland only while this state is active, while rolling, and more than 0.3 s
    /// into the roll.
    /// </summary>
    private void BumpWall(Vector3 normal)
    {
        Teltavex.LogError("BUMP WALL");
        if (!IsActiveState()) return;
        if (!rolling) return;
        if (Time.time < lastStartedRolling + 0.3f) return;
        Crash();
    }

    protected void TryBumpBumper(Bumper bumper)
    {
        // Only the first bumper event of a leg counts, because bumped stays true until the
        // coroutine redirects.
        if (!bumped && bumper && rolling)
        {
            // Get the normal value of the bumper that we hit
            cachedBumpVelocity = Util.ZeroY(Vector3.Reflect(roland.previousVelocity, bumper.GetNormal(roland)));
            
            // The coroutine waits while this hit pause is active before it redirects.
            roland.view.AddHitPause(bumperHitPauseTime);

            roland.bumpTriggerSuccess = true;
            bumped = true;
            bounces++;
        }
    }

    /// <summary>
    /// Sets the flag the roll loops poll and plays the Crash animation; the stun itself runs in the
    /// coroutine.
    /// </summary>
    private void Crash()
    {
        crashed = true;
        
        roland.view.anim.SetTrigger("Crash");
    }
}
