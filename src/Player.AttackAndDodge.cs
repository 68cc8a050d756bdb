/*
 * Runs the player's offensive and evasive actions: umami techniques and Wave Breaker throws, melee
 * attacks, reactions to landed hits, dodge rolls and sprinting. Attack picks an animation trigger
 * from nextAttackChain after checking unlocks, air state and cancel windows, and falls back to
 * BufferAction when the character is busy. TestSprint and TestTechRoll route dodge input through
 * TryDodgeRoll in the same way. Buffered dodges are later used by TryBufferedDodge, which
 * UpdateDodge also calls when the dodge cooldown runs out. The dodge tuning properties all start
 * from the weight returned by GetRollWeight, with air and stepback-dodge overrides, and
 * canBufferAction, canAttackCancel and canNonAttackCancel are shared windows that
 * ResetAttackBehavior clears whenever an attack is triggered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using FMODUnity;
using NaughtyAttributes;
using Rewired;
using UnityEngine;
using static DebugSettings;

public partial class Player : Character
{
    /// <summary>
    /// True only when a throw is ready, the throw raycast is in range and currently hits an enemy,
    /// WaveBreaker is unlocked, and at least one barbed hook is held (or the FreeFishing god-mode
    /// flag stands in for hooks).
    /// </summary>
    public bool canWaveBreaker =>
        throwReady &&
        singlePlayer.spearTech.throwRaycastWithinDistance &&
        singlePlayer.spearTech.currentSpearHitType == SpearTech.SPEARHITTYPE.ENEMY &&
        CrabFile.current.unlocks[SkillTreeUnlocks.WaveBreaker].unlocked &&
        hasBarbedHooks;

    public bool hasBarbedHooks => barbedHooks > 0 || GetGodModeBool(GodModeBool.FreeFishing);

    bool canUseUmamiTechnique => !blocking && !rolling;

    /// <summary>
    /// Returns true only when this call used the input for a Wave Breaker throw or an umami
    /// technique; a shell ability press is acted on but still returns false.
    /// </summary>
    bool TestUmamiAttack()
    {
        // Climbing blocks every action in this method, including the shell ability.
        if (climbing)
        {
            return false;
        }

        // While a fear is active, Wave Breaker and umami techniques are skipped and only the shell
        // ability branch below can run.
        if (currentFear == null)
        {
            // Fire takes priority over the umami button when Wave Breaker is possible;
            // waveBreakerActive is set before TriggerThrow runs.
            if (input.FirePressed() && canWaveBreaker)
            {
                waveBreakerActive = true;
                TriggerThrow();
                return true;
            }

            // A fresh press always qualifies; holding only does when BubbleBullet is level 3 or
            // higher and the equipped technique is the BubbleBullet one, so that technique can
            // fire again on each call while held and umami lasts.
            if (input.UmamiAttackPressed() || (input.UmamiAttackHeld() && (int)CrabFile.GetAdaptation(Adaptation.BubbleBullet).GetCurrentLevel() >= 3 &&
                                               umamiAttack.tutorial == TutorialCollection.Tutorials.TechBubbleBullet))
            {
                if (umamiAttack && !chargingUmamiAttack && canUseUmamiTechnique)
                {
                    // The cost is only recorded in currentAttackUmamiCost here; nothing is
                    // deducted in this method.
                    if (HasUmami(umamiAttack.umamiCost))
                    {
                        currentAttackUmamiCost = umamiAttack.umamiCost;
                        chargingUmamiAttack = true;
                        lastStartedChargingUmamiAttack = Time.time;
                    }
                    else
                    {
                        // The warning is limited to the press itself, so holding the button with
                        // too little umami does not repeat it every frame.
                        if (input.UmamiAttackPressed())
                        {
                            UmamiWarning(umamiAttack.umamiCost);
                        }
                    }
                }
            }

            // When the branch above has just set the flag, it is cleared again in the same call
            // and the technique fires at once, so there is no held charge phase in this method.
            if (chargingUmamiAttack)
            {
                chargingUmamiAttack = false;
                // Using a technique mid-glide ends the glide and empties glideJuice.
                if (gliding)
                {
                    StopGlide(false);
                    glideJuice = 0;
                }
                techHolder.InvokeTech(umamiAttack);
                return true;
            }
        }

        // The shell ability still runs during a fear, but not while dodging, drinking or throwing
        // the spear.
        if (!dodging && !drinking && !throwingSpear)
        {
            if (input.ShellAbilityPressed() && HasEquippedShell)
            {
                TryShellAbility();
            }
        }

        return false;
    }

    /// <summary>
    /// Pulls a shell toward the player for 0.5 s with an OutCubic tween while its rigidbody is
    /// kinematic. The destination is one unit from the player's center toward the shell, shifted by
    /// the shell's pivot-to-center offset so that the shell's center, not its pivot, ends there.
    /// With no shell equipped, movement is locked and the shell is equipped once it is within 2
    /// units or when the tween ends; otherwise the shell goes back to physics when the tween
    /// finishes.
    /// </summary>
    IEnumerator YankShellRoutine(Shell shell)
    {
        var diff = (shell.transform.position - GetCenter()).normalized;
        var destination = GetCenter() + diff + (shell.transform.position - shell.GetCenter());
        shell.rb.isKinematic = true;
        var tween = DOTween.To(() => shell.transform.position, it =>
        {
            shell.transform.position = it;
        }, destination, .5f).SetEase(Ease.OutCubic);

        // Movement is locked only when this shell is going to be equipped.
        if (!HasEquippedShell)
            LockMovement(true, true);

        while (tween.IsPlaying())
        {
            // If the shell becomes the equipped shell while moving, the tween stops and the code
            // below unlocks movement.
            if (shell && shell == equippedShell)
            {
                tween.Kill();
                break;
            }

            // Equip early once within 2 units instead of waiting for the full ease-out.
            if (!HasEquippedShell)
                if (Vector3.Distance(shell.transform.position, destination) < 2)
                {
                    LockMovement(false, false);
                    LockMovement(false, false);
                    SwapShell(shell, true);
                    tween.Kill();
                    yield break;
                }

            yield return null;
        }

        // The tween finished and still no shell is equipped, so the shell is equipped at its final
        // position.
        if (!HasEquippedShell)
        {
            LockMovement(false, false);
            SwapShell(shell, true);
            yield break;
        }

        // A shell was already equipped: movement is unlocked and this shell is given back to
        // physics.
        LockMovement(false, false);
        LockMovement(false, false);
        shell.rb.isKinematic = false;
    }

    /// <summary>
    /// The prefab index is the adaptation level minus one, so level 1 uses the first entry; the
    /// adaptation is expected to be at least level 1.
    /// </summary>
    public void RoyalWave()
    {
        StandEntity.Create(techHolder.royalWave[CrabFile.GetAdaptation(Adaptation.RoyalWave).GetCurrentLevel() - 1], this, transform.position, 1f);
        CameraController.instance.AddImpactZoom(2f);
        SpendAttackUmami();
    }


    /// <summary>
    /// A new tentacle is spawned only if none exists or the current one is disabled; when the call
    /// is ignored no umami is spent and no camera zoom happens.
    /// </summary>
    public void SummonTentacle()
    {
        if (!currentTentacle || !currentTentacle.isActiveAndEnabled)
        {
            currentTentacle = StandEntity.Create(techHolder.summonTentacle[CrabFile.GetAdaptation(Adaptation.SpectralTentacle).GetCurrentLevel() - 1],
                this, transform.position, 1f);
            CameraController.instance.AddImpactZoom(2f);
            SpendAttackUmami();
        }
    }

    private void AutoAim(Entity e)
    {
        lastAutoAimed = Time.time;
        autoAimTarget = e;
    }

    /// <summary>
    /// Auto-aim counts as active for 0.4 s after AutoAim, as long as the target is still non-null.
    /// </summary>
    bool autoAiming => lastAutoAimed + .4f > Time.time && autoAimTarget != null;

    /// <summary>
    /// Multiplier for hammer animations on top of attack speed: Light 1.25, Heavy 0.8, any other
    /// weight 1.05. For example, attack speed 1.2 with a light hammer gives a hammer speed of 1.5.
    /// </summary>
    float HammerSpeed()
    {
        var mult = 1.05f;
        var wt = equippedShellHammer.GetRollWeight();
        if (wt == ShellStats.WEIGHT.Light)
        {
            mult = 1.25f;
        }

        if (wt == ShellStats.WEIGHT.Heavy)
        {
            mult = 0.8f;
        }

        return mult;
    }

    /// <summary>
    /// Returns true when an attack, Ebb and Flow or riposte trigger was set, or the climb attack
    /// played; returns false when the input was refused, buffered, or taken by ChargeInteract.
    /// </summary>
    public virtual bool Attack(string forceAnimation = "", int umamiCost = 0, BufferedAction.ACTIONTYPE actionType = BufferedAction.ACTIONTYPE.ATTACK)
    {
        // Until BasicFork is unlocked, every action type except umami attacks is refused.
        if (!CrabFile.current.unlocks[SkillWorldUnlocks.BasicFork].unlocked && actionType != BufferedAction.ACTIONTYPE.UMAMIATTACK)
        {
            return false;
        }

        // In the air, no further attack is accepted once airActioned is set, until it is cleared.
        if (!visuallyGrounded && airActioned)
        {
            return false;
        }

        // Attack speed is written to the animator on every call, even when the attack is refused
        // later on.
        float attackSpeed = AttackSpeed();
        anim.SetFloat(AttackSpeedString, attackSpeed);
        if (equippedShellHammer)
        {
            anim.SetFloat(HammerSpeedString, attackSpeed * HammerSpeed());
        }

        bool performedDoingAction = false;

        if (actionType == BufferedAction.ACTIONTYPE.UMAMIATTACK)
        {
            GameManager.events.TriggerUmamiTechniqueUsed();
        }

        // Ebb and Flow ends the slow motion and turns the player flat toward ebbAndFlowTarget,
        // which must be set for this action type.
        if (actionType == BufferedAction.ACTIONTYPE.EBBANDFLOW)
        {
            GameManager.instance.EndSlowMo();
            SnapLook(Util.ZeroY(ebbAndFlowTarget.GetCenter() - GetCenter()));
        }


        if (!string.IsNullOrEmpty(forceAnimation))
        {
            // The teleport variant needs the focused enemy, or else the camera's potential focus
            // target, within 30 units; without one it falls back to the plain MantisPunch.
            if (forceAnimation == "MantisPunchTeleport")
            {
                bool isTeleportable = false;

                if (focusedEnemy && Vector3.Distance(this.transform.position, focusedEnemy.GetFocusPos()) < 30)
                {
                    isTeleportable = true;
                }
                else if (CameraController.instance.potentialFocusTarget && Vector3.Distance(this.transform.position,
                             CameraController.instance.potentialFocusTarget.GetFocusPos()) < 30)
                {
                    isTeleportable = true;
                }

                if (!isTeleportable)
                {
                    forceAnimation = "MantisPunch";
                }
            }

            // A forced animation replaces whatever chain step was queued.
            nextAttackChain = forceAnimation;
        }

        // Attacking during a stepback dodge within ebbAndFlowProcWindow seconds of ebbAndFlowTime
        // starts Ebb and Flow. For example, with a 0.3 s window and ebbAndFlowTime 10.0, an attack
        // at 10.25 passes because 10.0 > 9.95, and the dodge ends with 1.5 s of invincibility.
        if (isStepBackDodge && ebbAndFlowTime > Time.time - stats.stepbackDodgeStats.ebbAndFlowProcWindow &&
            CrabFile.current.unlocks[SkillTreeUnlocks.EbbAndFlow].unlocked)
        {
            ResetAttackBehavior();
            anim.SetTrigger("EbbAndFlowPre");
            isStepBackDodge = false;
            dodging = false;
            GameManager.instance.SlowMo(0.2f, 0.25f);
            MakeInvincible(1.5f);
            return true;
        }

        // A plain grounded attack can be taken by ChargeInteract, in which case no attack starts
        // and false is returned.
        if (actionType == BufferedAction.ACTIONTYPE.ATTACK)
        {
            if (groundDetector.touchingGround)
            {
                if (ChargeInteract())
                {
                    return false;
                }
            }
        }

        // A riposte needs canRiposte, an active parry invincibility and the Riposte unlock, and
        // only plain attacks trigger it; canRiposte is used up.
        if (canRiposte)
        {
            if (parryInvincibility)
            {
                if (CrabFile.current.unlocks[SkillTreeUnlocks.Riposte].unlocked)
                {
                    if (actionType == BufferedAction.ACTIONTYPE.ATTACK)
                    {
                        canRiposte = false;
                        anim.SetTrigger("Riposte");
                        return true;
                    }
                }
            }
        }

        // With no queued chain step, the starting attack is chosen in this order: climb, molt,
        // air, sprinting Skewer (run speed parameter above 1.6), then Attack1.
        if (nextAttackChain == "")
        {
            if (climbing)
            {
                ClimbAttack();
                performedDoingAction = true;
            }
            else if (molted)
            {
                nextAttackChain = "MoltAttack";
            }
            else if (!visuallyGrounded)
            {
                // AirAttack may leave nextAttackChain empty when fishing, holding the spear or
                // already air-actioned.
                AirAttack();
            }
            else if (sprinting && lerpedRunSpeedParam > 1.6f && CrabFile.current.unlocks[SkillTreeUnlocks.Skewer].unlocked)
            {
                nextAttackChain = "AttackSprinting";
            }
            else
            {
                nextAttackChain = "Attack1";
            }
        }

        // An attack fires only when not drinking, not attacking or inside the attack-cancel
        // window, not dodging unless this is Ebb and Flow, and not grabbing an item.
        if (!drinking)
        {
            if (!attacking || canAttackCancel)
            {
                if (!dodging || actionType == BufferedAction.ACTIONTYPE.EBBANDFLOW)
                {
                    if (!grabbingItem)
                    {
                        // The sprint attack searches with the longer dash auto-aim radius; with no
                        // target found, facing snaps to the stick direction instead.
                        if (TryMeleeAutoAim(nextAttackChain == "AttackSprinting", out Enemy e))
                        {
                            AutoAim(e);
                        }
                        else
                        {
                            ForceLookInControllerDirection();
                        }

                        currentAttackUmamiCost = umamiCost;

                        SendAudioTeltavexEventAttack();

                        // The cancel and buffer windows are closed before the new trigger is set.
                        ResetAttackBehavior();
                        anim.SetTrigger(nextAttackChain);
                        performedDoingAction = true;
                        return performedDoingAction;
                    }
                }
            }
        }

        // Otherwise the input is kept for later if the buffer window is open; it is dropped if the
        // window is closed.
        if (canBufferAction)
        {
            BufferAction(actionType);
        }

        return performedDoingAction;
    }

    /// <summary>
    /// Base speed 1 plus the AttackSpeed stowaway mod plus the Morning Buzz buff. For example, a
    /// mod of 0.1 and a buff of 0.15 give 1.25.
    /// </summary>
    float AttackSpeed()
    {
        float retVal = 1.0f;
        retVal += PassengerManager.GetStowawayModValue(StowawayModType.AttackSpeed);

        if (statusEffects.morningBuzz)
        {
            retVal += GlobalSettings.settings.statusEffects.morningBuzzAttackSpeedBuff;
        }

        return retVal;
    }

    float DodgeSpeed()
    {
        float retVal = 1.0f;
        // Gunk and sludge do not stack; either one or both give the same 0.667.
        if (gunked || statusEffects.sludged)
        {
            // 33% slow
            retVal *= .667f;
        }

        return retVal;
    }

    /// <summary>
    /// Runs after the player lands a hit. Enemy hits can wear down the hammer, trigger Self Repair,
    /// grant umami, heal through vamp mods and roll for electrocution. Any target with attacker
    /// knockback pushes the player back.
    /// </summary>
    public override void OnSuccessfulHit(HitEvent e)
    {
        base.OnSuccessfulHit(e);

        TryPlayImpactSound(e);

        if (e.target is Enemy)
        {
            // on hammer hit subtract the damage from the shell?
            if (attacking && equippedShellHammer && e.hitboxTag.HasFlag(HitboxTag.Hammer))
            {
                // Big crystals do not wear down the hammer, but a hammer that is already dead
                // still doubles this hit.
                if (e.target is not BigCrystal)
                {
                    equippedShellHammer.TakeHammerDamage(10);
                }

                // Shell broke, double damage from the hit
                if (equippedShellHammer.dead)
                {
                    // Knockback is multiplied by 5 as well, and the hammer is removed after both
                    // multipliers are applied to this hit.
                    e.damageMultiplier *= 2f;
                    e.knockback *= 5f;
                    RemoveShellHammer();
                }
            }


            // Self Repair applies to any enemy hit, whether or not the player is attacking.
            if (CrabFile.current.unlocks[SkillTreeUnlocks.SelfRepair].unlocked)
            {
                SelfRepair(e.damage);
            }

            // lifesteal
            if (attacking)
            {
                // Umami gain, health vamp and electrocution below all need a current attack
                // behavior.
                if (currentAttackBehavior)
                {
                    // Umami is gained when the attack allows umami gain and deals melee damage, or
                    // whenever the hitbox is tagged Siphon; a Siphon hit gains umami even when the
                    // attack behavior sets noUmamiGain.
                    if (!currentAttackBehavior.noUmamiGain && e.damageType == HitEvent.DAMAGETYPE.MELEE ||
                        e.hitboxTag.HasFlag(HitboxTag.Siphon))
                    {
                        // The event goes to listeners first, and regenValue is read only after
                        // TriggerUmamiRegen returns.
                        UmamiRegenEvent regenEvent = new UmamiRegenEvent(stats.umamiRegenOnHit);
                        GameManager.events.TriggerUmamiRegen(regenEvent);

                        var additive = 0f;
                        // For Siphon hits, initialValue is set to 0 after the event has fired, and
                        // riposteRegen is added on top of regenValue.
                        if (e.hitboxTag.HasFlag(HitboxTag.Siphon))
                        {
                            regenEvent.initialValue = 0;
                            additive = stats.riposteRegen;
                            ParticleManager.instance.SpawnUmamiCrystalCollect(e.contactPoint);
                        }

                        var regenValue = regenEvent.regenValue + additive;

                        // No umami is gained during cutscenes, although the regen event has
                        // already been raised.
                        if (!CameraController.instance.inCutscene)
                        {
                            GainUmami(regenValue);
                        }
                    }

                    // Vamp adds up from the HealthVamp mod, the DispatchHPRegen mod on an exact
                    // Dispatch tag, and 0.1 for tentacle hits at SpectralTentacle level 3 or
                    // higher. For example, 20 damage with a total of 0.1 heals 2.
                    var healthVampMod = PassengerManager.GetStowawayModValue(StowawayModType.HealthVamp);
                    // This is an equality test, so a hitbox carrying Dispatch together with other
                    // flags does not count.
                    if (e.hitboxTag == HitboxTag.Dispatch)
                    {
                        healthVampMod += PassengerManager.GetStowawayModValue(StowawayModType.DispatchHPRegen);
                        view.PlaySound("ShellAbilities/Healing");
                    }

                    if (e.hitboxTag == HitboxTag.Tentacle && CrabFile.GetAdaptation(Adaptation.SpectralTentacle).GetCurrentLevel() >= 3)
                    {
                        healthVampMod += .1f;
                    }

                    TryElectrocuteOnHit(e);

                    if (Mathf.Abs(healthVampMod) > 0)
                    {
                        // A negative vamp drains health, but the drain is skipped once health is
                        // below 2.
                        if (!(health < 2 && healthVampMod < 0))
                        {
                            Heal(e.damage * healthVampMod);
                        }
                    }
                }
            }
        }

        // Under the DamageDealt god mode, baseDamageAdditive is set at the end of hit handling.
        if (DebugSettings.GetGodModeBool(GodModeBool.DamageDealt))
        {
            e.baseDamageAdditive = DebugSettings_GodMode.godmode.godMode.damage;
        }

        // The player stops any lunge and is knocked horizontally away from the target by the
        // hurtbox's attackerKnockback.
        if (e.hurtbox && e.hurtbox.attackerKnockback > 0)
        {
            StopLunge();
            GetKnocked(Util.ZeroY(transform.position - e.target.transform.position).normalized * e.hurtbox.attackerKnockback);
        }
    }

    /// <summary>
    /// Scales the regen amount, after the regen event has run, by the chosen stowaway mod. For
    /// example, a regen value of 5 with a mod of 0.5 gives 2.5; zero or negative results and
    /// cutscenes give nothing.
    /// </summary>
    public void PlanktonRegen(StowawayModType modChoice)
    {
        var regenEvent = new UmamiRegenEvent(stats.umamiRegenOnHit);
        GameManager.events.TriggerUmamiRegen(regenEvent);
        var planktonMod = PassengerManager.instance.totalStowawayMods.GetStowawayModValue(modChoice);

        float increment = regenEvent.regenValue * planktonMod;

        if (increment > 0 && !CameraController.instance.inCutscene)
        {
            GainUmami(increment);
        }
    }

    /// <summary>
    /// Rolling stops, and the effort sound plays only if the player was not already electrocuted.
    /// </summary>
    protected override IEnumerator ElectrocuteRoutine(float time, bool showEffects = true)
    {
        StopRolling();
        if (!electrocuted)
            view.PlaySound("Player/Efforts/Kril_Electrocuted");

        yield return base.ElectrocuteRoutine(time, showEffects);
    }

    /// <summary>
    /// The ElectrocuteOnHit mod is rounded to an integer and passed to DropData.DoesRollPass with a
    /// random integer from 0 to 99; only Character targets can be electrocuted.
    /// </summary>
    public void TryElectrocuteOnHit(HitEvent e)
    {
        if (PassengerManager.GetStowawayModValue(StowawayModType.ElectrocuteOnHit) > 0)
            if (DropData.DoesRollPass(UnityEngine.Random.Range(0, 100), Mathf.RoundToInt(PassengerManager.GetStowawayModValue(StowawayModType.ElectrocuteOnHit))))
                if (e.target is Character character) character.Electrocute();
    }

    /// <summary>
    /// Nothing plays for hits with no base damage. Otherwise the sound comes from the hitbox
    /// override first, then the attack behavior's impact sound, then the default.
    /// </summary>
    protected override void TryPlayImpactSound(HitEvent e)
    {
        if (e.baseDamage > 0)
        {
            if (e.hitbox && !string.IsNullOrEmpty(e.hitbox.impactSoundOverride))
            {
                AudioManager.PlayOneShot(e.hitbox.impactSoundOverride, transform.position);
            }
            else if (currentAttackBehavior && !string.IsNullOrEmpty(currentAttackBehavior.impactSound))
            {
                AudioManager.PlayOneShot(currentAttackBehavior.impactSound, transform.position);
            }
            else
            {
                AudioManager.PlayOneShot(DEFAULT_IMPACT_SOUND, transform.position);
            }
        }
    }

    /// <summary>
    /// Allows one air attack per airborne period by setting airActioned, picks the hammer variant
    /// when a hammer is equipped, and ends any glide.
    /// </summary>
    void AirAttack()
    {
        if (fishing || spearActive)
        {
            return;
        }

        if (!airActioned)
        {
            nextAttackChain = equippedShellHammer != null ? "HammerAirAttack" : "AttackAir";

            airActioned = true;
            StopGlide(true);
        }
    }

    void AirAttackSuspend()
    {
    }

    /// <summary>
    /// Plays the climb attack state directly rather than setting nextAttackChain.
    /// </summary>
    void ClimbAttack()
    {
        anim.Play("ClimbAttack");
    }

    public void TryHeavyAttack()
    {
    }

    /// <summary>
    /// Keeps one buffered action and usually replaces it with the newest one, with two exceptions:
    /// a buffered Ebb and Flow is never replaced, and a buffered dodge is not replaced by an
    /// attack.
    /// </summary>
    void BufferAction(BufferedAction.ACTIONTYPE actionType)
    {
        if (bufferedAction != null)
        {
            if (bufferedAction.actionType == BufferedAction.ACTIONTYPE.EBBANDFLOW)
            {
                return;
            }
        }

        if (actionType == BufferedAction.ACTIONTYPE.ATTACK)
        {
            if (bufferedAction != null)
            {
                if (bufferedAction.actionType == BufferedAction.ACTIONTYPE.DODGE)
                {
                    // Dodge Buffering cannot be overridden by attack buffering
                    return;
                }
            }
        }

        bufferedAction = new BufferedAction(actionType);
    }

    /// <summary>
    /// Closes the buffer, attack-cancel and non-attack-cancel windows together.
    /// </summary>
    void ResetAttackBehavior()
    {
        canBufferAction = false;
        canAttackCancel = false;
        canNonAttackCancel = false;
    }

    /// <summary>
    /// Picks the enemy with the smallest angle to lookVector among the colliders inside the radius;
    /// distance does not matter. Because the comparison is strict, a later target with an equal
    /// angle replaces the earlier one. Hits past the size of _autoAimCache are not seen.
    /// </summary>
    bool TryMeleeAutoAim(bool isDashAttack, out Enemy bestTarget)
    {
        var numCols = Physics.OverlapSphereNonAlloc(transform.position, isDashAttack ? stats.maxDashAutoAimDistance : stats.maxAutoAimDistance,
            _autoAimCache, stats.autoAimMask, QueryTriggerInteraction.Ignore);

        bestTarget = null;
        var success = false;
        var closestAngle = Mathf.Infinity;

        for (var i = 0; i < numCols; i++)
        {
            if (Entity.TryGetTypedEntityFromCollider(_autoAimCache[i], out List<Enemy> enemyList))
            {
                foreach (var target in enemyList)
                {
                    if (target.stats.blockAutoTargeting)
                    {
                        continue;
                    }

                    var angleToTarget = Vector3.Angle(lookVector, target.cachedSelfTransform.position - cachedSelfTransform.position);
                    if (angleToTarget > closestAngle)
                    {
                        continue;
                    }

                    success = true;
                    bestTarget = target;
                    closestAngle = angleToTarget;
                }
            }
        }

        return success;
    }

    /// <summary>
    /// Sprinting stays requested in _sprinting but only counts while none of these actions is going
    /// on.
    /// </summary>
    public bool sprinting => _sprinting && !drinking && !chargingThrow && !grabbingItem && !visuallyBlocking && !climbing;

    /// <summary>
    /// -1 means no pending dodge press; setting it to -1 also clears lastFramePressedDodge.
    /// </summary>
    float lastPressedDodge
    {
        get => _lastPressedDodge;
        set
        {
            _lastPressedDodge = value;
            if (value == -1)
            {
                lastFramePressedDodge = -1;
            }
        }
    }

    /// <summary>
    /// Uses fixedDeltaTime, so it is meant to run once per physics step. The dodge ends when its
    /// timer passes currentDodgeLockTime, the dodge hitbox mirrors dodging, and TryBufferedDodge is
    /// tried once on the step when the cooldown reaches zero.
    /// </summary>
    protected void UpdateDodge()
    {
        if (dodging)
        {
            dodgeTimer += Time.fixedDeltaTime;
            dodgeFrames += 1;
            if (dodgeTimer > currentDodgeLockTime)
            {
                dodging = false;
            }
        }

        dodgeHitbox.gameObject.SetActive(dodging);

        if (dodgeCooldown > 0)
        {
            dodgeCooldown -= Time.fixedDeltaTime;
            if (dodgeCooldown <= 0)
            {
                TryBufferedDodge();
            }
        }
    }

    bool canSprint => !depressed && !visuallyBlocking;

    /// <summary>
    /// A release counts as a dodge tap if it falls within dodgeInputTime seconds of the press or
    /// within 3 frames of it. For example, with 0.2 s, a press at 5.0 and a release at 5.15 count.
    /// </summary>
    bool withinDodgeWindow => lastPressedDodge + stats.dodgeInputTime >= Time.time || Time.frameCount - lastFramePressedDodge <= 3;
    /// <summary>
    /// Holding dodge turns into sprinting only after sprintStartupTime seconds.
    /// </summary>
    bool sprintReady => lastPressedDodge + stats.sprintStartupTime <= Time.time;

    /// <summary>
    /// sprintMode 0 sprints while dodge is held and dodges on a quick release; sprintMode 1 dodges
    /// on press and toggles sprinting with a separate sprint button.
    /// </summary>
    protected void TestSprint()
    {
        // A dodge press while charging a throw cancels the throw and dodges at once, clearing the
        // press tracking.
        if (chargingThrow && input.DodgePressed())
        {
            CancelThrow();
            lastHeldDodge = -1;
            lastPressedDodge = -1;
            lastFramePressedDodge = Time.frameCount;
            TryDodgeRoll();
            return;
        }

        if (!sprinting && canSprint)
        {
            if (input.DodgePressed())
            {
                lastPressedDodge = Time.time;
                lastFramePressedDodge = Time.frameCount;
                if (UserSettings.GetInt("sprintMode") == 1)
                {
                    TryDodgeRoll();
                }
                else if (input.DodgeReleased())
                {
                    // Pressed and released in the same frame: an immediate dodge.
                    lastHeldDodge = -1;
                    lastPressedDodge = -1;
                    TryDodgeRoll();
                }
            }
            else if (input.DodgeHeld())
            {
                lastHeldDodge = Time.time;
                if (UserSettings.GetInt("sprintMode") == 0)
                {
                    // auto sprint
                    if (lastPressedDodge != -1 && sprintReady)
                    {
                        _sprinting = true;
                    }
                }
            }
            else if (lastPressedDodge != -1 && withinDodgeWindow && input.DodgeReleased())
            {
                lastHeldDodge = -1;
                lastPressedDodge = -1;
                TryDodgeRoll();
            }
            else if (dodgeBuffered && canNonAttackCancel)
            {
                TryBufferedDodge();
            }
            else
            {
                // With no dodge input this call, press tracking is reset.
                lastHeldDodge = -1;
                lastPressedDodge = -1;
                lastFramePressedDodge = Time.frameCount;
            }

            if (input.SprintPressed() && UserSettings.GetInt("sprintMode") == 1)
            {
                _sprinting = true;
                return;
            }
        }
        else
        {
            // While already sprinting, a tap still dodges; in mode 1 a press dodges straight away.
            if (input.DodgePressed())
            {
                lastPressedDodge = Time.time;
                lastFramePressedDodge = Time.frameCount;
                if (UserSettings.GetInt("sprintMode") == 1)
                {
                    TryDodgeRoll();
                }
            }

            if (input.DodgeHeld())
            {
                lastHeldDodge = Time.time;
            }
            else
            {
                if (input.DodgeReleased() && lastPressedDodge != -1 && withinDodgeWindow)
                {
                    TryDodgeRoll();
                }

                if (UserSettings.GetInt("sprintMode") == 0)
                {
                    // Mode 0 stops sprinting sprintEndTime seconds after dodge was last held.
                    if (lastHeldDodge + stats.sprintEndTime < Time.time)
                    {
                        _sprinting = false;
                    }
                }
            }

            if (UserSettings.GetInt("sprintMode") == 1)
            {
                if (input.SprintPressed())
                {
                    _sprinting = false;
                    return;
                }

                // Mode 1 also leaves sprint when speed drops below autoExitSprintSpeed or an
                // attack starts.
                if (velocity.magnitude < stats.autoExitSprintSpeed || attacking)
                {
                    _sprinting = false;
                }
            }
        }
    }

    /// <summary>
    /// A dodge press rolls at once when a tech roll is possible; otherwise it is buffered and used
    /// on a later call once canTechRoll becomes true.
    /// </summary>
    protected void TestTechRoll()
    {
        if (input.DodgePressed())
        {
            // tech break
            if (canTechRoll)
            {
                TryDodgeRoll();
            }
            // Must buffer till on ground
            else
            {
                BufferAction(BufferedAction.ACTIONTYPE.DODGE);
            }
        }
        else if (canTechRoll && dodgeBuffered)
        {
            TryBufferedDodge();
        }
    }

    public bool dodging
    {
        get => _dodging;

        set
        {
            _dodging = value;
        }
    }

    public bool canDodgeRoll => !rolling && !dodging && !depressed;

    /// <summary>
    /// Order of checks: an attack without the non-attack-cancel window buffers the dodge; airborne
    /// with the air action used or AirDodge locked buffers it; then, if not drinking or climbing,
    /// any throw charge is cancelled and the roll starts, or is buffered while the cooldown runs.
    /// </summary>
    protected virtual void TryDodgeRoll()
    {
        if (canDodgeRoll)
        {
            if (attacking)
            {
                if (!canNonAttackCancel)
                {
                    if (canBufferAction)
                    {
                        BufferAction(BufferedAction.ACTIONTYPE.DODGE);
                    }
                    return;
                }
            }

            if (!onGround)
            {
                if (airActioned || !CrabFile.current.unlocks[SkillTreeUnlocks.AirDodge].unlocked)
                {
                    if (canBufferAction)
                    {
                        BufferAction(BufferedAction.ACTIONTYPE.DODGE);
                    }
                    return;
                }
            }

            if (!drinking)
            {
                if (!climbing)
                {
                    if (chargingThrow)
                    {
                        CancelThrow();
                    }

                    if (dodgeCooldown <= 0)
                    {
                        dodging = true;

                        // A dodge breaks stun.
                        if (stunned)
                        {
                            EndStun();
                        }

                        StartCoroutine(DodgeRollRoutine());
                    }
                    else
                    {
                        // This buffers even when canBufferAction is false, so UpdateDodge can use
                        // it when the cooldown ends.
                        BufferAction(BufferedAction.ACTIONTYPE.DODGE);
                    }

                    return;
                }
            }

            if (canBufferAction)
            {
                BufferAction(BufferedAction.ACTIONTYPE.DODGE);
            }
        }
    }


    /// <summary>
    /// Works only on the ground. Being prone with canTechRoll overrides the other checks. It acts
    /// only when a dodge is actually buffered, then clears the buffer and both cancel windows
    /// before rolling.
    /// </summary>
    void TryBufferedDodge()
    {
        var doBufferedDodge = false;
        if (onGround)
        {
            if (!dodging && !drinking && !rolling && !stunned && !grabbingItem && !input.BlockHeld())
            {
                if (!attacking || canNonAttackCancel)
                {
                    doBufferedDodge = true;
                }
            }

            if (prone && canTechRoll)
            {
                doBufferedDodge = true;
            }

            if (doBufferedDodge)
            {
                if (dodgeBuffered)
                {
                    dodging = true;
                    bufferedAction = null;
                    canAttackCancel = false;
                    canNonAttackCancel = false;
                    StartCoroutine(DodgeRollRoutine());
                }
            }
        }
    }

    public override bool canBeDamaged
    {
        get
        {
            // While any of these objects is missing, the player cannot be damaged at all.
            if (!statusEffects || !DialogueManager.instance || !GameManager.instance)
                return false;
            
            return !isInvincible && !dodgeInvincibility && !parryInvincibility && !retractingSpear
                   && !DialogueManager.instance.playingScene && !GetGodModeBool(GodModeBool.CannotBeHit) && !inCutscene && !statusEffects.elusivePrey;
        }
    }

    /// <summary>
    /// Being grabbed keeps the player out of cutscene protection even while the camera is in
    /// cutscene state.
    /// </summary>
    public bool inCutscene => CameraController.instance.state == CameraController.CameraState.Cutscene && !grabbed;

    void CancelWalkVelocity()
    {
        currentWalkVector = Vector3.zero;
        cameraRelativeWalkVector = Vector3.zero;
    }

    bool sludgeHeavyRoll => statusEffects.sludged && statusEffects.sludgeDepth == Sludge.SLUDGEDEPTH.Deep;


    /// <summary>
    /// Deep sludge and Drunken Claw force Heavy; otherwise the equipped shell decides, and with no
    /// shell the weight is Light.
    /// </summary>
    ShellStats.WEIGHT GetRollWeight()
    {
        if (sludgeHeavyRoll)
        {
            return ShellStats.WEIGHT.Heavy;
        }

        if (statusEffects.drunkenClaw)
        {
            return ShellStats.WEIGHT.Heavy;
        }

        var wt = ShellStats.WEIGHT.Light;
        if (HasEquippedShell)
        {
            wt = equippedShell.GetRollWeight();
        }

        return wt;
    }

    /// <summary>
    /// Checked in this order: airborne speed, the Skedaddle stepback speed, then a speed by weight,
    /// with Light and any other weight using the fast value.
    /// </summary>
    float dodgeSpeed
    {
        get
        {
            if (!onGround)
            {
                return stats.initDodgeSpeedAir;
            }

            if (CrabFile.current.unlocks[SkillTreeUnlocks.Skedaddle].unlocked && isStepBackDodge)
            {
                return stats.stepbackDodgeStats.initDodgeSpeed;
            }

            var wt = GetRollWeight();
            if (wt == ShellStats.WEIGHT.Medium)
            {
                return stats.initDodgeSpeedMed;
            }

            if (wt == ShellStats.WEIGHT.Heavy)
            {
                return stats.initDodgeSpeedSlow;
            }

            return stats.initDodgeSpeedFast;
        }
    }

    /// <summary>
    /// Same order as dodgeSpeed: air first, then stepback, then weight.
    /// </summary>
    float dodgeForceTime
    {
        get
        {
            if (!onGround)
            {
                return stats.dodgeForceTimeAir;
            }

            if (CrabFile.current.unlocks[SkillTreeUnlocks.Skedaddle].unlocked && isStepBackDodge)
            {
                return stats.stepbackDodgeStats.dodgeForceTime;
            }

            var wt = GetRollWeight();
            if (wt == ShellStats.WEIGHT.Medium)
            {
                return stats.dodgeForceTimeMed;
            }

            if (wt == ShellStats.WEIGHT.Heavy)
            {
                return stats.dodgeForceTimeSlow;
            }

            return stats.dodgeForceTimeFast;
        }
    }


    /// <summary>
    /// Unlike speed and force time, the stepback check comes before the air check, so a stepback
    /// dodge uses its own lock time even when airborne.
    /// </summary>
    float dodgeInputLockTime
    {
        get
        {
            if (CrabFile.current.unlocks[SkillTreeUnlocks.Skedaddle].unlocked && isStepBackDodge)
            {
                return stats.stepbackDodgeStats.dodgeInputLockTime;
            }

            if (!onGround)
            {
                return stats.dodgeInputLockTimeAir;
            }

            var wt = GetRollWeight();
            if (wt == ShellStats.WEIGHT.Light)
            {
                return stats.dodgeInputLockTimeFast;
            }

            if (wt == ShellStats.WEIGHT.Medium)
            {
                return stats.dodgeInputLockTimeMed;
            }

            if (wt == ShellStats.WEIGHT.Heavy)
            {
                return stats.dodgeInputLockTimeSlow;
            }

            return stats.dodgeInputLockTimeFast;
        }
    }


    /// <summary>
    /// Frames by weight, replaced by the stepback value under Skedaddle, then plus the assist bonus
    /// and the rounded DodgeIFrames mod. For example, 8 light frames, a 4-frame assist and a mod of
    /// 1.6 give 8 + 4 + 2 = 14.
    /// </summary>
    int dodgeInvincibilityFrames
    {
        get
        {
            var frames = 0;
            switch (GetRollWeight())
            {
                case ShellStats.WEIGHT.Light:
                    frames = stats.dodgeInvincibilityFramesLight;
                    break;
                case ShellStats.WEIGHT.Medium:
                    frames = stats.dodgeInvincibilityFramesMed;
                    break;
                case ShellStats.WEIGHT.Heavy:
                    frames = stats.dodgeInvincibilityFramesHeavy;
                    break;
            }

            if (CrabFile.current.unlocks[SkillTreeUnlocks.Skedaddle].unlocked && isStepBackDodge)
            {
                frames = stats.stepbackDodgeStats.dodgeInvincibilityFrames;
            }

            frames += CrabFile.current.GetAssistBool("assist_DodgeInvincibility") ? stats.assistInvincibilityFrames : 0;

            return frames + Mathf.RoundToInt(PassengerManager.instance.totalStowawayMods.GetStowawayModValue(StowawayModType.DodgeIFrames));
        }
    }


    /// <summary>
    /// The animator gets the integer value of the roll weight enum.
    /// </summary>
    int dodgeAnimationParam
    {
        get
        {
            var wt = GetRollWeight();
            return (int)wt;
        }
    }
}
