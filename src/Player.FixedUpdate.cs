/*
 * Runs the player's physics-step simulation and the render-frame pose work that depends on it.
 * FixedUpdate reads input unless the player is dead, controls are locked or hypnotized. It then
 * runs dodge, landing, drag, gravity, friction, roll, climbing, velocity, animator and lunge
 * updates in a fixed order, and ends with the safe-zone, bounce and clipping checks. LateUpdate
 * applies the look and procedural lean, head-look and shell offsets at most once per new physics
 * step, using _lastFixedUpdateProcessedTime to tell. DodgeRollRoutine is a coroutine that advances
 * one physics step per loop and shares velocity, dodge flags and timers with the per-step updates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using NaughtyAttributes;
using Rewired;
using Rewired.UI.ControlMapper;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.Animations.Rigging;
using PelbeLia;
using System.Linq;

public partial class Player : Character
{
    /// <summary>
    /// Sets up the dodge once, then loops one physics step per yield until dodging is cleared or
    /// dodgeTimer reaches the lock time. This method only resets dodgeTimer and dodgeFrames, so the
    /// loop ends only when something else advances them or clears dodging.
    /// </summary>
    private IEnumerator DodgeRollRoutine()
    {
        // Captured before any state changes; a zero vector here means no stick input, which
        // selects the stepback branch and the default facing below.
        Vector3 dir = cameraRelativeWalkVector.normalized;
        dodgeTimer = 0f;
        dodgeFrames = 0;
        dodging = true;
        canTechRoll = false;
        bufferedAction = null;
        StopLunge(false);
        if (fishing)
        {
            CancelFishing();
        }
        anim.SetFloat("DodgeSpeed", DodgeSpeed());
        dodgeInvincibility = true;
        CancelInvincibility();
        // Read before StopBlocking so the stepback test sees whether the player was blocking when
        // the dodge began.
        bool didBlock = blocking;
        StopBlocking(false, true);
        dodgeTimer = 0f;
        dodgeFrames = 0;
        isStepBackDodge = false;
        SendAudioTeltavexEventDodgeRoll();
        // A stepback needs the unlock, no directional input, not being prone and not having been
        // blocking; anything else plays the normal dodge.
        if (CrabFile.current.unlocks[SkillTreeUnlocks.Skedaddle].unlocked && dir == Vector3.zero && !prone && !didBlock)
        {
            isStepBackDodge = true;
            anim.Play("StepbackDodge", 0, .05f);
            view.PlayVFX(15);
        }
        else
        {
            isStepBackDodge = false;
            anim.Play("Dodge", 0, .05f);
            // The dodge animation weight is forced to 0 in the air.
            anim.SetFloat("DodgeWeight", onGround ? dodgeAnimationParam : 0);
            view.PlayVFX(40);
        }
        
        if (sludgeHeavyRoll)
        {
            GameObject prefab = ParticleManager.instance.gunkSplash;
            GameObject particle = ParticleManager.instance.Spawn(prefab, transform.position);
            particle.transform.localScale = Vector3.one * .66f;
        }
        
        if (isStepBackDodge)
        {
            view.PlaySound("Player/Skills/Skedaddle");
        }
        else if (HasEquippedShell)
        {
            // Only these three weights have a sound; a shell with any other weight plays no dodge
            // sound.
            if (equippedShell.GetRollWeight() == ShellStats.WEIGHT.Light)
                view.PlaySound("Player/PlayerDodge_Light");
            else if (equippedShell.GetRollWeight() == ShellStats.WEIGHT.Medium)
                view.PlaySound("Player/PlayerDodge_Medium");
            else if (equippedShell.GetRollWeight() == ShellStats.WEIGHT.Heavy)
                view.PlaySound("Player/PlayerDodge_Heavy");
        }
        else
            view.PlaySound("Dodge");
        anim.Play("IdleHands", 1, 0);
        if (!isStepBackDodge && dir != Vector3.zero)
            SnapLook(dir);
        CameraController.instance.Rumble(.2f);
        // With no input, a stepback moves backwards along the view's facing and a normal dodge
        // moves forwards.
        if (dir == Vector3.zero)
        {
            if (isStepBackDodge)
            {
                dir = -view.transform.forward.normalized;
            }
            else
            {
                dir = view.transform.forward.normalized;
            }
        }
        if (onGround)
        {
            // Projecting onto the ground plane makes the dodge follow the slope instead of pushing
            // into or off it.
            dir = Vector3.ProjectOnPlane(dir, groundDetector.groundNormal).normalized;
        }
        velocity = dir * dodgeSpeed;
        if (isStepBackDodge)
        {
            // The stepback keeps the player facing away from the direction of travel.
            lookVector = -dir;
        }
        CancelWalkVelocity();
        canBufferAction = false;
        _sprinting = false;
        float forceTime = dodgeForceTime;
        float iFrames = dodgeInvincibilityFrames;
        bool willAvoidCliff = true;

        // Faster dodges lock input for less time, e.g. a lock time of 0.5 with DodgeSpeed 1.25
        // gives 0.4.
        currentDodgeLockTime = dodgeInputLockTime / DodgeSpeed();
        if (!onGround)
        {
            // An air dodge gets one upward force, and adding up to dir also tilts every per-step
            // push below upward; dir is no longer unit length after this.
            rb.AddForce(Vector3.up * stats.airDodgeUpwardForce);
            dir += Vector3.up;
            airActioned = true;
            StopGlide(true);
        }
        while (dodging && dodgeTimer < currentDodgeLockTime)
        {
            if (onGround)
            {
                // After dodgeCliffFrames steps, each grounded step checks for a ledge ahead;
                // finding one zeroes velocity and forceTime so no further push is applied, and
                // willAvoidCliff stops the check from repeating. Reprojection only runs before
                // that threshold or after a ledge stop.
                if (willAvoidCliff && dodgeFrames >= stats.dodgeCliffFrames)
                {
                    if (FacingCliff(view.transform.forward, stats.dodgeCliffRaycastDistance,
                            stats.dodgeCliffHeight))
                    {
                        willAvoidCliff = false;
                        velocity = Vector3.zero;
                        forceTime = 0;
                    }
                }
                else
                {
                    dir = Vector3.ProjectOnPlane(dir, groundDetector.groundNormal).normalized;
                    // Keeps the current speed but bends its direction to the current ground
                    // normal.
                    velocity = dir * velocity.magnitude;
                }
            } 
            else 
            {
                // Leaving the ground once turns off the cliff check for the rest of this dodge.
                willAvoidCliff = false;
            }
            
            if (dodgeTimer < forceTime)
            {
                // The push lasts only while dodgeTimer is below forceTime and uses the ground or
                // air force depending on this step's grounding.
                rb.AddForce(dir * (onGround ? stats.dodgeForce : stats.airDodgeForce) * Time.fixedDeltaTime);
            }
            // Invincibility ends once the step count reaches the i-frame count, while the dodge
            // itself may continue.
            if (dodgeFrames >= iFrames)
            {
                dodgeInvincibility = false;
            }

            // Refreshed every step so the cooldown is measured from the last step of the dodge.
            lastDodged = Time.time;
            dodgeCooldown = stats.dodgeCooldown;
            // A buffered attack during the cancel window ends the loop on this step.
            if (canAttackCancel && attackBuffered)
                dodging = false;
            yield return new WaitForFixedUpdate();
        }
        // Clears every dodge and cancel flag before TryRunBufferedAction so the buffered action
        // starts from a non-dodging state.
        isStepBackDodge = false;
        dodging = false;
        dodgeInvincibility = false;
        lastDodged = Time.time;
        dodgeCooldown = stats.dodgeCooldown;
        canBufferAction = false;
        canAttackCancel = false;
        canNonAttackCancel = false;
        TryRunBufferedAction();
    }

    /// <summary>
    /// Blocking stops a lunge, and an attack marked stopLungeIfFacingCliff stops at a ledge 2 units
    /// ahead with at least a 3 unit drop. The base lunge movement only runs while visually
    /// grounded.
    /// </summary>
    protected override void UpdateLunge()
    {
        if (lunging && blocking)
            StopLunge(false);
        if (lunging && currentAttackBehavior && currentAttackBehavior.stopLungeIfFacingCliff &&
            FacingCliff(view.transform.forward, 2f, 3f))
        {
            StopLunge(true);
        }
        if(visuallyGrounded)
            base.UpdateLunge();
    }

    /// <summary>
    /// Returns false for a zero direction or when there is no ledge detector; otherwise it forwards
    /// to the detector with its fourth argument fixed to false.
    /// </summary>
    public override bool FacingCliff(Vector3 dir, float distance, float minCliffHeight, bool detailed = false,
        float minDetailedDistance = 5, bool debug = false)
    {
        if (dir.magnitude == 0)
            return false;
        if (!ledgeDetector)
            return false;

        return ledgeDetector.FacingLedge(dir, distance, minCliffHeight, false, detailed, minDetailedDistance, debug);
    }

    /// <summary>
    /// tpf is positive only on the first render frame after one or more new physics steps, so
    /// procedural animation runs at most once per step and receives the whole elapsed fixed time.
    /// </summary>
    protected void LateUpdate()
    {
        base.UpdateEntityLate();
        if (!isPuppetPlayer)
        {
            UpdateLook();
        }
        float tpf = Time.fixedTime - _lastFixedUpdateProcessedTime;
        if (tpf > 0)
        {
            if (rolling)
                UpdateRollingTransform(tpf);
            UpdateProceduralAnimation(tpf);
            _lastFixedUpdateProcessedTime = Time.fixedTime;
        }
        if(grabbed)
            UpdateGrabbed();
        if (hasSpear)
        {
            SetTetherPositions(spearHandTransform.position, currentSpear.endLoop.transform.position);
        }
    }

    /// <summary>
    /// Here acceleration is a per-second rate, overwriting the raw per-step difference FixedUpdate
    /// stored, and is then smoothed into lerpedAcceleration.
    /// </summary>
    private void UpdateProceduralAnimation(float deltaTime)
    {
        if (deltaTime > 0)
            acceleration = (velocity - previousVelocity) / deltaTime;
        lerpedAcceleration = Util.FollowLerp(lerpedAcceleration, acceleration, 5, false);
        
        // The drunken-claw face takes priority over the fear face; the first weight is only
        // raised, to at least 60, never lowered.
        if (statusEffects.drunkenClaw)
        {
            view.meshRenderer.SetBlendShapeWeight(8, Mathf.Max(singlePlayer.view.meshRenderer.GetBlendShapeWeight(8), 60));
            view.meshRenderer.SetBlendShapeWeight(10, 100);
            view.meshRenderer.SetBlendShapeWeight(4, 95);
            view.meshRenderer.SetBlendShapeWeight(7, 10);
        }
        else if (currentFear != null)
        {
            view.eyeTracker.pupilDilation = .33f;
            view.meshRenderer.SetBlendShapeWeight(7, 100);
            view.meshRenderer.SetBlendShapeWeight(9, 100);
        }

        // While fishing, the stick tilts the body pivot by up to 30 degrees of pitch and 15
        // degrees of roll.
        if (GUIManager.instance.fishingUI.fishingInProgress)
        {
            float pivotAngleMax = 30;
            pivotTransform.Rotate(input.GetVerticalAxis() * pivotAngleMax,
                0,
                -input.GetHorizontalAxis() * pivotAngleMax * .5f);
        }
        else if (spinning)
        {
            pivotTransform.transform.up = velocity;
        }
        else if(!stunned && !rolling && !climbing && !focusing && (!attacking || currentAttackBehavior && currentAttackBehavior.customMovement))
        {
            // Acceleration is scaled by 0.02 and capped at length 1, e.g. 25 units per second
            // squared gives 0.5, then moved into the view's local space.
            Vector3 accel = view.transform.InverseTransformDirection(Vector3.ClampMagnitude(lerpedAcceleration * .02f, 1));
            Vector3 euler = startingHipLocalEulerAngles + Quaternion.LookRotation(hipForwardVector, Vector3.up) *
                new Vector3(accel.z, 0, accel.x) * -(sprinting ? sprintingLeanAmount : leanAmount);
            
            // A NaN here would corrupt the pivot rotation, so the lean is reset to zero for this
            // step.
            if(Util.CheckNaNVector3(euler))
            {
                euler = Vector3.zero;
                Teltavex.LogError("NaN detected and caught! - Sam");
            }
            
            // The lean is eased toward its target at a rate of deltaTime * 5 and applied on top of
            // the pivot's existing rotation.
            fakePivotTransform.localRotation = Quaternion.Lerp(fakePivotTransform.localRotation, Quaternion.Euler(euler),
                deltaTime * 5);
            pivotTransform.Rotate(fakePivotTransform.localEulerAngles);
        }
        else
        {
            fakePivotTransform.localEulerAngles = startingHipLocalEulerAngles;
        }
        
        // The chest pitch is the signed angle between the horizontal and the real offset to the
        // target, scaled by how much the player faces it and capped at 50 degrees. For a target 30
        // degrees above and in front, the dot of lookVector with the unnormalized horizontal
        // offset is at least 1 once the target is a unit away, so the result is 30; a target
        // behind gives 0.
        if(headLook)
        {
            if (focusedEnemy && !climbing)
            {
                headLook.transform.position = focusedEnemy.GetCenter();
                headLook.weight = Mathf.Lerp(headLook.weight, 1, deltaTime * 5);
                bodyLook.transform.position = focusedEnemy.transform.position;
                bodyLook.weight = Mathf.Lerp(bodyLook.weight, 1, deltaTime * 5);
                Vector3 myPosRelNorm = focusedEnemy.GetFocusPos() - GetCenter();
                Vector3 noY = Util.ZeroY(myPosRelNorm);
                float angle = Vector3.SignedAngle(noY, myPosRelNorm,
                    Quaternion.Euler(0, 90f, 0) * noY);
                float dot = Vector3.Dot(lookVector, noY);
                float result = Mathf.Clamp(angle * Mathf.Clamp01(dot), -50f, 50f);
                chestPivotTransform.Rotate(Vector3.right, result);
                chestPivotVFXTransform.localRotation = Quaternion.identity;
                chestPivotVFXTransform.Rotate(Vector3.right, result);
            } 
            else if (CameraController.instance.potentialFocusTarget && Vector3.Distance(CameraController.instance.potentialFocusTarget.GetFocusPos(), transform.position) < 20 && !climbing)
            {
                headLook.transform.position = CameraController.instance.potentialFocusTarget.GetCenter();
                headLook.weight = Mathf.Lerp(headLook.weight, 1, deltaTime * 5);
                bodyLook.weight = Mathf.Lerp(bodyLook.weight, 0, deltaTime * 5);
                Vector3 myPosRelNorm = CameraController.instance.potentialFocusTarget.GetFocusPos() - GetCenter();
                Vector3 noY = Util.ZeroY(myPosRelNorm);
                float angle = Vector3.SignedAngle(noY, myPosRelNorm,
                    Quaternion.Euler(0, 90f, 0) * noY);
                float dot = Vector3.Dot(lookVector, noY);
                float result = Mathf.Clamp(angle * Mathf.Clamp01(dot), -50f, 50f);
                chestPivotTransform.Rotate(Vector3.right, result);
                chestPivotVFXTransform.localRotation = Quaternion.identity;
                chestPivotVFXTransform.Rotate(Vector3.right, result);
            }
            else
            {
                headLook.weight = Mathf.Lerp(headLook.weight, 0, deltaTime * 5);
                bodyLook.weight = Mathf.Lerp(bodyLook.weight, 0, deltaTime * 5);
                chestPivotVFXTransform.localRotation = Quaternion.identity;
            }
        }
        // Under juggernaut the shell snaps to the head pivot; otherwise it eases back to its local
        // origin and, under a magnet, wobbles up to 25 degrees.
        if(statusEffects.juggernaut)
        {
            shellTransform.position = headPivotTransform.position;
            shellTransform.rotation = headPivotTransform.rotation;
        }
        else
        {
            shellTransform.localPosition =
                Util.FollowLerp(shellTransform.localPosition, Vector3.zero, 12, false);
            if (GUIManager.instance.HUD.compassUnderMagnet)
            {
                shellTransform.localRotation = Quaternion.Euler(0, 0,
                    Mathf.Sin(Time.time * 30) * 25);
            }
            else
            {
                shellTransform.localRotation = Quaternion.identity;
            }
        }
    }

    /// <summary>
    /// onGroundCache is cleared first so grounding is re-evaluated this step, and acceleration here
    /// is the raw change in velocity per step.
    /// </summary>
    protected void FixedUpdate()
    {
        onGroundCache = null;
        acceleration = velocity - previousVelocity;

        if (!dead)
        {
            if (!controlsLocked && !hypnotized)
            {
                UpdateKinematicFailsafe();
                HandleInputFixed();
            }
            else if (hypnotized)
            {
                HandleHypnosis();
            }
        }
        
        UpdateDodge();
        TestLanding();
        UpdateDrag();
        UpdateGravity();
        UpdateFriction();
        UpdateRoll();
        UpdateClimbing();
        
        // Climbing moves the player by its own means, so the normal velocity update is skipped.
        if(!climbing) UpdateVelocity();
        
        UpdateAnimatorFixed();
        UpdateLungeState();
        UpdateLunge();


        if (afterClimbCantClimbAgainTime > 0)
            afterClimbCantClimbAgainTime -= Time.fixedDeltaTime;

        currentSpeed = velocity.magnitude;
        
        if (!attacking && lungeTransform != null && lungeTransform.gameObject.activeInHierarchy)
            lungeTransform.gameObject.SetActive(false);
        if(grabbed)
            UpdateGrabbedFixed();
        UpdateSafeZone();
        BounceList();
        TestClipping();
        // Stored last so the next step's clipping cast covers exactly this step's movement.
        lastCenterPosition = GetCenter();
    }

    /// <summary>
    /// A position more than 100000 units from the origin kills a living player and resets a dead
    /// one to the origin as kinematic. Otherwise a thin sphere cast along this step's movement of
    /// the center sends the player back to previousPosition when it hits a blocking layer.
    /// </summary>
    private void TestClipping()
    {
        Vector3 pos = transform.position;
        if (pos.magnitude > 100000)
        {
            if (dead)
            {
                velocity = Vector3.zero;
                ForceKinematic(true);
                transform.position = Vector3.zero;
            }
            else
            {
                Die();
            }
        }
        // The movement cast is skipped while a level loads or while in the moon shell.
        if ((LevelDirector.instance && LevelDirector.instance.isLoading) || inMoonShell) return;
        if (!retractingSpear && inputEnabled && Physics.SphereCast(lastCenterPosition, .01f, GetCenter() - lastCenterPosition, out RaycastHit hit, Vector3.Distance(GetCenter(), lastCenterPosition), GlobalSettings.settings.playerBlockingLayers, QueryTriggerInteraction.Ignore))
        {
            Debug.DrawLine(lastCenterPosition, GetCenter(), Color.red, 3);
            transform.position = previousPosition;
        }
    }

    /// <summary>
    /// Rolling uses only the rigidbody's built-in drag and returns early. Otherwise horizontal drag
    /// is chosen by priority: blocking, then stunned or dead, then dodging, then airborne, then
    /// moving, then standing still.
    /// </summary>
    protected override void UpdateDrag()
    {
        if (rolling)
        {
            if (statusEffects.sludged)
            {
                rb.drag = GlobalSettings.settings.statusEffects.sludgeRollDrag;
            }
            else
            {
                rb.drag = 0;
            }
            
            return;
        }
        if (climbing)
        {
            rb.drag = stats.climbDrag;
        }
        else
        {
            rb.drag = 0;
        }
        if (blocking && !rolling)
        {
            if (state == CHARACTERSTATE.Rattled)
            {
                // While rattled, the block drag follows a curve over the time since the stun.
                dragXZ = stats.blockDrag * stats.rattleDragCurve.Evaluate(Time.time - lastStunned);
            }
            else
            {
                dragXZ = stats.blockDrag;
            }
        } 
        else if(stunned || dead)
        {
            // Fast or grounded stunned players use the curve-scaled stun drag; slow ones in the
            // air use the separate air value.
            if (Util.ZeroY(velocity).magnitude > stats.airDragStunnedVelocityThreshold || visuallyGrounded)
            {
                dragXZ = stats.stunnedDrag * Mathf.Clamp01(stats.stunDragCurve.Evaluate(Time.fixedTime - lastStunned));
            }
            else
            {
                dragXZ = stats.airDragStunned;
            }
            dragY = velocity.y >= 0 ? dragXZ : 0;
        }
        else if (dodging || isStepBackDodge)
        {
            dragXZ = onGround ? stats.dodgeDrag : stats.airDodgeDrag;
        } else if (!onGround && !climbing && !attacking)
        {
            dragXZ = stats.airDrag;
        } 
        else if(currentWalkVector.magnitude > 0 || attacking)
        {
            dragXZ = stats.groundDragMoving;
        }
        else
        {
            dragXZ = stats.groundDragStatic;
        }

        if (!stunned)
        {
            if (gliding)
            {
                dragY = GetGlideDrag();
            }
            else
            {
                dragY = 0;
            }
        }

        
        // Outside climbing, dragY is recomputed from gliding alone here, so this final value is
        // what the vertical force uses.
        if(!climbing)
        {
            if (gliding)
                dragY = GetGlideDrag();
            else
                dragY = 0;
            // The drag force is capped at mass * horizontal speed / fixedDeltaTime, the force that
            // would stop horizontal motion in one step, so drag cannot reverse direction.
            rb.AddForce(Vector3.ClampMagnitude(Util.ZeroY(velocity) * -dragXZ, rb.mass * (Util.ZeroY(velocity) / Time.fixedDeltaTime).magnitude));
            if (!onGround && !stunned)
            {
                // Opposes vertical motion in the air: falling gives a negative y and so an upward
                // force.
                rb.AddForce(dragY * velocity.y * Vector3.down);
            }
        }
    }

    /// <summary>
    /// Blocking on a steep slope with a rollable shell counts steps and starts a roll on the 11th
    /// in a row. While rolling, time spent below autoExitRollSpeed accumulates, and reaching
    /// autoExitRollTime ends the roll with a hop.
    /// </summary>
    protected void UpdateRoll()
    {
        if (HasEquippedShell && equippedShell.stats.canRoll && !rolling && blocking && onSteepSlope)
        {
            autoRollTick++;
            if (autoRollTick > 10)
            {
                StartRolling();
            }
        }
        else
        {
            autoRollTick = 0;
        }
        if (rolling)
        {
            if(HasEquippedShell)
                AudioManager.MaintainLoop("PlayerRollLoop", equippedShell.transform);
            if (velocity.magnitude < stats.autoExitRollSpeed)
            {
                lowRollSpeedTime += Time.fixedDeltaTime;
                if (lowRollSpeedTime >= stats.autoExitRollTime)
                {
                    StopRolling();
                    // The hop replaces vertical velocity rather than adding to it.
                    velocity = new Vector3(velocity.x, stats.exitRollHopForce, velocity.z);
                }
            }
            else
            {
                lowRollSpeedTime = 0;
            }
        }
    }

    /// <summary>
    /// Glide drag follows the glide curve over the time since gliding started.
    /// </summary>
    protected float GetGlideDrag()
    {
        float elapsed = Time.fixedTime - lastStartedGliding;
        return stats.glideDrag * stats.glideCurve.Evaluate(elapsed);
    }

    protected void UpdateGravity()
    {
        // The rigidbody is written only when the wanted gravity state differs from its current
        // one.
        bool targetState = gravityEnabled && !climbing && !bouncePadIgnoreGravity;
        if (rb.useGravity != targetState)
        {
            rb.useGravity = targetState;
        }
    }

    protected void UpdateFriction()
    {
        // && binds tighter than ||, so the timed condition applies only to the last group:
        // friction is removed once 0.2 s have passed since landing without input and the player is
        // moving, dodging or airborne.
        bool useNoFriction = (stunned && !isAfk)
                             || dead
                             || Time.fixedTime - lastLandedWithoutInput > .2f
                                && (currentWalkVector.magnitude > 0 || dodging || !onGround);
        footCollider.material = useNoFriction ? noFrictionMaterial : frictionMaterial;
    }

    /// <summary>
    /// The timestamp is refreshed unless the player sits on a steep slope at 0.05 speed or less;
    /// groundedFailsafeActive becomes true after a full second of that.
    /// </summary>
    protected void UpdateCrackFailSafe()
    {
        if (!onSteepSlope || velocity.magnitude > .05f)
        {
            lastHadSafeVelocity = Time.time;
        }
    }

    private bool groundedFailsafeActive => onSteepSlope && lastHadSafeVelocity + 1f < Time.time;

    private void UpdateGroundMaterial()
    {
        string tag = "Untagged";
        // Gunk overrides every ground surface. On layer 27 the terrain splat index replaces the
        // object's tag, and an index outside -1 to 3 keeps the object's tag.
        if (currentSludge != null || gunked)
        {
            tag = "Gunk";
        }
        else if (groundDetector.hasGroundObject)
        {
            tag = EnvironmentMaterial.GetMaterialTag(groundDetector.groundObject);
            if (groundDetector.groundLayer == 27)
            {
                switch (terrainDetector.GetActiveTerrainSplatIndex())
                {
                    case -1:
                        tag = "Untagged";
                        break;
                    case 0: //Sand
                        tag = "Sand";
                        break;
                    case 1: //Grass
                        tag = "Grass";
                        break;
                    case 2: //Road
                        tag = "Road";
                        break;
                    case 3: //Cliff
                        tag = "Road";
                        break;
                    default:
                        break;
                }
            }
        }
        int materialIndex = AudioManager.GetGroundMaterialIndex(tag);
        view.SetGroundMaterial(materialIndex);
        groundMaterialIndex = materialIndex;
    }

    protected void HandleInputFixed()
    {
        if (inputEnabled)
        {
            TestWalkInput();
            UpdateInputCache();
        }
        else
        {
            currentWalkVector = Vector3.zero;
            cameraRelativeWalkVector = Vector3.zero;
        }
    }

    /// <summary>
    /// Stick input is stored in x and y with z at 0. Diagonals are clamped to length 1, e.g. (1,1)
    /// becomes about (0.71,0.71), and anything shorter than 0.1, such as (0.05,0.05), becomes zero.
    /// </summary>
    public void TestWalkInput()
    {
        Vector3 newWalkVector = new Vector3(input.GetHorizontalAxis(), input.GetVerticalAxis());
        float magnitude = newWalkVector.magnitude;
        if (newWalkVector.sqrMagnitude > 1)
        {
            newWalkVector.Normalize();
        }
        else if (magnitude < .1f)
        {
            newWalkVector = Vector3.zero;
        }

        currentWalkVector = newWalkVector;
        cameraRelativeWalkVector = GetCameraRelativeVector(currentWalkVector);

        Debug.DrawLine(cachedSelfTransform.position, cachedSelfTransform.position + cameraRelativeWalkVector * 5,
            Color.green);
    }

    /// <summary>
    /// When locked onto an enemy on the ground, forward input heads straight at the enemy and
    /// sideways input uses a direction rotated 90 - 55 / sqrt(max(distance, 5)) degrees from it. At
    /// 25 units that is about 79 degrees; at 5 or less about 65. Nearer strafing therefore bends
    /// more toward the target.
    /// </summary>
    private Vector3 GetCameraRelativeVector(Vector3 walkVector)
    {
        Vector3 localFinal;
        const float maxStrafeAngle = 80 - 25;
        if (focusing && focusedEnemy && walkVector.z >= 0 && onGround)
        {
            Vector3 posRel = focusedEnemy.GetCenter() - GetCenter();
            Vector3 noYPosRel = Util.ZeroY(posRel);
            Vector3 rightish = Quaternion.AngleAxis(90 - maxStrafeAngle / Mathf.Sqrt(Mathf.Max(noYPosRel.magnitude, 5)), Vector3.up) *
                                   noYPosRel;
            Vector3 leftish = Quaternion.AngleAxis(-90 + maxStrafeAngle / Mathf.Sqrt(Mathf.Max(noYPosRel.magnitude, 5)), Vector3.up) *
                                   noYPosRel;
            Vector3 horizontalFinal;
            if (walkVector.x > 0)
            {
                horizontalFinal = rightish.normalized * walkVector.x;
            }
            else
            {
                horizontalFinal = leftish.normalized * -walkVector.x;
            }
            Vector3 verticalFinal = noYPosRel.normalized * walkVector.y;
            localFinal = horizontalFinal + verticalFinal;
        }
        else
        {
            localFinal = CameraController.FromRawToGlobal(walkVector);
        }

        return localFinal;
    }

    /// <summary>
    /// Within 1 unit of ground off steep slopes also counts as grounded, but never within 0.7 s of
    /// being sent flying.
    /// </summary>
    public bool visuallyGrounded => (onGround || groundDetector.groundDistance < 1f && !onSteepSlope) && Time.fixedTime - lastSentFlyingTime > .7f;
    
    private void UpdateAnimatorFixed()
    {
        lerpedRunVelocity =
            Mathf.Lerp(lerpedRunVelocity, currentWalkVector.magnitude, Time.fixedDeltaTime * (focusing ? 20 : 5));
        if (rolling)
            lerpedRunVelocity = 0;
        anim.SetFloat(runningParam, lerpedRunVelocity);

        lerpedRunSpeedParam = Mathf.Lerp(lerpedRunSpeedParam,
            (sprinting && !attacking && !blockControls ? 2 : 1) * stats.runSpeedAnimParam, Time.fixedDeltaTime * 5);
        anim.SetFloat(runSpeedParam, lerpedRunSpeedParam);
        anim.SetBool(groundedParam, visuallyGrounded);
        anim.SetBool(climbParam, climbing);
        anim.SetBool(sprintParam, sprinting);
        anim.SetBool(plungingParam, view.plunging);
        anim.SetBool(chargingParam, chargingAttack);
        if(CrabFile.current.unlocks[SkillTreeUnlocks.Plunge].unlocked)
            anim.SetBool(chargingPlungeParam, chargingAttack);
        lerpedYVelocity = Mathf.Lerp(lerpedYVelocity, velocity.y, Time.fixedDeltaTime * 5);
        anim.SetFloat(yVelocityParam, lerpedYVelocity);
        lerpedInputXParam = Mathf.Lerp(lerpedInputXParam, input.GetHorizontalAxis(),
            Time.fixedDeltaTime * (focusing ? 10 : 5));
        anim.SetFloat(inputXParam, lerpedInputXParam);
        lerpedInputYParam = Mathf.Lerp(lerpedInputYParam, input.GetVerticalAxis(),
            Time.fixedDeltaTime * (focusing ? 10 : 5));
        anim.SetFloat(inputYParam, lerpedInputYParam);
        // Hammer layer weight is 0 without a hammer or while charging a throw, and otherwise eases
        // toward 0 during attacks, airtime or blocking.
        anim.SetLayerWeight(4, 
            equippedShellHammer && !chargingThrow ? 
                Mathf.Lerp(anim.GetLayerWeight(4), attacking || !visuallyGrounded || blocking ? 0 : 1, Time.fixedDeltaTime * 5) : 0);
        climbWeight = 0;
        // On the first climbing step the tracking is reset so the first angle change is measured
        // from straight up.
        if (climbConstraint.weight == 0 && climbing)
        {
            prevClimbPos = transform.localPosition;
            prevClimbAngle = Vector3.up;
            lerpedClimbAngleChange = 0;
        }
        climbConstraint.weight = climbing ? 1 : 0;

        if (climbing)
        {
            float angleChange = 0, towardsCliff = 0;
            if (Time.fixedDeltaTime > 0)
            {
                // Angle change is in degrees per second around the climb forward axis; climb speed
                // is distance per second, clamped to 0 through 1.
                angleChange = Vector3.SignedAngle(prevClimbAngle, climbConstraint.transform.up,
                    climbConstraint.transform.forward) / Time.fixedDeltaTime;
                towardsCliff = Mathf.Clamp01(Vector3.Distance(transform.localPosition, prevClimbPos) / Time.fixedDeltaTime);
            }
            anim.SetFloat(climbSpeed, towardsCliff);
            lerpedClimbAngleChange = Mathf.Lerp(lerpedClimbAngleChange, angleChange, Time.fixedDeltaTime * 10);
            anim.SetFloat(climbDir, Mathf.Clamp(lerpedClimbAngleChange, -99, 99));
            prevClimbAngle = climbConstraint.transform.up;
            prevClimbPos = transform.localPosition;
        }
        else
        {
            anim.SetFloat(climbSpeed, 1);
        }
    }

    /// <summary>
    /// Pushes the current hammer state to the animator; it is not called from the per-step updates
    /// in this file.
    /// </summary>
    public void UpdateHammerState()
    {
        anim.SetBool(hammerEquippedString, equippedShellHammer);
    }
}
