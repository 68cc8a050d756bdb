/*
 * Handles everything that happens to the player when hit: it reacts to dodged attacks, softens
 * knockback, fills the affliction meters, answers parries and decides whether damage goes to the
 * equipped shell or to health. TakeDamage is the main entry point. It chooses the shell path when
 * the player is blocking or juggernaut, and the direct path otherwise. Both paths end in
 * TakeDamagePlayer, which applies the assist multiplier, lowers health and settles death or death
 * defiance, and then in BreakShell once the shell is gone. The self-repair cache, the health
 * setter and the low-health check share state with these paths. Stun, interrupt and grab handlers
 * cancel ongoing actions before they hand off to the base Character.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PelbeLia;

public partial class Player : Character
{
    /// <summary>
    /// Triggers the Ebb and Flow counter. It needs a step-back dodge with invincibility still
    /// active, avoiding a non-persistent, non-detection hitbox that an Enemy owns. Even then it
    /// does nothing unless the skill is unlocked. It stores the attacker and the time, then slows
    /// time, starts the vignette and auto-aims at the attacker.
    /// </summary>
    public override void OnAvoidedDamage(HitEvent e)
    {
        if (dodgeInvincibility && isStepBackDodge && e.hitbox && !e.hitbox.isPersistentHitbox && e.damageType != HitEvent.DAMAGETYPE.DETECTION && e.source is Enemy)
        {
            if (!CrabFile.current.unlocks[SkillTreeUnlocks.EbbAndFlow].unlocked)
                return;

            ebbAndFlowTarget = e.source;
            ebbAndFlowTime = Time.time;
            GameManager.instance.SlowMo(0.2f, 0.5f);
            CameraController.instance.StartVignette();
            AutoAim(e.source as Enemy);
        }
    }

    /// <summary>
    /// Changes the event's knockback in place before the base class applies it. GrabPummel hits
    /// skip every reduction below.
    /// </summary>
    public override void GetKnocked(HitEvent e, bool cancelExistingVelocity = true)
    {
        if (rolling)
        {
            e.knockback = e.knockback.normalized * e.knockback.magnitude;
        }

        if (e.hitWeight != HITWEIGHT.GrabPummel)
        {
            if (HasEquippedShell && !equippedShell.dead)
            {
                // A live shell reshapes the knockback first. Fortified then keeps only 10% of
                // whatever the shell returned.
                e.knockback = equippedShell.AdjustKnockback(e.knockback);

                if (statusEffects.fortified)
                {
                    e.knockback *= 0.1f;
                }
            }

            // The cast compares enum order, so this only applies to hit weights declared before
            // GrabPummel. Blocking drops the vertical part and scales the rest by one minus the
            // resist setting. For example, with a resist of 0.75, a (8, 4, 0) push becomes (2, 0,
            // 0).
            if (blocking && (int)e.hitWeight < (int)HITWEIGHT.GrabPummel)
            {
                e.knockback = Util.ZeroY(e.knockback) * (1f - GlobalSettings.settings.knockbackResistBlocking);
            }
        }

        base.GetKnocked(e, cancelExistingVelocity);

    }

    public override void TakeAffliction(HitEvent.AFFLICTIONTYPE affliction, float amount)
    {
        TakeAffliction(affliction, amount, null);
    }

    /// <summary>
    /// Adds buildup to one affliction meter, which is capped at 100. Reaching 100 inflicts the
    /// status and resets the meter to 0. Each case blocks buildup while its status is already
    /// active. Fear and hypnosis use break there, so the HUD still refreshes; gunk, scour and
    /// bleach use return and skip the HUD call. Stowaway mods add a proportional bonus on top of
    /// the base amount.
    /// </summary>
    public void TakeAffliction(HitEvent.AFFLICTIONTYPE afflictionType, float amount, Entity caster)
    {
        float passiveValue = 0f;
        float totalBuildUp = 0f;

        switch (afflictionType)
        {
            case HitEvent.AFFLICTIONTYPE.FEAR:
                if (currentFear != null)
                    break;

                fearDecayCooldown = stats.fearDecayCooldown;
                // Fear's blocking multiplier is the afterClimbCantClimbAgainMaxTime field, not a
                // fixed fraction like the other cases.
                totalBuildUp = blocking ? amount * afterClimbCantClimbAgainMaxTime : amount;
                passiveValue = totalBuildUp * PassengerManager.instance.totalStowawayMods.GetStowawayModValue(StowawayModType.FearBuildup);
                float applyValue = totalBuildUp + passiveValue;

                // Example: meter 90, amount 8 and a stowaway mod of 0.25 gives 8 + 2 = 10. The
                // meter is clamped to 100, fear is inflicted, and the meter returns to 0.
                fearAffliction = Mathf.Min(fearAffliction + applyValue, 100);

                if (fearAffliction >= 100)
                {
                    InflictFear();
                    fearAffliction = 0;
                }
                break;
            case HitEvent.AFFLICTIONTYPE.GUNK:
                if (gunked)
                    return;

                gunkDecayCooldown =  stats.gunkDecayCooldown;
                totalBuildUp = blocking ? amount * 0.5f : amount;
                passiveValue = totalBuildUp * PassengerManager.instance.totalStowawayMods.GetStowawayModValue(StowawayModType.GunkBuildup);
                float applyGunkValue = totalBuildUp + passiveValue;

                gunkAffliction = Mathf.Min(gunkAffliction + applyGunkValue, 100);

                if (gunkAffliction >= 100)
                {
                    InflictGunk();
                    gunkAffliction = 0;
                }
                break;

            case HitEvent.AFFLICTIONTYPE.HYPNOSIS:
                // Hypnosis only builds from a known caster within 95 degrees of where the view
                // faces. A caster behind the player adds nothing, but the HUD still updates.
                if (!caster || Vector3.Angle(VectorToEntity(caster), view.transform.forward) >= 95f)
                    break;

                if (currentHypnosis != null)
                    return;

                hypnosisDecayCooldown = stats.hypnosisDecayCooldown;
                // Blocking cuts hypnosis buildup to 10%, where gunk, scour and bleach only halve
                // it.
                totalBuildUp = blocking ? amount * 0.1f : amount;
                passiveValue = totalBuildUp * PassengerManager.instance.totalStowawayMods.GetStowawayModValue(StowawayModType.HypnosisBuildup);
                float applyHypnosisValue = totalBuildUp + passiveValue;

                hypnosisAffliction = Mathf.Min(hypnosisAffliction + applyHypnosisValue, 100);

                if (hypnosisAffliction >= 100)
                {
                    InflictHypnosis(caster);
                    hypnosisAffliction = 0;
                }
                break;

            case HitEvent.AFFLICTIONTYPE.SCOUR:
                if (scoured)
                    return;

                scourDecayCooldown = stats.scourDecayCooldown;
                totalBuildUp = blocking ? amount * 0.5f : amount;
                passiveValue = totalBuildUp * PassengerManager.instance.totalStowawayMods.GetStowawayModValue(StowawayModType.ScourBuildup);
                float applyScourValue = totalBuildUp + passiveValue;
                scourAffliction = Mathf.Min(scourAffliction + applyScourValue, 100);
                if (scourAffliction >= 100)
                {
                    InflictScour(caster);
                    scourAffliction = 0;
                }
                break;

            case HitEvent.AFFLICTIONTYPE.BLEACH:
                if (bleached)
                    return;

                bleachDelayCooldown = stats.bleachDecayCooldown;
                totalBuildUp = blocking ? amount * 0.5f : amount;
                passiveValue = totalBuildUp * PassengerManager.instance.totalStowawayMods.GetStowawayModValue(StowawayModType.BleachedBuildup);
                float applyBleachValue = totalBuildUp + passiveValue;

                bleachAffliction = Mathf.Min(bleachAffliction + applyBleachValue, 100);

                if (bleachAffliction >= 100)
                {
                    InflictBleach(caster);
                    bleachAffliction = 0;
                }
                break;

            // NONE falls through to the HUD update without changing any meter.
            case HitEvent.AFFLICTIONTYPE.NONE:
                break;

            default:
                // Any affliction type without a case here, including values added to the enum
                // later, throws instead of being ignored.
                throw new ArgumentOutOfRangeException();
        }

        GUIManager.instance.HUD.SetAffliction(afflictionType);
    }

    /// <summary>
    /// Converts a hit event's affliction damage into buildup after the player's affliction
    /// resistance. Example: 20 damage with a res reduction of 0.25 removes 5, leaving 15. Max keeps
    /// a reduction above 1 from producing negative buildup.
    /// </summary>
    public override void TakeAffliction(HitEvent e)
    {
        float ranAmount = e.afflictionDamage * singlePlayer.playerStatBlock.GetResReduction(singlePlayer.stats.resAfflictionReduction);
        float amount = e.afflictionDamage - ranAmount;
        TakeAffliction(e.afflictionType, Mathf.Max(0f, amount), e.source);
    }

    /// <summary>
    /// Each Inflict method plays its stingers and, except venom, adds the matching status effect.
    /// Fear and hypnosis last 5 seconds here; the others use their effect's default duration.
    /// </summary>
    void InflictFear()
    {
        AudioManager.PlayOneShot("UI/Afflictions/Feared");
        AudioManager.PlayOneShot("Player/Efforts/Kril_Feared");
        statusEffects.AddStatusEffect(new FearEffect(5f));
    }

    void InflictGunk()
    {
        AudioManager.PlayOneShot("UI/Afflictions/Gunked");
        AudioManager.PlayOneShot("Player/Efforts/Kril_Gunked");
        ParticleManager.instance.SpawnStatusPopup("STATUS_GUNKED", GetCenter());
        statusEffects.AddStatusEffect(new GunkEffect());
    }

    void InflictHypnosis(Entity caster)
    {
        AudioManager.PlayOneShot("UI/Afflictions/Hypnotized");
        ParticleManager.instance.SpawnStatusPopup("STATUS_HYPNOTIZED", GetCenter());
        statusEffects.AddStatusEffect(new HypnosisEffect(caster, 5f));
    }

    /// <summary>
    /// Venom has no lasting effect. It deals a flat damage amount, drains umami, and records the
    /// time in lastVenomed.
    /// </summary>
    void InflictVenom(Entity caster)
    {
        AudioManager.PlayOneShot("UI/Afflictions/Venom");
        ParticleManager.instance.SpawnStatusPopup("STATUS_POISONED", GetCenter());
        TakeDamage(GlobalSettings.settings.statusEffects.venomDamage);
        SpendUmami(GlobalSettings.settings.statusEffects.venomUmamiReduction);
        lastVenomed = Time.time;
    }

    void InflictScour(Entity caster)
    {
        AudioManager.PlayOneShot("UI/Afflictions/Venom");
        AudioManager.PlayOneShot("Player/Efforts/Kril_Gunked");
        ParticleManager.instance.SpawnStatusPopup("STATUS_SCOURED", GetCenter());
        statusEffects.AddStatusEffect(new ScourEffect());
    }

    void InflictBleach(Entity caster)
    {
        AudioManager.PlayOneShot("UI/Afflictions/Bleached");
        AudioManager.PlayOneShot("Player/Efforts/Kril_Gunked");
        ParticleManager.instance.SpawnStatusPopup("STATUS_BLEACHED", GetCenter());
        statusEffects.AddStatusEffect(new BleachEffect());
    }

    /// <summary>
    /// Plays parry feedback, then sends a zero-damage PARRY hit back at the attacker. The return
    /// knockback points from the player toward the source, pushing the attacker away.
    /// </summary>
    void ParryHit(HitEvent e)
    {
        AudioManager.PlayOneShot("ParryMetal", e.contactPoint);
        CameraController.instance.Shake(1f);
        GameManager.instance.SlowMo(0.1f, 0.2f);
        ParticleManager.instance.SpawnParrySparks(e.contactPoint);

        recentParryAttempts = 0;

        if (e.source)
        {
            Vector3 dir = (e.source.transform.position - transform.position);
            Vector3 kb = dir.normalized * GlobalSettings.settings.parryKnockback;
            HitEvent parryHitEvent = new HitEvent(e.source, this, 0, kb, e.source.transform.position, HITWEIGHT.Heavy, HitEvent.DAMAGETYPE.PARRY, null, e.hitbox);
            // The return hit reaches whatever delivered the attack. A spawned entity on the hitbox
            // gets it through HitSomething; otherwise the source registers it directly. This line
            // reads e.hitbox without checking for null.
            if (e.hitbox.entity)
            {
                if (e.hitbox.entity is ISpawned spawned)
                {
                    spawned.HitSomething(parryHitEvent);
                }
                else
                {
                    e.source.RegisterHitEvent(parryHitEvent);
                }
            }
            else
            {
                e.source.RegisterHitEvent(parryHitEvent);
            }
            SnapLook(Util.ZeroY((e.source.transform.position - transform.position)));
        }

        // Parrying opens a riposte window and clears any buffered action and attack chain, so the
        // next input starts fresh.
        lastParried = Time.time;
        lastReleasedBlock = 0;
        canRiposte = true;

        bufferedAction = null;
        nextAttackChain = "";


        // Any knockback the player still takes is flattened and capped at 10 units. Collisions
        // with the attacker are ignored for 0.1 s so the push does not hit its body.
        if (e.knockback.magnitude > 0)
        {
            e.knockback = Vector3.ClampMagnitude(Util.ZeroY(e.knockback), 10f);
            if (e.source)
            {
                IgnoreCollisions(e.source, 0.1f);
            }
            GetKnocked(e);
        }

    }


    /// <summary>
    /// Multiplies the event's damage multiplier rather than its damage, and changes the event
    /// itself, so each extra call compounds. Example: 20% resist and 0.5 super-armor resist give
    /// 0.8 × 0.5 = 0.4.
    /// </summary>
    void ReduceDamage(HitEvent e)
    {
        float reduction = playerStatBlock.GetDamageResist();
        e.damageMultiplier *= (1 - reduction);
        e.damageMultiplier *= (1 - superArmorDamageResist);
    }

    public override bool TakeDamage(HitEvent e)
    {
        return TakeDamage(e, true);
    }


    /// <summary>
    /// Returns true only when this hit killed the player. Any hit with a source is ignored entirely
    /// while Elusive Prey is active; sourceless hits still land.
    /// </summary>
    public bool TakeDamage(HitEvent e, bool playSFX = true)
    {

        if (e.source && statusEffects.elusivePrey)
        {
            return false;
        }

        bool result = false;

        // Grab pummel hurt sounds are played here because the routes below do not request a
        // GrabPummel sound.
        if (e.hitWeight == HITWEIGHT.GrabPummel && e.damage > 0)
        {
            if(playSFX)
                PlayHurtSound(HITWEIGHT.GrabPummel);
        }

        if (HasEquippedShell)
        {
            // Captured before damage so BreakShell knows whether the shell broke during a block,
            // even after the block has been stopped below.
            bool wasBlocking = blocking;
            // Taking damage with a shell
            if (statusEffects.juggernaut || (blocking && e.damageType != HitEvent.DAMAGETYPE.TRUE))
            {
                // A zero-damage hit that carries only bonus shell damage still produces sparks,
                // rumble and the block sound.
                if (e.damage > 0 || e.bonusShellDamage > 0)
                {
                    float size = GetHitParticleSize(e);
                    ParticleManager.instance.SpawnSparks(e.contactPoint, e.knockback.normalized * -1f, size);
                    GameManager.instance.AddRumble(size * 3, 0.15f);
                    if (blocking)
                        anim.Play("BlockRattle");

                    // With Aggravation unlocked, blocking a damaging hit either adds the effect or
                    // restarts the decay of the existing one; it never stacks a second copy.
                    if (e.damage > 0 && CrabFile.current.unlocks[SkillTreeUnlocks.Aggravation].unlocked)
                    {
                        if (!statusEffects.HasEffectOfType(typeof(Aggravation)))
                        {
                            statusEffects.AddStatusEffect(new Aggravation());
                        }
                        else
                        {
                            StatusEffect aggravation = statusEffects.GetFirstEffectOfType(typeof(Aggravation));
                            aggravation.ResetDecayTime();
                        }
                    }

                    if (HasEquippedShell && !equippedShell.dead)
                    {
                        AudioManager.PlayOneShot(equippedShell.stats.sounds.blockEvent, e.contactPoint);
                    }
                }


                // Fortified makes the shell take nothing, and umami hits then leak nothing to
                // health either. Otherwise the shell takes full damage plus bonus shell damage.
                if (!statusEffects.fortified)
                {
                    TakeShellDamage(e.damage + e.bonusShellDamage, e.crushing);
                    // Umami has partial damage penetration
                    if (e.damageType == HitEvent.DAMAGETYPE.UMAMI)
                    {
                        // A copy is made so the original event keeps its multiplier for later
                        // knockback and break handling. Only the penetration fraction reaches
                        // health.
                        HitEvent reducedHitEvent = new HitEvent(e);
                        reducedHitEvent.damageMultiplier *= GlobalSettings.settings.umamiPenetrationAmount;
                        result = TakeDamagePlayer(reducedHitEvent, playSFX);
                    }
                }


                if (equippedShell.health <= 0)
                {
                    StopBlocking(false, true);
                }
            }
            else // Take damage directly to HP
            {
                // Unblocked hits go to health, but the shell still takes chip damage equal to the
                // raw damage unless fortified.
                if (e.damage > 0)
                {
                    if (e.hitWeight != HITWEIGHT.Shock)
                    {
                        GUIManager.instance.Hurt();
                        CameraController.instance.Shake(GetDamageShakeAmount(e));
                    }

                    if (e.hitWeight == HITWEIGHT.MultiHit)
                    {
                        ParticleManager.instance.SpawnSmallHitPlayer(e.contactPoint);
                    }
                    else if (e.hitWeight != HITWEIGHT.Shock)
                    {
                        float size = GetHitParticleSize(e);
                        ParticleManager.instance.SpawnHitPlayer(e.contactPoint, size);
                        // Hit-stop lasts 0.05 s plus a quarter of the damage's share of starting
                        // health, capped at 1 s. Example: 40 damage against 100 starting health
                        // gives 0.05 + 0.1 = 0.15 s.
                        GameManager.instance.SlowMo(0.1f, Mathf.Min(0.05f + e.damage * 0.25f / startingHealth, 1f));
                    }

                    if (e.damageType != HitEvent.DAMAGETYPE.TRUE)
                    {
                        // Read before ReduceDamage changes the event's multiplier, so the shell's
                        // chip damage is not lowered by the player's damage resistance.
                        float rawDamage = e.damage;
                        ReduceDamage(e);
                        if (!statusEffects.fortified)
                            TakeShellDamage(rawDamage, false);
                    }

                    result = TakeDamagePlayer(e, playSFX);
                    GUIManager.instance.HUD.healthBar.SetAmount(health);
                }
            }

            // Runs after both shell paths. A missing or dead shell, or a triggered kintsugi,
            // breaks the shell with the knockback and weight rewritten. The kintsugi flag is
            // cleared first so it fires once.
            if (!HasEquippedShell || equippedShell.dead || equippedShell.kintsugiTriggered)
            {
                equippedShell.kintsugiTriggered = false;
                BreakShell(e, wasBlocking);
            }
        }
        else // Taking damage unarmored
        {
            if (e.damage > 0)
            {
                
                if (e.hitWeight != HITWEIGHT.Shock)
                {
                    GUIManager.instance.Hurt();
                    CameraController.instance.Shake(GetDamageShakeAmount(e));
                }

                if (e.hitWeight == HITWEIGHT.MultiHit)
                {
                    ParticleManager.instance.SpawnSmallHitPlayer(e.contactPoint);
                }
                else if (e.hitWeight != HITWEIGHT.Shock)
                {
                    float size = GetHitParticleSize(e);
                    ParticleManager.instance.SpawnHitPlayer(e.contactPoint, size);
                    GameManager.instance.SlowMo(0.1f, Mathf.Min(0.05f + e.damage * 0.25f / startingHealth, 1f));
                }
            }

            // TRUE damage skips both the stat resist and the super-armor resist.
            if (e.damageType != HitEvent.DAMAGETYPE.TRUE)
            {
                ReduceDamage(e);
            }

            result = TakeDamagePlayer(e, playSFX);
        }

        GUIManager.instance.HUD.healthBar.SetAmount(health);

        return result;
    }

    /// <summary>
    /// Applies the damage-taken assist as 1 minus the chosen none/some/lots value; for example, 0.5
    /// halves damage. It fires the damaged event, records analytics and lowers health, clamped at
    /// 0, unless god mode blocks damage. The event and analytics still run under god mode.
    /// </summary>
    bool TakeDamagePlayer(HitEvent e, bool playSFX)
    {
        float arguability = 1f - singlePlayer.stats.noneSomeLots[CrabFile.current.GetAssistInt("assist_damageTaken")];
        e.damageMultiplier *= arguability;

        GameManager.events.TriggerEntityDamaged(e);
        CrabFile.current.locationData.analytics.totalDamageTaken += e.damage;

        if (!DebugSettings.GetGodModeBool(GodModeBool.CannotBeDamaged))
        {
            health = Mathf.Max(0, health - e.damage);
        }

        // At zero health, saves are used in order: the one-shot anotherChance flag first, then an
        // equipped death-defiance stowaway, which is given up. Only if neither exists does the
        // player die, and that is the only path returning true.
        if (health <= 0)
        {
            if (statusEffects.anotherChance)
            {
                DeathDefiance(false);
                statusEffects.anotherChance = false;
                return false;
            }
            int deathDefianceInt = PassengerManager.GetIndexOfEquippedStowaway(StowawayModType.DeathDefiance);
            if (deathDefianceInt > -1)
            {
                PassengerManager.instance.LosePassengerAtIndex(deathDefianceInt);
                DeathDefiance(true);
                return false;
            }

            Die(e, playSFX);
            GameManager.events.TriggerEntityKilled(e);
            return true;
        }

        return false;
    }


    /// <summary>
    /// Hit weights not listed here, such as Phantom or FalconPunch, give no shake.
    /// </summary>
    public static float GetDamageShakeAmount(HitEvent e)
    {
        switch (e.hitWeight)
        {
            case HITWEIGHT.Shock: return 0f;
            case HITWEIGHT.Default: return 2f;
            case HITWEIGHT.Heavy: return 4f;
            case HITWEIGHT.UltraHeavy: return 8f;
            case HITWEIGHT.GrabPummel: return 2f;
            case HITWEIGHT.MultiHit: return 2f;
        }
        return 0f;
    }


    /// <summary>
    /// Unlisted hit weights give size 0, and Shock also gives 0, so those hits spawn no visible
    /// sparks.
    /// </summary>
    public static float GetHitParticleSize(HitEvent e)
    {
        switch (e.hitWeight)
        {
            case HITWEIGHT.Shock: return 0f;
            case HITWEIGHT.Default: return 1f;
            case HITWEIGHT.Heavy: return 1.5f;
            case HITWEIGHT.UltraHeavy: return 2f;
            case HITWEIGHT.GrabPummel: return 2f;
            case HITWEIGHT.MultiHit: return 0.5f;
        }
        return 0;
    }

    /// <summary>
    /// Nothing happens while Elusive Prey or active shards are up. Otherwise the shell-durability
    /// assist first removes a fraction of the damage; for example, 20 damage with a multiplier of
    /// 0.25 leaves 15.
    /// </summary>
    public void TakeShellDamage(float damage, bool crushing = false, bool trueDamage = false)
    {
        if (HasEquippedShell && !statusEffects.elusivePrey && !techHolder.activeShards)
        {
            float chunkedDamage = damage;

            float chunkMultiplier = singlePlayer.stats.noneSomeLots[CrabFile.current.GetAssistInt("assist_shellDurability")];
            float chunkedDamageAmount = chunkedDamage * chunkMultiplier;
            chunkedDamage -= chunkedDamageAmount;

            // True shell damage skips the stowaway reduction, the default shell reduction and the
            // flat resistance subtraction.
            if (!trueDamage)
            {
                chunkedDamage = chunkedDamage * (1 - PassengerManager.instance.totalStowawayMods.GetStowawayModValue(StowawayModType.ShellDamageReduction));

                // The default reduction is skipped only when a crushing hit lands on a block, so
                // crushing breaks guards at full strength.
                if (!crushing || !blocking)
                {
                    chunkedDamage *= stats.defaultShellReduction;
                }
                // Dentures take no flat RES subtraction. For other shells the subtraction can
                // bring a small hit down to 0.
                if (!(equippedShell is Dentures))
                {
                    chunkedDamage = Mathf.Max(0f, chunkedDamage - singlePlayer.playerStatBlock.GetResReduction(stats.statBlockValues.RESScale));
                }
            }
            if (chunkedDamage > 0)
            {
                if (CrabFile.current.unlocks[SkillTreeUnlocks.SelfRepair].unlocked)
                {
                    // Self Repair records a ceiling only when none is cached. The ceiling is
                    // pre-hit shell health minus the chip portion of this hit, and it marks how
                    // far later attacks can restore the shell.
                    if (selfRepairCachedArmor == 0)
                    {
                        selfRepairCachedArmor = equippedShell.health - (chunkedDamage * stats.selfRepairStats.chipDamageRatio);
                        selfRepairWaitTime = stats.selfRepairStats.decayTimer;
                    }
                }
            }


            // The shell is still called with zero damage; only the repair cache depends on the
            // amount being positive.
            equippedShell.TakeDamage(chunkedDamage);
            GUIManager.instance.HUD.shellBar.SetAmount(equippedShell.health);
        }
    }

    /// <summary>
    /// Rewrites the killing hit before the shell breaks. With Elusive Prey unlocked, a non-crushing
    /// break during a block becomes a Phantom hit with no knockback and no hit pause. Otherwise it
    /// becomes Heavy with knockback of at least 15 units.
    /// </summary>
    void BreakShell(HitEvent e, bool wasBlocking)
    {
        if (!e.crushing && wasBlocking && CrabFile.current.unlocks[SkillTreeUnlocks.ElusivePrey].unlocked)
        {
            e.hitWeight = HITWEIGHT.Phantom;
            e.knockback = Vector3.zero;
            anim.CrossFadeInFixedTime("PlayerIdle", 0.25f);
            view.hitPauseAmount = 0;
        }
        else
        {
            view.PlaySound("Player/Efforts/Kril_Hurt_Large");
            e.hitWeight = HITWEIGHT.Heavy;
            float krilHealth = 15f;
            if (e.knockback.magnitude > 0)
            {
                e.knockback = e.knockback.normalized * Mathf.Max(e.knockback.magnitude, krilHealth);
            }
            else
            {
                // With zero incoming knockback, the direction is away from the source, or else
                // away from the hitbox. With neither, the knockback stays zero.
                if (e.source)
                {
                    e.knockback = (transform.position - e.source.transform.position).normalized * krilHealth;
                }
                else if (e.hitbox)
                {
                    e.knockback = (transform.position - e.hitbox.transform.position).normalized * krilHealth;
                }
            }
        }

        BreakShell();
        StopBlocking(true, true);
    }

    /// <summary>
    /// Also usable on its own. It grants Elusive Prey for the configured duration, but only while
    /// alive and unlocked.
    /// </summary>
    public void BreakShell()
    {
        ParticleManager.instance.SpawnStatusPopup("STATUS_SHELLBROKEN", GetCenter());

        if (!dead && CrabFile.current.unlocks[SkillTreeUnlocks.ElusivePrey].unlocked)
        {
            statusEffects.AddStatusEffect(new ElusivePrey(GlobalSettings.settings.statusEffects.elusivePreyDuration));
        }
    }

    /// <summary>
    /// Setting the cache also updates the armor-regen HUD bar, so clearing it to 0 empties the bar.
    /// </summary>
    public float selfRepairCachedArmor
    {
        get { return _cachedArmor; }
        set
        {
            _cachedArmor = value;

            GUIManager.instance.HUD.armorRegenBar.SetAmount(_cachedArmor);
        }
    }

    /// <summary>
    /// Restores shell health from damage the player deals, never above the cached ceiling and never
    /// below current health. Example: health 30, ceiling 50, damage 40 and a ratio of 0.25 gives
    /// 40.
    /// </summary>
    public void SelfRepair(float damage)
    {
        if (HasEquippedShell && selfRepairCachedArmor > equippedShell.health && !equippedShell.dead)
        {
            float repairAmount = damage * stats.selfRepairStats.damageToRepairRatio;
            equippedShell.SetHealth(Mathf.Clamp(equippedShell.health + repairAmount, equippedShell.health, selfRepairCachedArmor));

            // The decay timer is only refilled once it has run out. Ongoing hits do not keep
            // extending it.
            if (selfRepairWaitTime <= 0)
            {
                selfRepairWaitTime = stats.selfRepairStats.damagingAddToDecayTimer;
            }
            GUIManager.instance.HUD.shellBar.SetAmount(equippedShell.health);
        }
    }

    public override bool isPlayer
    {
        get { return true; }
    }

    /// <summary>
    /// Puppet players ignore healing.
    /// </summary>
    public override void Heal(float healAmount, bool force = false)
    {
        if (isPuppetPlayer)
        {
            return;
        }
        base.Heal(healAmount, force);
        GUIManager.instance.HUD.healthBar.SetAmount(health);
    }

    /// <summary>
    /// Puppet players ignore every health write. CheckLowHealth and OnSetHealth run before _health
    /// is stored, so they can still compare against the old value.
    /// </summary>
    public override float health
    {
        get { return _health; }
        set
        {
            if (isPuppetPlayer) return;

            if (value != this._health)
            {
                CheckLowHealth(value);
            }

            OnSetHealth(value);

            _health = value;
        }
    }

    /// <summary>
    /// Low health means at or below 25% of starting health, while alive and outside cutscenes. For
    /// example, at 100 starting health that is 25 or less. The warning sound plays only when health
    /// actually changes.
    /// </summary>
    public void CheckLowHealth(float newHealth)
    {
        bool isLowHealth = newHealth <= startingHealth * 0.25f && !dead && !CameraController.instance.inCutscene;

        GUIManager.instance.hurtBorder.SetBool("LowHealth", isLowHealth);

        if (isLowHealth && newHealth != health)
        {
            AudioManager.PlayOneShot("UI/UI_Warning_Shell");
        }

    }

    /// <summary>
    /// Each umami unlock adds 100 to the starting umami pool.
    /// </summary>
    public void FillUmami()
    {
        umami = stats.startingUmami + umamiUnlockTotal * 100;
        GUIManager.instance.HUD.umamiBar.SetAmount(umami, false);
    }

    /// <summary>
    /// Velocity is cleared first, so the impulse replaces the current motion instead of adding to
    /// it.
    /// </summary>
    protected override void ApplyKnockback(Vector3 knockback)
    {
        if (rb)
        {
            velocity = Vector3.zero;

            // The global multiplier scales only the horizontal part, and only when the player is
            // not rolling. Restoring y keeps launch height unchanged.
            if (!rolling)
            {
                float yPart = knockback.y;
                knockback *= GlobalSettings.settings.globalPlayerKnockbackMultiplier;
                knockback.y = yPart;
            }

            // Grounded, non-upward knockback is turned along the terrain. Its y is kept at least
            // the original, so slopes cannot push the player down into the ground.
            if (onGround && knockback.y <= 0)
            {
                Vector3 terrainKnockback = TranslateToTerrain(knockback);
                terrainKnockback.y = Mathf.Max(terrainKnockback.y, knockback.y);

                knockback = terrainKnockback;
            }

            Debug.DrawLine(GetCenter(), GetCenter() + knockback, Color.yellow);

            // Vertical knockback of 20 or more counts as being sent flying. GetStunned uses the
            // same threshold to pick the spin animation.
            if (knockback.y >= 20)
            {
                lastSentFlyingTime = Time.fixedTime;
                lastStunnedHeight = transform.position.y;
            }

            rb.AddForce(knockback, ForceMode.Impulse);
            lastKnockbackHeight = transform.position.y;
            lastKnocked = Time.fixedTime;
            knockbackThisFrame = knockback;
        }
    }

    public bool prone
    {
        get { return _prone; }
        set
        {
            _prone = value;
        }
    }

    override protected void OnStunEnd()
    {
        prone = false;
    }

    /// <summary>
    /// Detaches a held urchin and gives its physics back. A drink in progress, or AFK, drops the
    /// egg on the ground and costs one healthy egg.
    /// </summary>
    public void CancelDrink()
    {
        if (urchin)
        {
            urchin.transform.SetParent(null);
            urchin.rb.isKinematic = false;
            urchin.physicalColliders[0].enabled = true;
        }
        if (drinking)
        {
            drinking = false;
            view.SetEggActive(0);
            view.SpawnDroppedEgg();
            healthyEggCount--;
            anim.Play("IdleHands");
        }
        else if (isAfk)
        {
            view.SpawnDroppedEgg();
            RestartAfkTimer();
            healthyEggCount--;
        }
    }

    public override void GetInterrupted(HitEvent e)
    {
        GetInterrupted();
    }

    public void CancelDodge()
    {
        dodging = false;
        dodgeInvincibility = false;
    }


    override protected int entityColliderLayer { get { return 8; } }

    /// <summary>
    /// Walk velocity is only cancelled for stunnable players. Actions are cancelled before the base
    /// interrupt, and the spear is broken last.
    /// </summary>
    [ContextMenu("Get Interrupted")]
    public override void GetInterrupted()
    {
        if (canBeStunned)
        {
            CancelWalkVelocity();
        }
        view.StopOneShots();
        swappingShell = false;
        dodging = false;
        DisableAllHitboxes();
        DisableLunge();
        CancelDrink();
        base.GetInterrupted();
        BreakSpear();

    }

    public override void GetStunned(HitEvent e)
    {
        GetStunned();
    }

    public override void GetStunned()
    {
        GetStunned(true, true, true);
    }

    /// <summary>
    /// Without force, a player who cannot be damaged is not stunned. The parameterless overloads
    /// always pass force, voice and i-frames as true.
    /// </summary>
    public void GetStunned(bool playVO, bool force = true, bool giveIFrames = true)
    {
        if (!canBeDamaged && !force)
        {
            return;
        }

        view.StopOneShots();
        view.anim.SetBool("Talking", false);
        StopGlide(false);
        bufferedAction = null;
        prone = true;
        swappingShell = false;
        dodging = false;
        throwingSpear = false;
        if (playVO) {
             PlayHurtSound(HITWEIGHT.Heavy);
        }
        LoseUrchin();
        StopBlocking(false, true);
        CancelDrink();
        DisableAllHitboxes();
        DisableLunge();
        base.GetStunned();
        lastStunned = Time.time;
        lastStunnedHeight = transform.position.y;

        // The animation follows the knockback cached from the stunning hit. A grounded heavy hit
        // with no push squashes the player, who becomes intangible and kinematic for 1.5 s.
        if (cachedKnockbackEvent != null)
        {
            Vector3 kb = cachedKnockbackEvent.knockback;
            if (kb.magnitude == 0 && visuallyGrounded && (cachedKnockbackEvent.hitWeight == HITWEIGHT.Heavy || cachedKnockbackEvent.hitWeight == HITWEIGHT.UltraHeavy ||cachedKnockbackEvent.hitWeight == HITWEIGHT.FalconPunch))
            {
                anim.Play("PlayerSquashed");
                MakeIntangible(1.5f);
                SetKinematic(1.5f);
                velocity = Vector3.zero;
            }
            else if (cachedKnockbackEvent.knockback.y >= 20)
            {
                lastSentFlyingTime = Time.fixedTime;
                anim.SetBool(groundedParam, false);
                kb = cachedKnockbackEvent.knockback;
                // Forward is judged against the direction opposite the look vector. The player
                // turns to face along or against the push, and spinning is set for the Y-axis
                // spin.
                bool forward = Vector3.Dot(Util.ZeroY(kb).normalized, -lookVector) > 0;
                string animName = forward ? "PlayerPronedSpinX" : "PlayerPronedSpinY";
                anim.Play(animName);
                view.PlaySound("Player/PlayerSlapstick");
                float sign = forward ? -1 : 1;
                kb = cachedKnockbackEvent.knockback;
                SnapLook(sign * Util.ZeroY(kb).normalized);
                spinning = !forward;
            }
            else
            {
                kb = cachedKnockbackEvent.knockback;
                // Low knockbacks pick the forward or backward prone animation by whether the push
                // goes with the facing. The look then snaps so the animation lines up with the
                // push.
                bool forward = Vector3.Dot(Util.ZeroY(kb).normalized, lookVector) > 0;
                string animName = forward ? "PlayerProneForward" : "PlayerProne";
                anim.Play(animName);
                float sign = forward ? 1 : -1;
                kb = cachedKnockbackEvent.knockback;
                SnapLook(sign * Util.ZeroY(kb).normalized);
            }
        }
        else
        {
            anim.SetTrigger("Prone");
        }

        BreakSpear();

        // Stuns grant 0.5 s of invincibility unless the caller opts out.
        if (giveIFrames)
        {
            MakeInvincible(0.5f);
        }
    }

    /// <summary>
    /// Applying a buff takes two steps: the effect is stored and the buff animation starts, and
    /// ApplyBuff adds it later. A second attempt before then replaces the stored effect.
    /// </summary>
    public void AttemptBuff(StatusEffect effect, bool isForkBuff = false, float buffSpeed = 1f)
    {
        effectToApply = effect;

        anim.SetFloat("BuffSpeed", buffSpeed);
        anim.SetTrigger(isForkBuff ? "BuffFork" : "BuffSelf");
    }

    /// <summary>
    /// Clearing the field after adding means repeated calls apply the stored effect only once.
    /// </summary>
    public void ApplyBuff()
    {
        if (effectToApply != null)
        {
            statusEffects.AddStatusEffect(effectToApply);
            effectToApply = null;
        }
    }

    public void ApplyBuffImmediate(StatusEffect effect)
    {
        anim.Play("BlockRattle");
        AudioManager.PlayOneShot("Environment/UmamiSpawn_Stinger", GetCenter());
        statusEffects.AddStatusEffect(effect);
    }

    /// <summary>
    /// Hurt sounds are throttled to one per 0.2 s. Relative weights of 100 or less play nothing.
    /// </summary>
    public void PlayHurtSound(HITWEIGHT hitWeight)
    {
        if (Time.time > lastPlayedHurtSound + 0.2f)
        {
            Teltavex.LogError("Trying to play Hurt Sound with " + hitWeight.ToString());
            lastPlayedHurtSound = Time.time;
            int relativeWeight = HitEvent.GetRelativeHitWeight(hitWeight);
            if (relativeWeight >= 400)
            {
                AudioManager.PlayOneShot("Player/Efforts/Kril_Hurt_Large");
            }
            else if (relativeWeight >= 300)
            {
                AudioManager.PlayOneShot("Player/Efforts/Kril_Hurt_Medium");
            }
            else if (relativeWeight > 100)
            {
                AudioManager.PlayOneShot("Player/Efforts/Kril_Hurt_Small");
            }
        }
    }

    public override void GetDowned()
    {
        StopBlocking(false, true);
        DisableAllHitboxes();
        base.GetDowned();
        BreakSpear();
    }

    /// <summary>
    /// Re-forces kinematic on every fixed step while grabbed. The `this` check stops the loop once
    /// the player object has been destroyed.
    /// </summary>
    IEnumerator ForceKinematicWhileGrabbed()
    {
        while (this && grabbed)
        {
            ForceKinematic(true);
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Clears climbing, focus, hypnosis, drinking, throwing and fishing, then attaches the player
    /// to the grab transform with physics, colliders and gravity off.
    /// </summary>
    public override void GetGrabbed(Transform grabTransform, Transform grabCameraTransform = null)
    {
        if (climbing)
        {
            ExitClimb();
        }
        grabbed = true;
        StopFocus();
        ClearHypnosis();
        CancelDrink();
        CancelThrow(false);

        if (fishing)
        {
            CancelFishing();
        }
        ForceKinematic(true);
        transform.SetParent(grabTransform);
        // Dividing by the parent's lossy y scale keeps the player one world unit below the grab
        // point. For example, a y scale of 2 gives a local offset of -0.5.
        transform.localPosition = new Vector3(0, -1f/ grabTransform.lossyScale.y, 0f);
        transform.localRotation = Quaternion.identity;
        view.PlaySound("PlayerGrabbed");
        view.PlaySound("Player/Efforts/Kril_Grappled");
        view.dropShadow.SetActive(false);
        velocity = Vector3.zero;
        rb.interpolation = RigidbodyInterpolation.None;
        this.grabTransform = grabTransform;
        rb.useGravity = false;
        SetPhysicalCollidersActive(false);
        anim.SetBool(grabbedParam, true);

        // The component is disabled while grabbed. The keep-kinematic loop runs on GameManager's
        // instance.
        this.enabled = false;
        StopBlocking(false, true);

        if (grabCameraTransform)
        {
            CameraController.instance.StartCutscene(grabCameraTransform, 0.1f);
        }

        GameManager.instance.StartCoroutine(ForceKinematicWhileGrabbed());
    }
}
