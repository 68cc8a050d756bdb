/*
 * Drives the player's per-step walking, aim, focus, landing, death and hit handling. Walk input
 * goes from UpdateVelocity, which decides whether the current state allows walking, into
 * UpdateWalkVelocity. That method scales the input by currentWalkAcceleration, turns it into
 * rigidbody force or roll steering, and usually ends with UpdateStairs; walking also sends
 * throttled noise events. onGround stores its answer in onGroundCache and only recomputes when
 * that cache is null. TestLanding compares that answer with wasOnGround to detect a landing and
 * call LandOnGround. Death runs through Die, or through DieUnfathomScene while depressed, and
 * ProcessHitEvent sorts each incoming hit into parry, damage, knockback, rattle or stun outcomes.
 */
using UnityEngine;
using FMODUnity;
using NaughtyAttributes;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using PelbeLia;

/// <summary> Player entity class.
/// <para/> - Controls player movement, status, and effects on the game world.
/// <para/> - Can be shared between multiple players (singleplayer / 4 player).
/// </summary>
public partial class Player : Character
{
    #region [SECTION] Walk (User Input)

    /// <summary> Our acceleration varies a bit based on airtime, sprinting, backpedaling, and other states.
    /// <para/> This section handles that kind of stuff-- it's a bit of a mess. </summary>
    protected float currentWalkAcceleration
    {
        get
        {
            // Starts from the ground walk rate. When the god-mode move-speed override is on, every
            // branch below uses godMode.walkAccRate instead, except the sprint branch, which uses
            // springAccRate.
            float accRate = DebugSettings.GetGodModeBool(GodModeBool.ModifyMoveSpeed) ? DebugSettings.settings.godModeSettings.godMode.walkAccRate : stats.walkAccelerationRate;
            // In the air only the air rate applies, and none of the ground cases below (attack,
            // drinking, focus side, backwards, sprint) are checked.
            if (!onGround)
            {
                accRate = DebugSettings.GetGodModeBool(GodModeBool.ModifyMoveSpeed) ? DebugSettings.settings.godModeSettings.godMode.walkAccRate : stats.walkAccelerationRateAir;
            }
            else
            {
                // Angle in degrees, 0 to 180, between input and the view's forward: 0 is walking
                // forward and 180 straight back. Unity's Vector3.Angle returns 0 for a zero
                // vector, so no input counts as forward.
                float angle = Vector3.Angle(cameraRelativeWalkVector, view.transform.forward);
                // Branch order sets priority: custom attack movement, then drinking or tether,
                // then focus strafing, then backpedaling, then sprinting. Example: while focusing
                // at 125 degrees the focus-side band (40 to 130) matches before the backwards test
                // (over 120), so the side rate wins; without focus the same angle gets the
                // backwards rate.
                if (attacking && currentAttackBehavior && currentAttackBehavior.customMovement)
                {
                    // Custom attack movement scales the normal ground rate, so a customMoveSpeed
                    // of 0.5 halves it.
                    accRate = (DebugSettings.GetGodModeBool(GodModeBool.ModifyMoveSpeed) ? DebugSettings.settings.godModeSettings.godMode.walkAccRate : stats.walkAccelerationRate) * currentAttackBehavior.customMoveSpeed;
                }
                else if (drinking || spearTether.enabled)
                {
                    accRate = DebugSettings.GetGodModeBool(GodModeBool.ModifyMoveSpeed) ? DebugSettings.settings.godModeSettings.godMode.walkAccRate : stats.walkAccelerationRateDrinking;
                }
                else if (focusing && angle > 40 && angle < 130)
                {
                    accRate = DebugSettings.GetGodModeBool(GodModeBool.ModifyMoveSpeed) ? DebugSettings.settings.godModeSettings.godMode.walkAccRate : stats.walkAccelerationRateFocusSide;
                }
                else if (angle > 120)
                {
                    accRate = DebugSettings.GetGodModeBool(GodModeBool.ModifyMoveSpeed) ? DebugSettings.settings.godModeSettings.godMode.walkAccRate : stats.walkAccelerationRateBackwards;
                }
                else if (sprinting || statusEffects.morningBuzz)
                {
                    accRate = DebugSettings.GetGodModeBool(GodModeBool.ModifyMoveSpeed) ? DebugSettings.settings.godModeSettings.godMode.springAccRate : stats.sprintAccelerationRate;
                }
            }
            // The stowaway value is added to the block multiplier rather than multiplied in; a
            // multiplier of 0.5 with a mod of 0.2 gives 0.7.
            float blockModifier = 1;
            if (blocking)
            {
                blockModifier = stats.blockAccelerationMultiplier;
                blockModifier += PassengerManager.GetStowawayModValue(StowawayModType.BlockedMoveSpeed);
            }
            // Every rate, god-mode ones included, still passes through currentWalkSpeedModifier
            // and the block modifier.
            accRate *= currentWalkSpeedModifier * blockModifier;

            if (depressed)
            {
                // Depressed applies last and cuts the final rate to 15 percent, so 40 becomes 6.
                accRate *= 0.15f;
            }

            return accRate;
        }
    }

    /// <summary> On a fixed update, we look at the closest <see cref="interactableEntity"/> upates its position in the <see cref="GrabRadius"/>. </summary>
    void UpdateInteractable()
    {
        // The grab radius refreshes its closest candidate first. A candidate that exists but is
        // not interactable is dropped, so interactableEntity ends as null or an interactable
        // object.
        grabRadius.UpdateClosestInteractable();
        interactableEntity = grabRadius.closestInteractable;

        if (interactableEntity && !interactableEntity.interactable) { interactableEntity = null; }
    }

    public bool lookBlockedByAttacking
    {
        get
        {
            // True only while an attack is running and its behavior sets blocksLook; with no
            // current behavior the result is false.
            if (attacking && currentAttackBehavior != null && currentAttackBehavior.blocksLook == true)
            {
                return true;
            }
            return false;
        }
    }

    public bool movementBlockedByAttacking
    {
        get
        {
            // Same test as lookBlockedByAttacking, but against blocksMovement; UpdateVelocity uses
            // it to gate walking.
            if (attacking && currentAttackBehavior != null && currentAttackBehavior.blocksMovement == true)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary> Update velocity regardless of <see cref="Character.state"/>-- walking is always a option, EXCEPT when frozen. </summary>
    protected void UpdateVelocity()
    {
        // Nothing moves without input enabled. In a restricting state (movement-blocking attack,
        // dodge, stun, shell swap or fishing), walking still runs in two cases: drinking while
        // neither stunned nor swapping, or an allowed attack or forced lunge while not blocking,
        // dodging, stunned or swapping.
        if (inputEnabled)
        {
            if (movementBlockedByAttacking == true || dodging == true || stunned == true || swappingShell == true || fishing)
            {
                if (drinking && !stunned && !swappingShell)
                {
                    UpdateWalkVelocity();
                }
                else if (blocking == false && dodging == false && stunned == false && swappingShell == false && (attackLungeAllowed == true || forcedLungeAllowed == true))
                {
                    UpdateWalkVelocity();
                }
            }
            else
            {
                UpdateWalkVelocity();
            }
        }
    }

    public void ResetWalkVector()
    {
        // Clears both the camera-relative input and the raw walk vector. The next step then adds
        // no walk force, and stair climbing sees no input.
        cameraRelativeWalkVector = Vector3.zero;
        currentWalkVector = Vector3.zero;
    }

    /// <summary> NOTE: Differs from <see cref="Character.UpdateWalkVelocity(bool)"/> in that it updates only the player's velocity, with walk input.<para/>
    /// It does not handle additional juicyness for turning direction etc, that is handled in <see cref="UpdateLook"/> with <see cref="spinning"/>. </summary>
    protected virtual void UpdateWalkVelocity()
    {
        // Works on horizontal velocity only; vertical motion is left to gravity and jumping.
        Vector3 prevVel = Util.ZeroY(velocity);
        Vector3 nextVel = prevVel.normalized;
        // Dot plus one, clamped to 0..1. Input against the current motion gives 0, and 120 degrees
        // gives 0.5. Perpendicular or aligned input gives 1, and so does no input, because the
        // normalized zero vector makes the dot 0.
        float inputInfluence = Mathf.Clamp01(Vector3.Dot(nextVel, cameraRelativeWalkVector.normalized) + 1);

        // don't immediately start counting timer if we didn't just stop
        if (prevVel.magnitude * inputInfluence < 6)
        {
            // Below an effective speed of 6 the startup timer is reset to the -1 marker. For
            // example, speed 10 with reversed input (influence 0) gives 0 and also resets it.
            lastStartedWalking = -1f;
        }
        else if (lastStartedWalking == -1f)
        {
            // The timer starts on the first step above the threshold and then holds until speed
            // drops again.
            lastStartedWalking = Time.fixedTime;
        }

        if (grabbingItem)
        {
            // While grabbing an item no walk force is made. The air and ground code below still
            // runs with this zero force.
            nonVerticalForce = Vector3.zero;
        }
        else
        {
            // Seconds since the walk started, or 0 while the -1 marker is set.
            float timeSinceStartingWalk = lastStartedWalking > -1 ? Time.fixedTime - lastStartedWalking : 0;
            
            // startup
            float startupMultiplier = cameraRelativeWalkVector.magnitude <= 0.8f || !visuallyGrounded || !stats.walkStartupBoostEnabled ? 1 : stats.walkStartupCurve.Evaluate(timeSinceStartingWalk);
            // The startup boost applies only with near-full input (above 0.8), while visually
            // grounded and with the boost enabled. Otherwise the multiplier is 1; when it applies,
            // the curve is sampled at the time since walking started.
            nonVerticalForce = cameraRelativeWalkVector * currentWalkAcceleration * startupMultiplier;
        }

        // apply non-vertical forces
        if (onGround == false)
        {
            // On a steep slope the force loses its component along the slope's horizontal normal,
            // so air input can neither push into nor pull away from the slope face.
            if (onSteepSlope)
            {
                Vector3 slopeDir = Util.ZeroY(groundDetector.groundNormal);
                nonVerticalForce = Vector3.ProjectOnPlane(nonVerticalForce, -slopeDir);
            }
            else if (prevVel.magnitude > (DebugSettings.GetGodModeBool(GodModeBool.ModifyMoveSpeed) ? DebugSettings.settings.godModeSettings.godMode.walkAccRate : stats.maxAirControlVelocity))
            {
                // Above max air control speed, input may steer and slow but not speed up. proj is
                // the force along current motion; if adding it would increase speed, it is
                // subtracted. Example: moving fast with force pointing forward, nextVel grows and
                // the forward part is removed; pointing backward, nextVel shrinks and the force
                // stays.
                Vector3 proj = Vector3.Project(nonVerticalForce, prevVel);
                nextVel = prevVel + Vector3.ClampMagnitude(proj, prevVel.magnitude);

                if (nextVel.magnitude > prevVel.magnitude)
                {
                    nonVerticalForce -= proj;
                }
            }
            // Air force is applied here, then execution falls through to UpdateStairs.
            rb.AddForce(nonVerticalForce);
        }
        else
        {
            if (attackLungeAllowed)
            {
                // An attack lunge keeps only the part of the input along the horizontal facing,
                // scaled by the lunge multiplier, and still goes through terrain translation
                // below.
                nonVerticalForce = Vector3.Project(nonVerticalForce, Util.ZeroY(view.transform.forward)) * currentLungeForceMultiplier;
            }
            else if (forcedLungeAllowed)
            {
                // A forced lunge ignores input, pushes forward at 50 times the lunge multiplier,
                // and returns before terrain translation, rolling and UpdateStairs.
                rb.AddForce(Util.ZeroY(view.transform.forward) * currentLungeForceMultiplier * 50);
                return;
            }

            // TranslateToTerrain adapts the horizontal force to the ground. Its result is added as
            // force when walking and used as a steering target when rolling.
            Vector3 nextVelocity = TranslateToTerrain(nonVerticalForce);
            if (rolling)
            {
                // Rolling adds a downhill push: the horizontal ground normal projected onto the
                // ground plane points down the slope, and on flat ground it is zero.
                rb.AddForce(Vector3.ProjectOnPlane(Util.ZeroY(groundDetector.groundNormal), groundDetector.groundNormal) * stats.additionalRollForce);
                if (nextVelocity.magnitude > 0)
                {
                    // Rolling steers rather than accelerates. Velocity turns toward the terrain
                    // target by at most rollSteerSpeed degrees per second, with its length kept,
                    // because the magnitude delta is 0; a zero target is skipped.
                    velocity = Vector3.RotateTowards(velocity, nextVelocity, Mathf.Deg2Rad * stats.rollSteerSpeed * Time.fixedDeltaTime, 0);
                }

                // Rolling makes noise with or without input, then returns before UpdateStairs.
                TrySendAudioTeltavexEventWalking();
                return;
            }
            else
            {
                // Walk noise is only sent while there is walk input. Standing still on the ground
                // makes no footstep teltavex.
                if (currentWalkVector.magnitude > 0f) { TrySendAudioTeltavexEventWalking(); }
                // Walking adds the terrain-adjusted vector as force each physics step, so speed
                // builds up against drag and friction rather than being set directly.
                rb.AddForce(nextVelocity);
            }
        }
        // Runs after air steps and plain ground walking; forced lunges and rolls return before
        // reaching it.
        UpdateStairs();
    }

    // Stairs
    private StairDetector stairDetector
    {
        get
        {
            if (!_sd)
            {
                // The detector is looked up among the children once and cached in _sd. Unity's
                // overloaded truth test makes a destroyed detector count as missing, so it is
                // looked up again.
                _sd = GetComponentInChildren<StairDetector>();
            }
            return _sd;
        }
    }

    /// <summary> Handles moving the player up stairs. </summary>
    void UpdateStairs()
    {
        // Climbing needs ground, an input of exactly magnitude 1, and input within 15 degrees of
        // the view's forward.
        if (onGround && currentWalkVector.magnitude == 1)
        {
            if (Vector3.Angle(cameraRelativeWalkVector, view.transform.forward) < 15)
            {
                if (stairDetector.TestStair())
                {
                    // The detector must hit on two checks in a row before lifting, and a miss
                    // resets the count. While stairFrames is above 0, onGround reports true.
                    stairFrames += 1;
                    if (stairFrames >= 2)
                    {
                        velocity = Util.ZeroY(velocity);
                        // The lift zeroes vertical velocity and moves the body up by raiseRate
                        // units per second of fixed time.
                        rb.MovePosition(rb.position + Vector3.up * stairDetector.raiseRate * Time.fixedDeltaTime);
                    }
                }
                else
                {
                    stairFrames = 0;
                }
            }
        }
    }
    #endregion

    #region Player Audio
    /// <summary>
    /// Checked at most once per 0.2 seconds. The timestamp only updates when an event is actually
    /// sent, so silent steps keep checking on every call.
    /// </summary>
    private void TrySendAudioTeltavexEventWalking()
    {
        // Check that we should do this every so often
        if (lastSentAudioTeltavexEvent < Time.time - 0.2f)
        {
            // Start at silent
            AudioTeltavexEvent.Volume tier = AudioTeltavexEvent.Volume.Silent;

            // If stealthed
            if (statusEffects.stealth)
            {
                // Stealth keeps footsteps silent whatever the movement state.
                tier = AudioTeltavexEvent.Volume.Silent;
            }
            else
            {
                // Order sets priority: rolling is loud, blocking is silent, sprinting or gliding
                // is medium loud, and anything else is medium quiet.
                if (rolling)
                {
                    tier = AudioTeltavexEvent.Volume.Loud;
                }
                else if (blocking)
                {
                    tier = AudioTeltavexEvent.Volume.Silent;
                }
                else if (sprinting || gliding)
                {
                    tier = AudioTeltavexEvent.Volume.MediumLoud;
                }
                else
                {
                    tier = AudioTeltavexEvent.Volume.MediumQuiet;
                }
            }


            // The stowaway value is rounded to whole steps, and each step shifts the tier's
            // integer value by 10. The result is clamped to 0..40, so a mod of -1 lowers the tier
            // by 10, and if that reaches 0 no event is sent.
            int volumeTiersApplied = Mathf.RoundToInt(PassengerManager.GetStowawayModValue(StowawayModType.FootstepTier)) * 10;
            tier = (AudioTeltavexEvent.Volume)Mathf.Clamp((int)tier + volumeTiersApplied, 0, 40);

            if ((int)tier > 0)
            {
                lastSentAudioTeltavexEvent = Time.time;
                // Tiers whose integer value is 20 or less use a 0.25 interval; louder tiers use
                // 0.35.
                float interval = (int)tier <= 20 ? 0.25f : 0.35f;
                AudioTeltavexEvent data = new AudioTeltavexEvent(tier, this, transform.position, AudioTeltavexEvent.Type.PlayerSound, interval);
                GameManager.events.TriggerAudioTeltavexEvent(data);
            }
        }
    }

    void SendAudioTeltavexEventJump()
    {
        // Jump or landing noise goes through the delayed trigger with 0.8 and true. The attack,
        // dodge and shell-spell senders below use the same pattern with their own volume and
        // arguments.
        AudioTeltavexEvent data = new AudioTeltavexEvent(AudioTeltavexEvent.Volume.MediumLoud, this, transform.position, AudioTeltavexEvent.Type.PlayerSound, 1);
        GameManager.events.TriggerAudioTeltavexEventDelayed(data, 0.8f, true);
    }

    void SendAudioTeltavexEventAttack()
    {
        AudioTeltavexEvent data = new AudioTeltavexEvent(AudioTeltavexEvent.Volume.Loud, this, transform.position, AudioTeltavexEvent.Type.PlayerSound, 1);
        GameManager.events.TriggerAudioTeltavexEventDelayed(data, 1f, true);
    }

    void SendAudioTeltavexEventDodgeRoll()
    {
        AudioTeltavexEvent data = new AudioTeltavexEvent(AudioTeltavexEvent.Volume.MediumLoud, this, transform.position, AudioTeltavexEvent.Type.PlayerSound, 1);
        GameManager.events.TriggerAudioTeltavexEventDelayed(data, 1, true);
    }

    void SendAudioTeltavexEventShellSpell()
    {
        AudioTeltavexEvent data = new AudioTeltavexEvent(AudioTeltavexEvent.Volume.Loud, this, transform.position, AudioTeltavexEvent.Type.PlayerSound, 1);
        GameManager.events.TriggerAudioTeltavexEventDelayed(data, 1, false);
    }
    #endregion

    #region [SECTION] Look / Aim

    /// <summary>
    /// Set by UpdateManualAim: true only when camera input moved yaw or pitch this frame, and false
    /// while the camera's vertical tween runs.
    /// </summary>
    public bool updatedLookThisFrame { get; private set; }

    /// <summary> The player's Yaw rotation affects all players.<para/>
    /// The player's Pitch is shared between all players. </summary>
    protected void UpdateManualAim()
    {
        // Skipped after TestFocus recentered the camera this frame; updatedLookThisFrame then
        // keeps its previous value.
        if (_centeredAimThisFrame) { return; }

        // Sensitivity is the stat times the user setting divided by 10, so a setting of 10 leaves
        // it unchanged and 5 halves it. Unscaled delta time keeps aim speed independent of the
        // time scale.
        Vector2 input = this.input.GetCameraAxis() * (stats.controllerSensitivity * (UserSettings.GetInt("controllerSensitivity") / 10f)) * Time.unscaledDeltaTime;
        if (chargingThrow)
        {
            input *= stats.throwAimSensitivityMultiplier;
        }
        // Yaw updates even during a vertical camera tween; only pitch waits for the tween to
        // finish.
        aimAngleX += input.x;

        if (CameraController.instance.verticalRotationTweening)
        {
            updatedLookThisFrame = false;
            return;
        }

        aimAngleY -= input.y;
        // Every pitch change passes through CameraController.CorrectPitchAngle before it is kept.
        aimAngleY = CameraController.CorrectPitchAngle(aimAngleY);

        updatedLookThisFrame = input.x != 0 || input.y != 0;
    }

    protected void UpdateThrowFocusAim()
    {
        Vector2 input = this.input.GetCameraAxis() * (stats.controllerSensitivity * (UserSettings.GetInt("controllerSensitivity") / 10f)) * stats.focusThrowAimSensitivityMultiplier * Time.deltaTime;
    }

    #endregion

    #region [SECTION] Friction

    /// <summary> Ground loss / gain. <para/> Used for animation/control state/physics logic per-frame.
    /// <para/> NOTE: We are NOT allowed to walk on <see cref="GroundDetector.steepSlopeMinAngle"/> slopes. </summary>
    public bool? onGroundCache { get; set; }

    public override bool onGround
    {
        get
        {
            // Returns the cached value when one exists. The first read after the cache is cleared
            // decides the answer for every later read until onGroundCache is set back to null.
            if (onGroundCache != null) { return onGroundCache.Value; }
            // The grounded failsafe and stair climbing both report grounded whatever the detector
            // says.
            if (groundedFailsafeActive)
            {
                onGroundCache = true;
                return true;
            }
            if (stairFrames > 0)
            {
                onGroundCache = true;
                return true;
            }
            // Otherwise grounded means touching ground, not on a steep slope and not in jump
            // cooldown. A fresh jump therefore reads as airborne even while the detector still
            // touches.
            bool _onGround = groundDetector.touchingGround && !onSteepSlope && !jumpOnCooldown;
            if (!_onGround && debugOnGround)
            {
                Teltavex.LogError("ground detector: " + groundDetector.touchingGround + " steep slope: " + onSteepSlope + " jumped: " + jumpOnCooldown + " time: " + Time.fixedTime, null);
            }
            onGroundCache = _onGround;
            return _onGround;
        }
    }

    /// <summary>
    /// Uses a separate detector from onGround. Gravity stays on while that detector is off the
    /// ground or on a steep slope.
    /// </summary>
    public bool gravityEnabled { get { return !gravityDetector.touchingGround || onSteepSlope; } }

    // Grounding / land juice
    public Vector3 lastGroundedPosition { get; private set; }
    public Vector3 lastGroundedForwardDirection { get; private set; }

    /// <summary> Check if we just landed, and if so, call <see cref="LandOnGround"/>.<para/>
    /// Also is used to cache components of player status during airtime.<para/>
    /// Called on a fixed update since we need to alter <see cref="onGround"/> cache. </summary>
    public void TestLanding()
    {
        // onGround is read once so the rest of the method works with one value.
        bool _onGround = onGround;
        if (controlsLocked)
        {
            AudioManager.SetParameter("playerLand", 0);
        }

        // A first grounded step with upward velocity is treated as still airborne, so brushing
        // ground while rising is not a landing.
        if (wasOnGround == false && _onGround == true && velocity.y > 0) { _onGround = false; }

        if (_onGround == false)
        {
            // Horizontal and vertical air velocity are saved on each airborne step for landing
            // volume and LandOnGroundRoutine.
            previousXZAirVelocity = Util.ZeroY(velocity);
            previousYAirVelocity = velocity.y;

            if (velocity.y > 0)
            {
                // While rising, the apex follows the position; once falling it stops updating and
                // holds the peak. Grounded steps also reset it, so the fall height counts from the
                // last peak or floor.
                lastApexHeight = transform.position.y;
            }
        }

        if (wasOnGround == false && _onGround == true)
        {
            // Landing is skipped when the last grounded time plus afterClimbCantClimbAgainMaxTime
            // is not yet past. With 0.3, leaving ground at 10.0 and landing at 10.2 calls nothing,
            // because 10.3 is not below 10.2.
            if (lastOnGround + afterClimbCantClimbAgainMaxTime < Time.fixedTime)
            {
                LandOnGround();
            }
        }

        if (_onGround)
        {
            if (!controlsLocked)
            {
                // Last-grounded time, position and facing only update while controls are free.
                lastOnGround = Time.fixedTime;
                jumpingFromSludge = false;
                lastGroundedPosition = transform.position;
                lastGroundedForwardDirection = view.transform.forward;
            }
            lastApexHeight = transform.position.y;
        }
        wasOnGround = _onGround;

        // cancel spin
        if (visuallyGrounded)
        {
            spinning = false;
        }

        // A stunned player in the air regains control after falling more than
        // slapstickRegainControlHeightDifference below the recorded stun height. A lastStunned of
        // -1 turns this off.
        if (stunned && !_onGround && lastStunned != -1 && transform.position.y < lastStunnedHeight - stats.slapstickRegainControlHeightDifference)
        {
            RegainAirControl();
        }
    }

    public void RegainAirControl()
    {
        // Does nothing once dead. Otherwise it clears the flying marker, so LandOnGround skips
        // impact effects, requests the Bounce then PlayerIdle animations, and returns to Normal.
        if (dead)
        {
            return;
        }

        lastSentFlyingTime = -1;
        spinning = false;

        anim.Play("Bounce");
        anim.Play("PlayerIdle");

        state = CHARACTERSTATE.Normal;
    }

    /// <summary> Called when we land after being in air. </summary>
    public void LandOnGround()
    {
        // Landing while rolling only stops the glide: no effects, no velocity change and no
        // landing routine.
        if (rolling)
        {
            StopGlide(true);
        }
        else
        {
            PlayLandingJuice();

            // A lastSentFlyingTime other than -1 marks a launched landing. It adds impact sound,
            // noise, shake and particles once, then clears the marker.
            if (lastSentFlyingTime != -1)
            {
                lastSentFlyingTime = -1;
                spinning = false;
                AudioManager.PlayOneShot("PlayerImpact");
                SendAudioTeltavexEventJump();
                CameraController.instance.Shake(2f, Vector3.down);
                ParticleManager.instance.SpawnStartClimb(transform.position + groundDetector.groundNormal.normalized * 0.4f, groundDetector.groundNormal);
            }

            lastLanded = Time.fixedTime;
            StopGlide(true);
            if (!stunned)
            {
                // Landing unstunned with input under 0.1 kills horizontal speed, so the player
                // stops rather than slides, and records the time.
                if (currentWalkVector.magnitude < 0.1f)
                {
                    velocity = new Vector3(0, velocity.y, 0);
                    lastLandedWithoutInput = Time.fixedTime;
                }
            }
            lookVector = view.transform.forward;

            StartCoroutine(LandOnGroundRoutine());
        }
    }

    public void PlayLandingJuice()
    {
        // Fall speed is clamped to -30..0, so upward speed counts as 0, before it is mapped to a
        // volume; locked controls mute it.
        float landVelocity = Mathf.Clamp(previousYAirVelocity, -30f, 0);
        float volume = Util.RangeLerp(1f, .4f, -20f, -5f, landVelocity);
        if (controlsLocked)
        {
            volume = 0;
        }

        UpdateGroundMaterial();

        // A drop of more than 15 units from the last apex counts as heavy. heavyImpact is sent as
        // 0 when heavy and 1 otherwise.
        bool heavyImpact = lastApexHeight - transform.position.y > 15f;
        FMOD.Studio.EventInstance land = AudioManager.PlayOneShotSource("Player/Land/PlayerLand", transform.position);
        land.setVolume(volume);
        land.setParameterByName("landParam", groundMaterialIndex);
        land.setParameterByName("heavyImpact", heavyImpact ? 0 : 1);
        land.getParameterByName("landParam", out float realValue);
        AudioManager.SetParameter("playerLand", volume);

        // Effects by fall speed: below -10 plays the big effect with a rumble, -10 to -5 the small
        // effect, and anything slower none. For example -12 is big, -7 small and -3 none.
        if (landVelocity < -10f)
        {
            bigLandFX.Play();
            CameraController.instance.Rumble(afterClimbCantClimbAgainMaxTime);
        }
        else if (landVelocity < -5f)
        {
            smallLandFX.Play();
        }
    }

    IEnumerator LandOnGroundRoutine()
    {
        // The target is computed once: the input projected onto the ground plane at the saved
        // horizontal air speed, or zero without input.
        bool input = cameraRelativeWalkVector.magnitude > 0f;
        Vector3 vel = input ? Vector3.ProjectOnPlane(cameraRelativeWalkVector, groundDetector.groundNormal).normalized * previousXZAirVelocity.magnitude : Vector3.zero;

        // Only on ground steeper than 20 degrees, velocity is forced to that target for three
        // physics steps. Landing at 12 on a 30-degree slope with input keeps 12 along the slope.
        if (Vector3.Angle(groundDetector.groundNormal, Vector3.up) > 20f)
        {
            velocity = vel;
            yield return new WaitForFixedUpdate();
            velocity = vel;
            yield return new WaitForFixedUpdate();
            velocity = vel;
        }
    }

    protected void UpdateInputCache()
    {
        // Appends the current walk vector on each call. The loop runs backwards, so RemoveAt never
        // skips an entry while dropping those older than 5 seconds.
        inputCache.Add(new InputCacheEntry(currentWalkVector));

        for (int i = inputCache.Count - 1; i >= 0; i--)
        {
            if (inputCache[i].time < Time.time - 5)
            {
                inputCache.RemoveAt(i);
            }
        }
    }
    #endregion

    #region Focus
    public bool focusing { get; private set; }

    public void ResetCrabness()
    {
        // Clears focus directly rather than through SetFocus, so the camera focus state is not
        // updated and no sound plays.
        focusing = false;
        focusedEnemy = null;
        anim.SetFloat(Player.crabnessParam, 0f);
    }

    private void TestFocus()
    {
        // A lost target drops focus before the press is read.
        if (focusedEnemy == null)
        {
            focusing = false;
            focusedEnemy = null;
        }

        if (input.FocusPressed() && !depressed)
        {
            // A press toggles focus, and depressed ignores it. With no potential target, focus
            // goes back off, the camera recenters, and _centeredAimThisFrame stops manual aim this
            // frame.
            focusing = !focusing;
            if (focusing)
            {
                if (CameraController.instance.potentialFocusTarget == null)
                {
                    focusing = false;
                    _centeredAimThisFrame = true;
                    CameraController.instance.CenterDefaultCamera(true, false, CameraController.instance.settings.manualReCenterTime);
                }
                else
                {
                    SetFocus(CameraController.instance.potentialFocusTarget);
                }
            }
            else
            {
                SetFocus(null);
            }
        }

        // The animator value is 1 while focusing outside hypnosis, cutscenes and item grabbing, or
        // at any time under drunkenClaw; otherwise it is 0.
        anim.SetFloat(Player.crabnessParam, (focusing && !hypnotized && !CameraController.instance.inCutscene && !grabbingItem) || statusEffects.drunkenClaw ? 1f : 0f);
    }

    [Obsolete]
    private void TestFocusInvalid()
    {
    }

    public void SetFocus(Enemy enemy)
    {
        // Any non-null enemy means focused. The camera is told the new state on every call, even
        // when it is unchanged.
        bool focused = enemy != null;

        focusedEnemy = enemy;
        CameraController.instance.SetFocused(focused);

        // Sound plays only when the new state differs from focusing. The On or Off choice reads
        // focusing before it is overwritten below.
        if (focused != focusing)
        {
            if (focusing)
            {
                AudioManager.PlayOneShot("Player/PlayerFocus_On", CameraController.instance.cam.transform.position);
            }
            else
            {
                AudioManager.PlayOneShot("Player/PlayerFocus_Off", CameraController.instance.cam.transform.position);
            }
        }

        focusing = focused;
    }

    private void TestFocusScroll()
    {
        // Hypnosis blocks swapping. Directions are checked right, left, up, down, and only the
        // first one pressed is used; left and right pass true, up and down false.
        if (hypnotized) return;

        if (input.FocusSwapRight())
        {
            CameraController.instance.TrySwapFocusTarget(1, true);
        }
        else if (input.FocusSwapLeft())
        {
            CameraController.instance.TrySwapFocusTarget(-1, true);
        }
        else if (input.FocusSwapUp())
        {
            CameraController.instance.TrySwapFocusTarget(1, false);
        }
        else if (input.FocusSwapDown())
        {
            CameraController.instance.TrySwapFocusTarget(-1, false);
        }
    }
    #endregion

    #region [SECTION] Shells
    private void TestCycleTechnique()
    {
        if (input.CycleTechniquePressed())
        {
            CycleUmamiAttack();
        }
    }
    #endregion

    #region Respawn / Death

    public void ResetPlayer()
    {
        damageCache.Clear();
        hitEventCache.Clear();
        Heal(singlePlayer.startingHealth, false);
        // Umami starts at the stat value plus 100 per unlock, so 2 unlocks add 200.
        GainUmami(singlePlayer.stats.startingUmami + (umamiUnlockTotal * 100));

        view.anim.SetBool("Dead", false);

        state = CHARACTERSTATE.Normal;
        enabled = true;
        view.enabled = true;
        anim.Play("PlayerIdle");
    }

    /// <summary> For Custom Respawn / Placed Death Plane Respawn <para/> 
    /// Kills player using default HitEvent, with sound </summary>
    public override void Die(HitEvent killEvent)
    {
        // The default death plays the death sound.
        Die(killEvent, true);
    }

    public void Die(HitEvent killEvent, bool playSFX)
    {
        // Ignored while loading. A depressed death runs the separate routine and skips everything
        // below, including the dead check.
        if (GUIManager.instance.loading) { return; }
        if (depressed)
        {
            StartCoroutine(DieUnfathomScene(killEvent));
            return;
        }

        if (killEvent == null)
        {
            // A null kill event is replaced with a HitEvent from this player, so later reads of
            // its source, hitbox and weight have an object.
            killEvent = new HitEvent(this);
        }

        // The sequence runs once, and later calls while dead do nothing.
        if (!dead)
        {
            view.StopOneShots();
            if (throwReady || chargingThrow || throwingSpear) { CancelThrow(); }
            LoseUrchin();
            state = CHARACTERSTATE.Dead;
            lastKnocked = Time.time;
            AreaZone.currentZone = null;
            AudioManager.TurnOffCombat();
            AudioManager.StopSecondaryMusic();
            AudioManager.StopAmbience();
            AudioManager.SetMusicPaused(true);
            if (playSFX)
            {
                var evt = AudioManager.PlayOneShotSource("PlayerDie");
                // Die_Size is 1 for a relative hit weight of 300 or more, and 0 otherwise.
                evt.setParameterByName("Die_Size", (float)(killEvent.GetRelativeHitWeight() >= 300 ? 1 : 0));
            }

            // Analytics errors are caught and written to the console, so an exception there cannot
            // cut the death sequence short.
            try
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("microplasticsPutIntoCorpse", CrabFile.current.inventoryData.wallet.clips);
                parameters.Add("killer", killEvent.source ? killEvent.source.name : "null");
                parameters.Add("killerHitbox", killEvent.hitbox ? killEvent.hitbox.name : "null");
                GameManager.TrackEvent("krilDied", parameters);
            }
            catch (System.Exception e)
            {
                Console.WriteLine(e);
            }

            GameManager.instance.PlayerDied();

            SetFocus(null);

            view.Die();
            // Every kill except a grab pummel ragdolls with the hit's knockback. Heavy and
            // UltraHeavy kills also cache the event and stun.
            bool ragdolled = false;
            if (killEvent.hitWeight != HITWEIGHT.GrabPummel)
            {
                ragdolled = true;
                view.Ragdoll(killEvent.knockback);
            }
            if (killEvent.hitWeight == HITWEIGHT.Heavy || killEvent.hitWeight == HITWEIGHT.UltraHeavy)
            {
                cachedKnockbackEvent = killEvent;
                GetStunned();
            }

            // PlayerDead is added and this component is disabled. Post-death physics then runs as
            // a coroutine hosted by GameManager.instance.
            gameObject.AddComponent<PlayerDead>();
            enabled = false;

            if (HasEquippedShell)
            {
                equippedShell.OnWear(view.ragdoll.shell, false);
            }

            GameManager.instance.StartCoroutine(ProcessPhysicsAfterDeath(ragdolled));
        }
    }


    IEnumerator DieUnfathomScene(HitEvent killEvent)
    {
        // Exits if already dead. Otherwise it marks the player dead, stops combat and music, pins
        // the player to the death spot for three frames, then zeroes velocity every second frame
        // until no longer dead.
        if (state == CHARACTERSTATE.Dead)
        {
            yield break;
        }


        Vector3 startingLocation = transform.position;

        state = CHARACTERSTATE.Dead;
        lastKnocked = Time.time;
        AreaZone.currentZone = null;
        AudioManager.TurnOffCombat();
        AudioManager.StopAreaMusic();
        AudioManager.StopSecondaryMusic();
        AudioManager.PlayOneShot("PlayerDie", transform.position);
        SetFocus(null);

        view.anim.Play("Die");

        for (int i = 0; i < 3; i++)
        {
            transform.position = startingLocation;
            velocity = Vector3.zero;
            yield return null;
        }
        while (dead)
        {
            velocity = Vector3.zero;
            yield return null;
            yield return null;
        }

    }

    public IEnumerator BackFromTheDead()
    {
        // Revives, clears status effects and heals. After one second it forces Normal state and
        // clears prone each frame until neither stunned nor prone, and only then clears depressed.
        Revive();
        statusEffects.ClearAllStatusEffects();
        prone = false;
        cameraRelativeWalkVector = Vector3.zero;
        Heal(startingHealth, true);
        view.anim.Play("PlayerGetupForward");
        yield return new WaitForSeconds(1);
        prone = false;
        while (stunned || prone)
        {
            state = CHARACTERSTATE.Normal;
            prone = false;
            yield return null;
        }
        depressed = false;
    }

    IEnumerator ProcessPhysicsAfterDeath(bool ragdolled)
    {
        // Loops while the object exists; Unity's overloaded null test turns false after
        // destruction. While grabbed it only waits. Ragdolled bodies are kept kinematic with zero
        // velocity; otherwise drag, gravity and friction keep running each physics step.
        while (this != null)
        {
            if (grabbed)
            {
                yield return null;
                continue;
            }

            if (ragdolled)
            {
                ForceKinematic(true);
                velocity = Vector3.zero;
            }
            else
            {
                UpdateDrag();
                UpdateGravity();
                UpdateFriction();
            }

            yield return new WaitForFixedUpdate();
        }
    }

    public virtual bool isSkull { get { return false; } }

    #endregion

    #region Hit Logic

    /// <summary>
    /// True for stats.parryInvincibility seconds after lastParried.
    /// </summary>
    bool parryInvincibility => (lastParried + stats.parryInvincibility) > Time.time;

    /// <summary> Usually happens when we take a hit while blocking. </summary>
    public void GetRattled(float time)
    {
        // Also stamps lastStunned, which TestLanding checks against -1 for the airborne regain
        // test.
        state = CHARACTERSTATE.Rattled;
        currentRattleTime = time;
        lastStunned = Time.time;
    }

    protected override bool ProcessHitEvent(HitEvent e)
    {
        // Returns false, meaning the hit is not processed, during loading or while damage is off.
        if (GUIManager.instance.loading) { return false; }
        if (canBeDamaged)
        {
            // Sound/Camera Juice
            bool hitboxCheck = e.hitbox != null;

            // A parry needs an open parry window, a parryable hit and the Parries unlock. It
            // consumes the hit without damage.
            if (parryActive && e.parryable && CrabFile.current.unlocks[SkillTreeUnlocks.Parries].unlocked)
            {
                ParryHit(e);
                return false;
            }

            if (e.source)
            {
                // The attacker is told of the hit before damage is applied, and gets hit pause
                // unless the hitbox skips it.
                e.source.OnSuccessfulHit(e);

                if (e.source.view && hitboxCheck && !e.hitbox.skipHitPause)
                {
                    e.source.view.AddHitPause(e.hitWeight);
                }
            }

            PlanktonRegen(StowawayModType.UmamiRestoredOnHurt);

            // Electrocute hits set damageMultiplier to 0 if already electrocuted. Otherwise the
            // rubber mod halves it, so 1 becomes 0.5.
            if (e.hitboxTag.HasFlag(HitboxTag.Electrocute))
            {
                if (electrocuted)
                {
                    e.damageMultiplier *= 0f;
                }
                else if (PassengerManager.GetStowawayModValue(StowawayModType.isRubber) > 0)
                {
                    e.damageMultiplier *= 0.5f;
                }
            }

            TakeDamage(e);

            // FORZEN FORK
            float freezeAmount = PassengerManager.instance.totalStowawayMods.GetStowawayModValue(StowawayModType.SlowOnHurt);
            // The attacker is frozen only when the mod is set, damage is above 0 and the source is
            // an Enemy.
            if (freezeAmount != 0f && e.damage > 0f)
            {
                (e.source as Enemy)?.Freeze(freezeAmount, 0, 0.5f);
            }

            // DEFLECT HEAVY ATTACKS
            if (blocking && e.hitWeight == HITWEIGHT.UltraHeavy && !e.crushing && !statusEffects.fortified && HasEquippedShell && equippedShell.stats.canRoll)
            {
                // A blocked, non-crushing ultra-heavy hit with a rollable shell and no fortify
                // turns the player along the knockback. Horizontal knockback is halved and
                // vertical dropped, block is forced for 1 second and a roll starts; the reduced
                // knockback still goes through GetKnocked below.
                SnapLook(Util.ZeroY(e.knockback).normalized);
                e.knockback = Util.ZeroY(e.knockback) * 0.5f;
                forcedBlockTime = 1f;
                StartRolling();
            }

            // Combat
            if (e.knockback.magnitude > 0 || (int)e.hitWeight > 1)
            {
                // Runs for any knockback or a hit weight whose integer value is above 1.
                if (e.source)
                {
                    IgnoreCollisions(e.source, 0.1f);
                }
                // A dead player takes the raw knockback, and the cached event is cleared.
                if (dead)
                {
                    ApplyKnockback(e.knockback);
                    cachedKnockbackEvent = null;
                }
                else if ((blocking && HasEquippedShell && e.hitWeight != HITWEIGHT.UltraHeavy && !(e.knockback.magnitude >= stats.GetKnockbackThresholdFromShellWeight(equippedShell.stats.weight))))
                {
                    // NO KNOCKBACK
                }
                else
                {
                    GetKnocked(e);
                }
            }

            if (hitboxCheck)
            {
                // A hitbox with self knockback pushes the attacker back as well.
                if (e.hitbox.selfKnockback > 0f && e.source.rb)
                {
                    e.source.TakeSelfKnockback(this, e.hitbox.selfKnockback, e.hitbox.selfKnockbackCancelsLunge);
                }

                view.AddHitPause(e.hitWeight);
            }

            if (e.afflictionType != HitEvent.AFFLICTIONTYPE.NONE)
            {
                TakeAffliction(e);
            }

            if (e.hitWeight != HITWEIGHT.Default)
            {
                ResetAttackBehavior();
            }

            // Juggernaut ends processing here: no rattle, position snap, hurt sound, invincibility
            // frames, interrupt or stun.
            if (statusEffects.juggernaut)
            {
                return true;
            }
            else if (blocking && !(e.crushing && !statusEffects.fortified))
            {
                // A block holds unless the hit is crushing and the player is not fortified. A held
                // block clears hit pause, rattles by weight and ends processing.
                view.hitPauseAmount = 0f;
                if (e.hitWeight == HITWEIGHT.Default)
                {
                    GetRattled(stats.rattleTimeDefault);
                }
                else if (e.hitWeight == HITWEIGHT.Heavy || e.hitWeight == HITWEIGHT.UltraHeavy)
                {
                    GetRattled(stats.rattleTimeHeavy);
                }
                return true;
            }
            else if (e.hitWeight == HITWEIGHT.Default && !visuallyGrounded)
            {
                // Default hits in the air are promoted to Heavy, which leads to a stun below.
                e.hitWeight = HITWEIGHT.Heavy;
            }

            // Set Position just in case
            if (hitboxCheck && e.hitbox.setPlayerPositionTransform)
            {
                // Raycast down just in case, but only if within 5 meters
                RaycastHit hit = new RaycastHit();
                // The ray starts 10 units above the target and reaches 10 down. A hit moves the
                // player only within 5 units of the start, meaning 5 to 10 above the target; with
                // no hit the player goes to the target itself.
                if (Physics.Raycast(e.hitbox.setPlayerPositionTransform.position + Vector3.up * 10f, Vector3.down, out hit, 10f, GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore))
                {
                    if (Vector3.Distance(e.hitbox.setPlayerPositionTransform.position + Vector3.up * 10f, hit.point) < 5f)
                    {
                        transform.position = hit.point;
                    }
                }
                else
                {
                    transform.position = e.hitbox.setPlayerPositionTransform.position;
                }
            }

            // Hurt sound and invincibility frames apply only to damaging non-Default hits.
            // Invincibility frames are also skipped while blocking.
            if (e.damage > 0 && e.hitWeight != HITWEIGHT.Default) // NOT DEFAULT -> Apear times too rapidly
            {
                if (!dead)
                {
                    PlayHurtSound(e.hitWeight);
                }
                if (!blocking)
                {
                    MakeInvincible(stats.damagedIFrames);
                }
            }

            // Reactions by weight: Default and MultiHit interrupt, Heavy and UltraHeavy stun, each
            // only without super armor, and FalconPunch stuns even through super armor.
            if (e.hitWeight == HITWEIGHT.Default && !hasSuperArmor) { GetInterrupted(e); }
            if (e.hitWeight == HITWEIGHT.MultiHit && !hasSuperArmor) { GetInterrupted(e); }
            else if (e.hitWeight == HITWEIGHT.Heavy && !hasSuperArmor) { GetStunned(e); }
            else if (e.hitWeight == HITWEIGHT.UltraHeavy && !hasSuperArmor) { GetStunned(e); }
            else if (e.hitWeight == HITWEIGHT.FalconPunch) { GetStunned(e); }

            return true;
        }
        return false;
    }
    #endregion
}
