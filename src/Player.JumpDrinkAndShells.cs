/*
 * Runs the player's movement and combat actions: gliding, jumping, water-surface gravity
 * switching, status effects that scale jump and walk speed, blocking and parry timing, drinking,
 * interacting, wearing and swapping shells and hammer shells, and aiming a throw. glideJuice is
 * the glide budget shared by the glide methods: StartGlide spends a startup cost, UpdateGlide
 * drains it while descending, and GlideMaintain or GlideReset refill it to stats.glideTime. Jump
 * reads currentJumpForce, which UpdateStatusEffects rebuilds from the cached sludge and gunk
 * effects, and SetAirPocket swaps stats through SetGravity before that rebuild. StopBlocking
 * records lastReleasedBlock and recentParryAttempts, which canBlock and parryActive then read.
 * Shell changes go from SwapShell through SwapShellRoutine, with EquipNewShell turning the pending
 * shellToEquip into equippedShell.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using Newtonsoft.Json;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Dreamteck.Splines;

public partial class Player : Character
{
    /// <summary>
    /// Starts a glide only when juice is left and the player is not stunned. The startup cost is
    /// taken only when juice is strictly greater than it, so a low meter (for example juice 0.2
    /// against a cost of 0.3) still starts a glide without going negative.
    /// </summary>
    private void StartGlide()
    {
        if (glideJuice <= 0)
            return;

        if (stunned)
            return;

        if (glideJuice > stats.glideStartupCost)
            glideJuice -= stats.glideStartupCost;

        GUIManager.instance.SetGlideMeter(1, false);

        jumpingFromSludge = false;
        anim.SetTrigger("Swim");
        anim.SetBool("Flutter", true);

        AudioManager.StartLoop("PlayerSwim", transform);
        // Stored in fixed-step time, so anything comparing against it must also use
        // Time.fixedTime.
        lastStartedGliding = Time.fixedTime;

        gliding = true;
    }

    /// <summary>
    /// Uses Time.deltaTime, so it expects one call per frame. A glide ends on landing, on a spear
    /// throw, on climbing, or when jump is released or juice is gone. Juice drains only while
    /// descending, so an updraft (GlideMaintain clears descending) pauses the drain, and the
    /// FreeGlide god-mode flag skips it.
    /// </summary>
    protected void UpdateGlide()
    {
        if (gliding)
        {
            if (onGround || throwingSpear || climbing)
            {
                StopGlide();
            }
            else
            {
                AudioManager.MaintainLoop("PlayerSwim", transform);

                if (input.JumpHeld() && glideJuice > 0)
                {
                    if (descending &&
                        !DebugSettings.GetGodModeBool(GodModeBool.FreeGlide))
                        glideJuice -= Time.deltaTime;

                    // The meter gets a fraction of the budget left after the startup cost. For
                    // example, with glideTime 3 and cost 0.5, juice 2.5 shows 1.0 and juice 1.25
                    // shows 0.5.
                    GUIManager.instance.SetGlideMeter(glideJuice / (stats.glideTime - stats.glideStartupCost), descending);

                    TrySendAudioTeltavexEventWalking();
                }
                else
                    StopGlide();
            }
        }

        // Written on every call, gliding or not, so the animator's Flutter flag always follows the
        // gliding field.
        anim.SetBool("Flutter", gliding);
    }

    /// <summary>
    /// Pushes along the given transform's up axis.
    /// </summary>
    public void GlideMaintain(float updraft, Transform updraftDirectionTransform)
        => GlideMaintain(updraft, updraftDirectionTransform.up);

    /// <summary>
    /// Used while inside an updraft. It turns gravity off, refills juice and stops the drain, then
    /// adds the force. Gravity stays off until GlideResume turns it back on.
    /// </summary>
    public void GlideMaintain(float updraft, Vector3 forceDir)
    {
        rb.useGravity = false;
        glideJuice = stats.glideTime;
        descending = false;
        rb.AddForce(forceDir * updraft);
    }

    /// <summary>
    /// Refills juice without touching gravity or the descending flag.
    /// </summary>
    public void GlideReset()
    {
        glideJuice = stats.glideTime;
        GUIManager.instance.SetGlideMeter(0, false);
    }

    /// <summary>
    /// Undoes GlideMaintain's gravity and drain changes, then refills juice.
    /// </summary>
    public void GlideResume()
    {
        rb.useGravity = true;
        descending = true;
        GlideReset();
    }

    /// <summary>
    /// By default juice is left where it is, so a new glide in the same airtime continues from the
    /// remaining budget. resetToFull refills it.
    /// </summary>
    private void StopGlide(bool resetToFull = false)
    {
        if (resetToFull)
        {
            GUIManager.instance.SetGlideMeter(0, false);
            glideJuice = stats.glideTime;
        }

        gliding = false;
        anim.SetBool("Flutter", false);
        AudioManager.StopLoop("PlayerSwim", transform);
    }

    /// <summary>
    /// Reads true while a rollout is charging even if _rolling is false. The setter writes only
    /// _rolling, so setting false cannot clear the charging part.
    /// </summary>
    public bool rolling { get => _rolling || chargingRollout; set => _rolling = value; }

    /// <summary>
    /// Sets vertical velocity to currentJumpForce and keeps horizontal speed. In an air pocket with
    /// walk input, horizontal speed becomes half the jump force along the walk direction: jumpForce
    /// 20 with walk (1,0,0) gives (10,20,0). When climbing, the climb ends and the player gets an
    /// extra 3 upward. If the walk input is within 45 degrees of the flattened surface normal, a
    /// wall-jump push away from the surface is added as well.
    /// </summary>
    protected virtual void Jump()
    {
        airActioned = false;

        lastJumped = Time.time;
        lastOnGround = 0;
        float jumpForce = currentJumpForce;
        // Restarts the afterClimbCantClimbAgainTime countdown at its maximum.
        afterClimbCantClimbAgainTime = afterClimbCantClimbAgainMaxTime;
        // Records whether this jump began while sludged.
        jumpingFromSludge = statusEffects.sludged;
        velocity = new Vector3(velocity.x, jumpForce, velocity.z);
        SendAudioTeltavexEventJump();
        
        if (!climbing)
        {
            if (inAirPocket)
            {
                if (cameraRelativeWalkVector.magnitude > 0.1f)
                {
                    velocity = new Vector3(cameraRelativeWalkVector.x * jumpForce * 0.5f, jumpForce, cameraRelativeWalkVector.z * jumpForce * 0.5f);
                    SnapLook(Util.ZeroY(velocity));
                }
            }
        }
        if (climbing)
        {
            //move the player down a little bit so he's not uncontrolably launched on the first climb jump frame
            transform.position -= Vector3.up * 1;
            ExitClimb();
            velocity += Vector3.up * 3f;
            // Compares the walk direction with the horizontal part of the wall normal. Input
            // pointing away from the wall (under 45 degrees) triggers the wall jump, while input
            // toward the wall does not.
            if (Vector3.Angle(cameraRelativeWalkVector, Util.ZeroY(climbSurfaceNormal)) < 45)
            {
                if (cameraRelativeWalkVector.magnitude > 0.1f)
                {
                    rb.AddForce(stats.wallJumpForce * climbSurfaceNormal);
                    SnapLook(Util.ZeroY(climbSurfaceNormal));
                }
            }
        }

        // A jump ends blocking with preventParry true, so jumping out of a block never counts as a
        // parry attempt and leaves lastReleasedBlock unchanged.
        if (blocking)
        {
            if (rolling)
            {
                StopBlocking(false, true);
                StopRolling();
            }
            else
                StopBlocking(false, true);
        }

        // currentSludge is the cached Sludge effect from UpdateGunk, so the gunk splash appears
        // only when jumping while sludged.
        if (currentSludge != null)
            ParticleManager.instance.Spawn(ParticleManager.instance.gunkSplash, transform.position).transform.localScale = Vector3.one * 0.66f;

        anim.Play(inAirPocket ? "JumpOOW" : "Jump");
        
        anim.SetFloat(yVelocityParam, 1);
        GameManager.events.TriggerPlayerJumped();

        EventInstance eventInstance = AudioManager.PlayOneShotSource("Player/Jump/PlayerJump", GetCenter(), false);
        // Feeds the ground material index into the jump sound so it changes with the surface.
        eventInstance.setParameterByName("jumpParam", groundMaterialIndex);

        // TestLongJump shortens the jump if jump is released early. SetJumpVelocityNextFrame
        // writes the vertical speed again one frame later, so it equals currentJumpForce even if
        // other code changed velocity during this frame.
        StartCoroutine(TestLongJump());
        StartCoroutine(SetJumpVelocityNextFrame());
    }

    public void EjectJump()
    {
        Jump();
        anim.Play("Bounce");
    }

    /// <summary>
    /// Expects inAirPocket to have been updated before the call. It sets the global FMOD AboveWater
    /// parameter and the shader flag. The splash runs only when entering the water while moving
    /// downward.
    /// </summary>
    public void SetAirPocket()
    {
        if (inAirPocket)    //if the player just went above the water
        {
            CameraController.instance.WaterDroplets();
        }
        AudioManager.PlayOneShot(inAirPocket ? "Player/PlayerWater_Exit_Mono" : "Player/PlayerWater_Enter_Mono");
        FMOD.Studio.System studioSystem = FMODUnity.RuntimeManager.StudioSystem;
        studioSystem.setParameterByName("AboveWater", inAirPocket ? 1 : 0);
        // Must come before UpdateStatusEffects, because UpdateJumpForce reads stats.jumpForce from
        // the stats block chosen here.
        SetGravity();
        UpdateStatusEffects();
        Shader.SetGlobalFloat("AirPocketBubbleHide", inAirPocket ? 1 : 0);
        if (!inAirPocket && velocity.y < 0)
            SplashIntoWater();
    }

    /// <summary>
    /// Picks the stats block for the current medium and writes Physics.gravity, which is global and
    /// affects every rigidbody in the scene. God mode with ModifyMoveSpeed replaces the gravity
    /// value.
    /// </summary>
    public void SetGravity()
    {
        stats = inAirPocket ? airPocketPlayerStats : defaultStats;

        float gravity = GameManager.instance.godMode && DebugSettings.GetGodModeBool(GodModeBool.ModifyMoveSpeed)
            ? DebugSettings_GodMode.godmode.godMode.gravity : stats.gravity;

        Physics.gravity = Vector3.down * gravity;
    }

    public void SplashIntoWater()
    {
        // Shake strength is (|vy| - 10) * 0.125, clamped to 0.5..3. For example, vy -30 gives 2.5,
        // vy -12 gives 0.25 raised to 0.5, and vy -50 gives 5 capped at 3.
        float shakeIntensity = Mathf.Clamp((Mathf.Abs(velocity.y) - 10) * 0.125f, 0.5f, 3);
        CameraController.instance.Shake(shakeIntensity);

        // Keeps only one blur routine running, so a second splash restarts the wait.
        if (blurRoutine != null)
            StopCoroutine(blurRoutine);

        blurRoutine = StartCoroutine(DelayedBlur(transform.position));

        // The splash effect is scaled by the same strength as the camera shake.
        view.vfx[32].transform.localScale = Vector3.one * shakeIntensity;
        view.PlayVFX(32);
        // Entering the water halves horizontal speed and stops vertical speed.
        velocity = new Vector3(velocity.x * 0.5f, 0, velocity.z * 0.5f);
    }

    /// <summary>
    /// Waits until the camera has sunk to or below the height of the splash point captured at
    /// entry, then blurs. If the camera never goes that low, the loop keeps waiting until it is
    /// stopped.
    /// </summary>
    private IEnumerator DelayedBlur(Vector3 pos)
    {
        while (pos.y < CameraController.instance.cam.transform.position.y)
            yield return null;

        CameraController.instance.Blur(1);
    }

    public bool hypnotized => currentHypnosis != null;
    public bool gunked => currentGunk != null;
    public bool scoured => currentScour != null;
    public bool bleached => currentBleach != null;

    /// <summary>
    /// Caches the first Sludge and the first GunkEffect found, or null. The jump and walk modifiers
    /// read only these cached fields.
    /// </summary>
    private void UpdateGunk()
    {
        var sludgeEffect = statusEffects.GetFirstEffectOfType(typeof(Sludge));
        if (sludgeEffect != null)
            currentSludge = sludgeEffect as Sludge;
        else
            currentSludge = null;

        var gunkEffect = statusEffects.GetFirstEffectOfType(typeof(GunkEffect));
        if (gunkEffect != null)
            currentGunk = gunkEffect as GunkEffect;
        else
            currentGunk = null;
    }

    /// <summary>
    /// Returns before touching the caches when stats is unset. UpdateGunk must run before the two
    /// modifier updates because both read its cached fields.
    /// </summary>
    public override void UpdateStatusEffects()
    {
        if (!stats)
            return;

        UpdateGunk();
        UpdateJumpForce();
        UpdateWalkSpeedModifier();

        GUIManager.instance.HUD.UpdateStatusEffects();
    }

    /// <summary>
    /// Sludge takes precedence and the multipliers are never combined. jumpForce 20 with sludge 0.5
    /// and gunk 0.8 gives 10.
    /// </summary>
    private void UpdateJumpForce()
    {
        if (currentSludge != null)
            currentJumpForce = stats.jumpForce * currentSludge.jumpMultiplier;
        else if (currentGunk != null)
            currentJumpForce = stats.jumpForce * currentGunk.jumpMultiplier;
        else
            currentJumpForce = stats.jumpForce;
    }

    public float GetCurrentJumpForce()
    {
        return currentJumpForce;
    }

    /// <summary>
    /// The result is the minimum of 1, the sludge multiplier, the gunk multiplier and 1 +
    /// currentStatusEffectWalkSpeedModifier, floored at 0. It never exceeds 1. For example, sludge
    /// 0.6, gunk 0.8 and a status value of -0.5 give 0.5.
    /// </summary>
    private void UpdateWalkSpeedModifier()
    {
        StatusEffect sludgeEffect = statusEffects.GetFirstEffectOfType(typeof(Sludge));
        currentWalkSpeedModifier = 1;
        if (currentSludge != null)
            currentWalkSpeedModifier = Mathf.Min(currentSludge.speedMultiplier, currentWalkSpeedModifier);
        if (currentGunk != null)
            currentWalkSpeedModifier = Mathf.Min(currentGunk.speedMultiplier, currentWalkSpeedModifier);
        currentWalkSpeedModifier = Mathf.Min(1 + currentStatusEffectWalkSpeedModifier, currentWalkSpeedModifier);
        currentWalkSpeedModifier = Mathf.Max(0, currentWalkSpeedModifier);
    }

    IEnumerator SetJumpVelocityNextFrame()
    {
        yield return null;
        velocity = new Vector3(velocity.x, currentJumpForce, velocity.z);
    }

    /// <summary>
    /// Works in three phases. It first waits longJumpTimeMin in fixed steps, then waits while jump
    /// stays held. After that it pushes down with shortHopGravity on each fixed step while still
    /// rising and airborne. Releasing before the minimum time skips the hold phase, so a tap gives
    /// a short hop.
    /// </summary>
    IEnumerator TestLongJump()
    {
        float t = 0;
        while (t < stats.longJumpTimeMin)
        {
            t += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
        while (input.JumpHeld())
        {
            yield return new WaitForFixedUpdate();
        }
        while (velocity.y > 0 && !onGround)
        {
            rb.AddForce(Vector3.down * stats.shortHopGravity);
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Blocking needs the cooldown to have passed since both the last block release and the last
    /// jump. With a cooldown of 0.3 and a jump at 10.0, blocking is allowed after 10.3.
    /// </summary>
    public bool canBlock =>
        !statusEffects.juggernaut &&
        !drinking && !climbing && !grabbingItem &&
        Time.time > lastReleasedBlock + stats.blockCooldown &&
        Time.time > lastJumped + stats.blockCooldown;

    /// <summary>
    /// The window counts from the last release and shrinks by 0.2 s for each recent attempt after
    /// the first. With a 0.4 window, one attempt allows 0.4 s, while three attempts give 0 and no
    /// parry. The assist option adds assistParryWindow.
    /// </summary>
    private bool parryActive =>
        Time.time < lastReleasedBlock + (CrabFile.current.GetAssistBool("assist_parryWindow") ? stats.parryWindow + stats.assistParryWindow : stats.parryWindow)
        - (recentParryAttempts - 1) * 0.2f;

    protected virtual void TestHammerSwap()
    {
        if (input.SwapHammerPressed() && hammersUnlocked)
            if (!attacking || canAttackCancel)
                if (!dodging && !visuallyBlocking && !drinking && !grabbingItem && !chargingThrow && !fishing && visuallyGrounded)
                {
                    Attack("Kirkhammer", 0, BufferedAction.ACTIONTYPE.ATTACK);
                    // Sets the release time one second ahead. Through canBlock this bars blocking
                    // for that second plus the cooldown, and parryActive counts its window from
                    // that future time.
                    lastReleasedBlock = Time.time + 1;
                }
    }

    /// <summary>
    /// force skips the input and egg-count checks, but not the state checks. The `|` operator on
    /// bools gives the same result as `||` without short-circuiting.
    /// </summary>
    public void TestDrink(bool force = false)
    {
        if (healBlocked)
            return;
        
        if (input.DrinkPressed() | force)
            if (!attacking || canAttackCancel)
                if (!dodging && !visuallyBlocking && !drinking && !grabbingItem && !chargingThrow && !fishing && visuallyGrounded)
                {
                    if (!force && ((attacking && !canAttackCancel) || dodging || drinking || grabbingItem))
                        bufferedAction = new BufferedAction(BufferedAction.ACTIONTYPE.DRINK);
                    else
                    {
                        if (healthyEggCount > 0 | force)
                            Drink();
                        else
                        {
                            // Out of eggs: the HUD flashes the drink icon and plays the
                            // out-of-heal sound instead.
                            GUIManager.instance.HUD.FlashDrinkRed();
                         
                            AudioManager.PlayOneShot("UI/UI_OOM_Heal");
                        }
                    }
                }
    }

    /// <summary>
    /// Only sets the Drink animator trigger; nothing here changes healthyEggCount.
    /// </summary>
    public void Drink()
    {
        anim.SetTrigger("Drink");
    }

    public virtual void AddDrink()
    {
        // Capped at maxHealthyEggCount.
        healthyEggCount = Mathf.Min(healthyEggCount + 1, maxHealthyEggCount);
    }

    public virtual void AddDrink(int value)
    {
        // Only the upper bound is enforced; a negative value lowers the count with no floor.
        healthyEggCount = Mathf.Min(healthyEggCount + value, maxHealthyEggCount);
    }

    /// <summary>
    /// Sets the hook count to 1 rather than adding to it.
    /// </summary>
    public virtual void AddFishingline() => barbedHooks = 1;

    /// <summary>
    /// Meant to run each frame. It returns true only on the frame a shelled block starts.
    /// forcedBlockTime counts down here and holds the block until it reaches 0. With no shell, or
    /// with Dentures, a naked block starts instead.
    /// </summary>
    public virtual bool TestBlock(bool forceRoll = false, bool forceBlock = false)
    {
        if (forcedBlockTime > 0)
            forcedBlockTime = Mathf.Max(0, forcedBlockTime - Time.deltaTime);

        if (!input.BlockHeld())
        {
            // Releasing the button clears the re-input lock that StopBlocking(forceReInput) sets,
            // so a block needs a fresh press after such a stop.
            blockInputBlocked = false;
            if (!input.AltAttackHeld())
                chargingCycleOfDecay = false;
        }

        bool blockInputHandled = false;
        if (!blockInputBlocked && !swappingShell && !prone)
        {
            //Start block
            if (((input.BlockHeld() && !dodging) || input.BlockPressed()
                || currentFear != null)
            | forceRoll | forceBlock)
            {
                blockInputHandled = true;
                if (HasEquippedShell && equippedShell is not Dentures)
                {
                    // A forced roll happens only if the shell can roll. Either forced mode sets a
                    // one-second hold through forcedBlockTime.
                    if (forceRoll && equippedShell.stats.canRoll)
                    {
                        forcedBlockTime = 1;
                        StartRolling();
                    }
                    else if (forceBlock)
                    {
                        forcedBlockTime = 1;
                    }

                    if ((onGround || onSteepSlope) && !blocking && canBlock && !(attacking && !canNonAttackCancel))
                    {
                        if (equippedShell.stats.canRoll)
                        {
                            // A sprint roll needs sprinting with sprint held, at least half the
                            // speed-mode speed, no fear, and enough time since the last dodge
                            // press.
                            if (sprinting
                                && input.SprintHeld()
                                && velocity.magnitude > stats.minSpeedModeVelo*0.5f
                                && lastPressedDodge + afterClimbCantClimbAgainMaxTime < Time.fixedTime && currentFear == null && !forceRoll)
                            {
                                StartRolling();
                            }

                        }
                        if (fishing) 
                        {
                         CancelFishing();
                        }

                        blocking = true;
                        anim.SetFloat("Squished", equippedShell.stats.squished - 0.01f);
                        
                        
                        lastStartedBlock = Time.time;
                        banBlockHold = false;

                        AudioManager.PlayOneShot("PlayerBlock", transform.position);
                        anim.SetTrigger("StartBlock");

                        StopLunge();

                        anim.SetBool(blockParam, true);

                        return true;
                    }
                }
                else if (visuallyGrounded && canBlock && !attacking)
                {
                    nakedBlocking = true;
                    // The start time is moved back by minUnblockTime, so a naked block can be
                    // released on the very next check.
                    lastStartedBlock = Time.time - stats.minUnblockTime;
                    banBlockHold = false;

                    anim.SetTrigger("StartBlockNaked");
                    anim.SetBool("BlockNaked", true);
                }
            }
        }

        // Release happens only when block input went unhandled this frame, block is not held, the
        // minimum block time and any forced time have run out, and the player is not Rattled.
        // preventParry false makes this release count as a parry attempt.
        if (!blockInputHandled && !input.BlockHeld() && (lastStartedBlock + stats.minUnblockTime < Time.time) && (forcedBlockTime <= 0) && state != CHARACTERSTATE.Rattled)
            StopBlocking(false, false);

        // Rolling depends on blocking, so the roll stops once blocking ends.
        if (rolling && !blocking)
            StopRolling();

        return false;
    }

    /// <summary>
    /// Can only extend the forced time, never shorten it.
    /// </summary>
    public void SetForcedBlockTime(float f) => forcedBlockTime = Mathf.Max(forcedBlockTime, f);

    /// <summary>
    /// Counts parry attempts on release. If the previous release was more than a second ago, the
    /// counter resets first: releases at 5.0, 5.5 and 6.0 give 1, 2 and 3, and one at 7.5 gives 1
    /// again. A naked release counts only with the NakedParries unlock.
    /// </summary>
    public void StopBlocking(bool forceReInput = false, bool preventParry = true)
    {
        if (blocking)
        {
            if (!grabbed)
                AudioManager.PlayOneShot("PlayerUnblock", transform.position);

            if (!preventParry)
            {
                if (lastReleasedBlock < Time.time - 1)
                    recentParryAttempts = 0;

                recentParryAttempts++;
                lastReleasedBlock = Time.time;
            }

            view.meshRenderer.enabled = true;
            blocking = false;
            anim.SetBool(blockParam, false);
        }
        else if (nakedBlocking)
        {
            if (CrabFile.current.unlocks[SkillTreeUnlocks.NakedParries].unlocked)
            {
                view.PlaySound("PlayerUnblock");
                anim.SetBool("NakedParry", true);

                if (!preventParry)
                {
                    if (lastReleasedBlock < Time.time - 1)
                        recentParryAttempts = 0;

                    recentParryAttempts++;
                    lastReleasedBlock = Time.time;
                }
            }

            nakedBlocking = false;
            anim.SetBool("BlockNaked", false);
        }

        // Locks block input until the button is released, which TestBlock detects.
        if (forceReInput)
            blockInputBlocked = true;
    }

    /// <summary>
    /// Uses the override attack if given, otherwise the equipped shell's ability. Housewarming lets
    /// the shell's own ability run without enough umami, but only if unlocked, unused on this shell
    /// and not bleached. Shoot abilities skip the ShellAbility unlock check. The ability is
    /// buffered when the current attack can't be cancelled or an attack is already buffered.
    /// </summary>
    void TryShellAbility(UmamiAttack overrideAttack = null)
    {
        UmamiAttack ability = overrideAttack;
        bool doHousewarming = false;
        if (!ability && HasEquippedShell && equippedShell.stats.umamiAbility)
        {
            ability = equippedShell.stats.umamiAbility;
            doHousewarming = CrabFile.current.unlocks[SkillTreeUnlocks.Housewarming].unlocked && !equippedShell.housewarmingUsed && !bleached;
        }

        if (CrabFile.current.unlocks[SkillTreeUnlocks.ShellAbility].unlocked
            || (ability && ability.shellTech == TechHolder.ShellTech.Shoot))
            if (ability)
                if (HasUmami(ability.umamiCost) || doHousewarming)
                {
                    currentAttackUmamiCost = ability.umamiCost;
                    if (!attacking || canAttackCancel)
                    {
                        if (!attackBuffered)
                        {
                            UseShellAbility();
                            return;
                        }
                    }
                    BufferAction(BufferedAction.ACTIONTYPE.SHELLSPELL);
                }
                else
                    UmamiWarning(ability.umamiCost);
    }

    /// <summary>
    /// Always invokes the equipped shell's ability. Any glide ends, and a roll ends unless the
    /// ability is a Rollout.
    /// </summary>
    void UseShellAbility()
    {
        if (!HasEquippedShell || !equippedShell.stats.umamiAbility)
            return;

        StopGlide();

        UmamiAttack ability = equippedShell.stats.umamiAbility;
        techHolder.InvokeTech(ability);

        if (ability.shellTech != TechHolder.ShellTech.Rollout)
            StopRolling();

        view.PlaySound("ShellAbilities/Base");
        SendAudioTeltavexEventShellSpell();
        GameManager.events.TriggerShellAbilityUsed(ability.shellTech);
    }

    public bool canGrab => canInteract && interactableEntity != null;
    
    /// <summary>
    /// False while a GUI window is open or closed recently. Otherwise it needs the player on the
    /// ground, unless the target is an Item, and free of every listed action.
    /// </summary>
    bool canInteract
    {
        get
        {
            if (GUIManager.instance.windowOpenOrClosedRecently)
                return false;

            if (!interactBlocked && (onGround || (interactableEntity && interactableEntity is Item)) 
                && !dodging && !attacking && !visuallyBlocking && !drinking && !grabbingItem && !fishing && !chargingThrow && !isEmoting)
                return true;
            
            return false;
        }
    }

    /// <summary>
    /// Only Interact-type targets count, and only within interactHoldTime of the press while the
    /// button is still held. Attack-type targets go through ChargeInteract.
    /// </summary>
    bool interactingWithInteractable
    {
        get
        {
            if (!canGrab)
                return false;

            if (interactableEntity.interactType == InteractableEntity.INTERACTABLEINPUTTYPE.Interact)
                return lastStartedTestInteract > Time.time - stats.interactHoldTime && input.InteractHeld();
            else if (interactableEntity.interactType == InteractableEntity.INTERACTABLEINPUTTYPE.Attack)
                return false;

            return false;
        }
    }

    /// <summary>
    /// A press on an interactable triggers it at once. Holding past interactHoldTime with nothing
    /// triggered drops the worn shell. After an interaction, the start time becomes
    /// NegativeInfinity so the same hold cannot then drop the shell.
    /// </summary>
    protected virtual void TestInteract()
    {
        // The item notification prompt is hidden while the context prompt is showing.
        GUIManager.instance.HUD.itemNotification.prompt.SetActive(!GUIManager.instance.contextPrompt.gameObject.activeSelf);
        if (input.InteractPressed())
        {
            if (canInteract)
            {
                lastStartedTestInteract = Time.time;
            }
            
            if (!GUIManager.instance.contextPrompt.gameObject.activeSelf)
                GUIManager.instance.HUD.itemNotification.Dismiss();
        }

        if (canInteract) 
        {
            if (canGrab && interactingWithInteractable)
            {
                // The worn hammer shell is never interacted with; it is just removed from the
                // candidates.
                if (interactableEntity == equippedShellHammer)
                {
                    grabRadius.RemoveFromInteractables(interactableEntity);
                    interactableEntity = null;
                    return;
                }
                lastStartedTestInteract = float.NegativeInfinity;
                interactableEntity.Interact();
                grabRadius.RemoveFromInteractables(interactableEntity); 
            }
            else if ((input.InteractHeld() && lastStartedTestInteract != float.NegativeInfinity && lastStartedTestInteract < Time.time - stats.interactHoldTime) && !blocking
            && !dropShellBlocked)
            {
                SwapShell(null);
            }
        }
    }

    /// <summary>
    /// Handles Attack-type interactables and returns true if one was triggered.
    /// </summary>
    public bool ChargeInteract()
    {
        if (interactableEntity && interactableEntity.interactType == InteractableEntity.INTERACTABLEINPUTTYPE.Attack)
        {
            interactableEntity.Interact();
            grabRadius.RemoveFromInteractables(interactableEntity);
            return true;
        }
        return false;
    }

    /// <summary>
    /// null means drop the current shell, and does nothing when none is worn. Calls are ignored
    /// during a swap or while wearing Dentures.
    /// </summary>
    public void SwapShell(Shell newShell, bool playAnimation = true, bool destroyOldShell = false)
    {
        if (!newShell && !HasEquippedShell)
            return;

        if (!swappingShell && (!HasEquippedShell || equippedShell is not Dentures))
            StartCoroutine(SwapShellRoutine(newShell, playAnimation, destroyOldShell));
    }

    public Shell RemoveShellHammer()
    {
        if (equippedShellHammer)
        {
            equippedShellHammer.OnRemove(true);
            Shell shell = equippedShellHammer;
            equippedShellHammer.blockInteraction = false;
            equippedShellHammer = null;
            anim.SetBool(hammerEquippedString, false);
            return shell;
        }

        return null;
    }

    public void RemoveAndDestroyHammerShell()
    {
        RemoveShellHammer()?.Die();
    }

    public bool hammersUnlocked =>
        CrabFile.current.unlocks[SkillTreeUnlocks.ScrapHammer].unlocked;

    /// <summary>
    /// Only one hammer can be held. Shells that fail CanBeHammer are destroyed with a camera shake
    /// instead.
    /// </summary>
    public void SetShellHammer(Shell newShell, bool kirkHammer = false)
    {
        if (equippedShellHammer)
            return;

        if (newShell.stats.CanBeHammer())
        {
                equippedShellHammer = newShell;
                equippedShellHammer.blockInteraction = true;
                newShell.OnWear(shellHammerTransform, true);
                // Offsets the shell by its own center, so the center lands close to the hammer
                // transform's origin.
                newShell.transform.localPosition = -newShell.transform.InverseTransformPoint(newShell.GetCenter());
                anim.SetLayerWeight(4, 1);
                anim.SetBool(hammerEquippedString, true);

            ParticleManager.instance.SpawnSpearHit(newShell.GetCenter());

            CameraController.instance.Shake();

            view.PlaySound("Player/PlayerHammerGet");

            if (!kirkHammer)
            {
                anim.Play("EquipHammer");
            }

            StopLunge(true);
        }
        else
        {
            CameraController.instance.Shake();
            newShell.Die(new HitEvent(newShell));
        }
    }

    /// <summary>
    /// Moves the worn shell into the hammer slot and wears the previous hammer shell without an
    /// animation. The hammer is removed first because SetShellHammer returns early while one is
    /// held.
    /// </summary>
    public void EquipKirkhammer()
    {
        if (equippedShell is PerfectWhorl || equippedShell is Dentures || equippedShell is ShellGun)
            return;

        if (statusEffects.juggernaut)
            return;

        Shell prevHammerShell = RemoveShellHammer();

        Shell prevShell = RemoveShell();

        if (prevShell)
            SetShellHammer(prevShell, true);

        if (prevHammerShell)
        {
            SwapShell(prevHammerShell, false);

            if (!prevShell)
                view.PlaySound("Player/EnterShell");
        }
    }

    /// <summary>
    /// Aims at the focused enemy first. Otherwise it aims at the potential camera target, blended
    /// with the look direction by their dot product: a dot of 0.5 gives halfway, and 0 or less
    /// keeps the look direction. With no target it uses the look direction.
    /// </summary>
    public void HammerThrow()
    {
        Vector3 dir = Vector3.zero;
        if (focusedEnemy)
            dir = (focusedEnemy.GetFocusPos(false) - GetCenter()).normalized;
        else if (CameraController.instance.potentialFocusTarget)
        {
            dir = (CameraController.instance.potentialFocusTarget.GetCenter() - GetCenter()).normalized;
            dir = Vector3.Lerp(lookVector, dir, Mathf.Clamp01(Vector3.Dot(dir, lookVector))).normalized;
        }
        else dir = lookVector;

        Shell shell = RemoveShellHammer();

        if (shell)
        {
            // The throw strength scales with the shell's mass.
            shell.BecomeProjectile(dir * 50 * shell.rb.mass);
        }
    }

    /// <summary>
    /// Puppet players wait one frame before equipping. The old shell is removed first. With
    /// animation, input is locked, the player is invincible for 0.5 s, and the player and shell
    /// slide toward each other. Velocity is zeroed for 0.4 s, then the rest of
    /// shellSwapInputLockTime is waited out. Without animation the shell is equipped at once.
    /// </summary>
    IEnumerator SwapShellRoutine(Shell newShell, bool playAnimation, bool destroyOldShell = false)
    {
        if (newShell && isPuppetPlayer)
            yield return null;

        if (newShell == null)
        {
            RemoveShell();
            AudioManager.PlayOneShot("Player/LeaveShell");
            yield break;
        }

        Shell hadShell = null;

        if (HasEquippedShell && equippedShell != newShell)
        {
            hadShell = equippedShell;
            equippedShell.OnRemove(false);
            equippedShell = null;
            PassengerManager.instance.CalculateAllMods();
        }

        if (newShell)
        {
            selfRepairCachedArmor = 0;
            selfRepairWaitTime = 0;

            shellToEquip = newShell;
            if (playAnimation)
            {
                cameraRelativeWalkVector = Vector3.zero;
                SnapLook(Util.ZeroY(newShell.cachedSelfTransform.position - cachedSelfTransform.position));
                swappingShell = true;
                MakeInvincible(0.5f);
                anim.Play("EnterShell");
                AudioManager.PlayOneShot("Player/EnterShell");
                newShell.rb.isKinematic = true;
                newShell.rb.useGravity = false;
                newShell.velocity = Vector3.zero;
                Vector3 targetCenter = newShell.GetCenter();
                Vector3 shellCenter = newShell.view.GetCenterTop();
                // If environment geometry lies between the player and the shell, the player stays
                // put and the shell's target is shifted by the same offset.
                if (Physics.Raycast(GetCenter(), targetCenter - cachedSelfTransform.position, out RaycastHit hit, Vector3.Distance(cachedSelfTransform.position, targetCenter), GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore))
                {
                    targetCenter = cachedSelfTransform.position;
                    shellCenter += cachedSelfTransform.position - newShell.cachedSelfTransform.position;
                }
                StartCoroutine(Util.ScrollObjectViaCurve(transform, transform.position, targetCenter, afterClimbCantClimbAgainMaxTime, AnimationCurve.Linear(0, 0, 1, 1)));
                StartCoroutine(Util.SetObjectUpViaCurve(newShell.transform, newShell.transform.up, -Vector3.up, afterClimbCantClimbAgainMaxTime, AnimationCurve.Linear(0, 0, 1, 1)));
                StartCoroutine(Util.ScrollObjectViaCurve(newShell.cachedSelfTransform, newShell.cachedSelfTransform.position, shellCenter, afterClimbCantClimbAgainMaxTime, AnimationCurve.Linear(0, 0, 1, 1)));

                yield return WaitForFixed(0.4f, NegateVelocity);
                yield return WaitForFixed(stats.shellSwapInputLockTime - 0.4f, null);
                swappingShell = false;
            }
            else
                EquipNewShell();
        }

        // A destroyed old shell is removed with 1000 damage.
        if (hadShell && destroyOldShell)
            hadShell.TakeDamage(1000f);

        UpdateStatusEffects();

        GameManager.events.TriggerShellEquipped(equippedShell);
        anim.SetFloat("WearingShell", newShell != null ? 1 : 0);
    }

    public void RemoveAndDestroyShell() =>
        RemoveShell()?.Die();

    /// <summary>
    /// Clears the shell, notifies listeners with null, refreshes status effects and sets the
    /// dialogue variable. Returns the removed shell or null.
    /// </summary>
    public Shell RemoveShell()
    {
        if (!HasEquippedShell)
            return null;

        Shell shell = equippedShell;

        if (shell)
            shell.OnRemove(false);
        anim.SetFloat("WearingShell", 0);
        equippedShell = null;
        PassengerManager.instance.CalculateAllMods();
        GameManager.events.TriggerShellEquipped(null);
        UpdateStatusEffects();

        DialogueManager.story.variablesState["wearingShell"] = false;

        return shell;
    }

    void NegateVelocity()
    {
        velocity = Vector3.zero;
    }

    /// <summary>
    /// Does nothing unless shellToEquip is set. The analytics call sits inside try/catch, so a
    /// tracking error cannot stop the equip.
    /// </summary>
    void EquipNewShell()
    {
        if (shellToEquip)
        {
            equippedShell = shellToEquip;

            try
            {
                Dictionary<string, object> eventProperties = new Dictionary<string, object>
                {
                    { "equippedShellName", equippedShell.stats.displayName }
                };
                GameManager.TrackEvent("shellEquipped", eventProperties);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

            anim.SetFloat("Squished", shellToEquip.stats.squished - 0.01f);

            singlePlayer.playerStatBlock.fromShell = equippedShell.shellDefStat;

            shellToEquip.OnWear(shellTransform, false);
            PassengerManager.instance.CalculateAllMods();

            // The worn shell is taken off the interactable list so it can't be grabbed while worn.
            grabRadius.RemoveFromInteractables(shellToEquip);
            shellToEquip = null;

            DialogueManager.story.variablesState["wearingShell"] = true;
        }
    }

    public void RemovePuppetShell()
    {
        // Destroys only the first child of the shell mount.
        if (shellTransform.childCount > 0)
            Destroy(shellTransform.GetChild(0).gameObject);
    }

    /// <summary>
    /// Attaches the shell, then removes its rigidbody and Shell component so only the visual stays.
    /// </summary>
    public void EquipPuppetShellAsFake(Shell shellTF)
    {
        shellTF.OnWear(shellTransform, false);
        Destroy(shellTF.rb);
        Destroy(shellTF);
    }

    /// <summary>
    /// Spear and fishing states clear charging and stop here, while the depressed state returns
    /// without clearing anything. A held umami attack takes priority. Fear blocks normal attacks.
    /// </summary>
    protected virtual void TestFire()
    {
        if (retractingSpear || hasSpear || throwingSpear || fishing)
        {
            chargingAttack = false;
            return;
        }

        if (depressed)
            return;

        if (!input.FireHeld())
        {
            chargingAttack = false;
        }

        if (!input.UmamiAttackHeld())
        {
            chargingUmamiAttack = false;
        }

        if (TestUmamiAttack())
        {
            return;
        }

        if (currentFear == null)
            if (input.FirePressed())
            {
                // Attacking out of a block releases it as a parry attempt and lets the next
                // non-attack cancel be skipped once.
                if (visuallyBlocking)
                {
                    StopBlocking(false, false);
                    preventOneNonAttackCancel = true;
                }
                Attack("", 0, BufferedAction.ACTIONTYPE.ATTACK);
            }
            else if (attacking && bufferedAction != null && canAttackCancel && !input.BlockHeld())
            {
                StopBlocking(false, false);
                TryRunBufferedAction();
            }
    }

    public bool chargingThrow { get; private set; }

    void StartThrowAim()
    {
            chargingThrow=true;
            throwReady = false;
            spearedEntity = null;

            CameraController.instance.EnterAimCam();
            lastStartedThrow = Time.time;

            view.anim.SetBool("ThrowReady", false);
            view.anim.SetBool("Aiming", true);

            GameManager.instance.EndSlowMo();
    }

    public void CancelThrow(bool requireReinput = false)
    {
        throwReady = false;
        view.anim.SetBool("ThrowReady", false);
        view.anim.SetBool("Aiming", false);
        // Runs on GameManager, so this routine's lifetime depends on GameManager's object, not the
        // player's.
        GameManager.instance.StartCoroutine(EndThrowRoutine(false));

        if (!grabbed)
            ForceKinematic(false);
        waveBreakerActive = false;
        throwingSpear = false;
        chargingThrow = false;
        spearDestination = null;
        if (requireReinput)
            requireThrowReinput = true;
        GameManager.instance.EndSlowMo();
    }

    public bool throwingSpear { get => _throwingSpear; set => _throwingSpear = value; }
}
