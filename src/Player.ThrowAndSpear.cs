/*
 * Runs the player's spear throw from aim to result. It charges from alt-attack input, launches the
 * spear at spearTech's current target, flies it along an arc and then resolves the hit as a yank,
 * a grapple, a fishing mini-game or a miss. UpdateThrow is polled and moves through StartThrowAim,
 * TriggerThrow and CancelThrow using the shared flags chargingThrow, throwReady, throwingSpear and
 * finishingThrow. ThrowSpear spawns the spear and starts SpearMoveRoutine, which branches into
 * FishingGameRoutine, RetractSpearRoutine, FishingSpear, SpearStuck or SpearBonk. The spear is
 * tracked through currentSpear, whose setter keeps hasSpear in step.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PelbeLia;
using DG.Tweening;
using FMODUnity;
using NaughtyAttributes;
using Rewired;
using UnityEngine;
using UnityEngine.Animations.Rigging;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;
using static Util;

public partial class Player : Character
{
    /// <summary>
    /// Turns a charged aim into a throw. It clears the charge flags, marks throwingSpear and stamps
    /// lastTriggeredThrow, which UpdateThrow uses for its cooldown and target-refresh checks. It
    /// then swaps the animator from aiming to the Throw trigger, holds the body kinematic and ends
    /// any slow motion started while charging in the air.
    /// </summary>
    private void TriggerThrow()
    {
        chargingThrow = false;
        throwingSpear = true;
        throwReady = false;
        lastTriggeredThrow = Time.time;
        view.anim.SetBool("Aiming", false);
        view.anim.SetTrigger("Throw");
        ForceKinematic(true);
        GameManager.instance.EndSlowMo();
    }

    /// <summary>
    /// Keeps finishingThrow true while the camera leaves aim mode, so UpdateThrow ignores input
    /// during that transition. The exit takes 0.5 after a real throw and 0 otherwise, and only then
    /// are the charge state and spearDestination reset.
    /// </summary>
    private IEnumerator EndThrowRoutine(bool threw)
    {
        finishingThrow = true;
        yield return CameraController.instance.ExitAimCamRoutine(threw ? 0.5f : 0);
        finishingThrow = false;
        chargingThrow = false;
        throwReady = false;
        spearDestination = null;
    }

    /// <summary>
    /// Clears cycleOfDecayLock, which otherwise stops UpdateThrow right after its charge-cancel
    /// check.
    /// </summary>
    public void SetCycleLockFalse() { cycleOfDecayLock = false; }
    private void UpdateThrow()
    {
        // Order of the early exits matters: an active charge is cancelled when input is disabled
        // or canThrow fails, before the lock, finishingThrow, input and interactBlocked returns,
        // so a lock can never strand the player mid-charge.
        if (!CrabFile.current.unlocks[SkillWorldUnlocks.String].unlocked)
            return;
        
        if (chargingThrow)
        {
            if (!inputEnabled || !canThrow)
            {
                CancelThrow(true);
                return;
            }
        }
        if (cycleOfDecayLock)
            return;

        if (finishingThrow)
        {
            return;
        }
        if (!inputEnabled)
            return;

        if (interactBlocked)
        {
            return;
        }
        // Targets refresh only while no spear is out, and not within 0.5 s of the last throw or
        // 0.2 s of the last aim start, so the target picked at release stays fixed through the
        // throw animation.
        if (lastTriggeredThrow + 0.5f < Time.time && lastStartedThrow + 0.2f < Time.time && !hasSpear)
        {
            UpdatePotentialThrowTarget();
        }
        if (!hasSpear)
        {
            if (chargingThrow)
            {
                // Charging in the air slows time to 0.2 and sets anim.speed to 5 so the aim pose
                // still plays promptly; touching ground mid-charge ends the slow motion and puts
                // the animation speed back to 1.
                if (!visuallyGrounded)
                {
                    GameManager.instance.SetSlowMo(0.2f);
                    anim.speed = 5;
                    CameraController.instance.StartVignette();
                }
                else if (GameManager.instance.slowMoActive)
                {
                    GameManager.instance.EndSlowMo();
                    anim.speed = 1;
                }

                if (dodging || attacking || visuallyBlocking || drinking || grabbingItem || climbing)
                {
                    CancelThrow(false);
                    return;
                }

                if (input.AltAttackHeld())
                {
                    // Readiness is measured in unscaled time from lastStartedThrow, so slow motion
                    // does not lengthen the charge: with throwChargeTime 0.3 and a start at 10.0,
                    // the throw is ready once unscaled time passes 10.3.
                    if (!throwReady && Time.unscaledTime - stats.throwChargeTime > lastStartedThrow)
                    {
                        throwReady = true;
                        view.anim.SetBool("ThrowReady", true);
                    }
                }
                else
                {
                    // Releasing the button throws when ready. When not ready, it cancels only
                    // after throwCooldown has passed since lastTriggeredThrow; before that nothing
                    // happens this frame.
                    if (throwReady)
                    {
                        TriggerThrow();
                    }
                    else if (Time.time - stats.throwCooldown > lastTriggeredThrow)
                    {
                        CancelThrow(false);
                    }
                }
            }
            else if (!requireThrowReinput && !depressed && input.AltAttackHeld())
            {
                // Cooldown counts from the later of the last throw and the last finished grapple:
                // a throw at 5, a grapple end at 7 and a cooldown of 1 allow aiming after 8.
                // Aiming is also blocked for 1 s after lastFished.
                float throwTimestamp = Mathf.Max(lastTriggeredThrow, lastFinishedGrapple);
                if (Time.time - stats.throwCooldown > throwTimestamp
                    && !dodging
                    && !attacking
                    && !visuallyBlocking
                    && !drinking
                    && !grabbingItem
                    && !climbing
                    && !respawningFromCliff
                    && lastFished + 1 < Time.time)
                    StartThrowAim();
            }
            else if (requireThrowReinput && !input.AltAttackHeld())
            {
                // requireThrowReinput is cleared only once the button is up, so a press held over
                // from earlier cannot start a new aim.
                requireThrowReinput = false;
            }
        }
    }

    /// <summary>
    /// Same conditions StartThrowAim is gated on in UpdateThrow, plus stunned and retractingSpear;
    /// UpdateThrow cancels a charge as soon as this turns false.
    /// </summary>
    public bool canThrow
    {
        get => !stunned && !dodging && !attacking && !visuallyBlocking && !drinking && !grabbingItem && !climbing && !respawningFromCliff && !retractingSpear;
    }

    [ContextMenu("Debug spearable list")]
    void DebugSpearableList()
    {
        spearTech.DebugSpearableList();
    }

    void UpdatePotentialThrowTarget()
    {
        spearTech.UpdatePotentialSpearTargetable();
    }

    /// <summary>
    /// A ClimbingWallBehavior on the object decides first; otherwise either climbable tag counts,
    /// the no-grapple one included.
    /// </summary>
    public static bool CanClimbOn(GameObject g)
    {
        bool isClimbable = false;
        if (ClimbingWallBehavior.GetBehavior(g))
        {
            return true;
        }

        if (g.CompareTag(climbableTag) ||
            g.CompareTag(climbableNoGrappleTag))
            isClimbable = true;

        return isClimbable;
    }

    /// <summary>
    /// A ClimbingWallBehavior's canBeGrappled overrides tags; otherwise only climbableTag
    /// qualifies, not the no-grapple tag, unless the GrappleAnything god-mode setting is on.
    /// </summary>
    public static bool CanGrappleTo(GameObject g)
    {
        var climbingBehavior = ClimbingWallBehavior.GetBehavior(g);
        if (climbingBehavior)
            return climbingBehavior.canBeGrappled;

        if (g.CompareTag(climbableTag) || DebugSettings.GetGodModeBool(GodModeBool.GrappleAnything))
            return true;

        return false;
    }

    public bool hasSpear { get; private set; } = false;

    /// <summary>
    /// The getter logs a warning but still returns the field, so callers should test hasSpear
    /// first. The setter derives hasSpear from the value, so assigning default clears both
    /// together.
    /// </summary>
    public PlayerSpear currentSpear
    {
        get
        {
            if (!hasSpear)
            {
                Teltavex.LogWarning("Trying to get spear even though we don't have one! Check hasSpear first.");
            }
            return _spear;
        }
        private set
        {
            hasSpear = value != default;
            _spear = value;
        }
    }

    /// <summary>
    /// If hasSpear is false while the field still holds a live spear, it logs an error and falls
    /// through to destroy it anyway. With no spear at all it resets the field and returns.
    /// </summary>
    public void DestroySpear()
    {
        if (!hasSpear)
        {
            if (currentSpear)
            {
                Teltavex.LogError("Something's fishy! hasSpear is false but we still have a valid spear... Destroying.");
            }
            else
            {
                currentSpear = default;
                Teltavex.LogWarning("Can't DestroySpear because we don't have one!");
                return;
            }
        }
        Destroy(_spear.gameObject);
        currentSpear = default;
    }

    public Entity spearedEntity { get; private set; }
    public Vector3? spearDestination { get; private set; }
    /// <summary>
    /// Spawns stats.spear at the hand, which through the setter sets hasSpear. The flight coroutine
    /// runs on GameManager.instance and is passed the raycast hit spearTech last resolved.
    /// </summary>
    public void ThrowSpear()
    {
        GameManager.instance.EndSlowMo();
        anim.speed = 1;
        CameraController.instance.Shake(1);
        PlayerSpear spear = Instantiate(stats.spear, spearHandTransform.position, Quaternion.identity);
        currentSpear = spear;
        spear.player = this;

        GameManager.instance.StartCoroutine(SpearMoveRoutine(spearTech.currentSpearTargetResult.hit));
    }

    /// <summary>
    /// Lowers both the local barbedHooks count and the saved inventory by one, except under the
    /// FreeFishing god-mode setting.
    /// </summary>
    private void SpendBarbedHook()
    {
        if (!DebugSettings.GetGodModeBool(GodModeBool.FreeFishing))
        {
            barbedHooks--;
            CrabFile.current.inventoryData.AdjustAmount("BarbedHook", -1);
        }
    }

    public bool willYank { get; private set; }
    public bool willGrapple { get; private set; }

    /// <summary>
    /// A yank with waveBreakerActive counts as a grapple throw, matching SpearMoveRoutine, which
    /// sends such enemy hits to FishingSpear.
    /// </summary>
    public bool isThrowingGrappleSpear => throwingSpear && !grappling && (willGrapple || (willYank && waveBreakerActive));
    public bool isThrowingYankEnemySpear => throwingSpear && willYank && !waveBreakerActive && spearedEntity is Enemy;

    /// <summary>
    /// The cast relies on isThrowingYankEnemySpear having already required spearedEntity to be an
    /// Enemy.
    /// </summary>
    public bool willFishEnemy => isThrowingYankEnemySpear && ((Enemy)spearedEntity).requireFishingGame;
    public bool canFish => (CrabFile.current.unlocks[SkillTreeUnlocks.Fishing].unlocked || DebugSettings.GetGodModeBool(GodModeBool.FreeFishing)) && hasBarbedHooks;

    /// <summary>
    /// Flies the spear to the hit and resolves the outcome. It picks the destination and speared
    /// entity, fixes willYank and willGrapple, moves the spear each physics step, then branches to
    /// yank, grapple or miss.
    /// </summary>
    IEnumerator SpearMoveRoutine(RaycastHit hit)
    {
        // A temporary anchor at the hit point. It is parented to the struck collider when that
        // collider has a rigidbody, so a grapple or a miss follows a moving surface. Every branch
        // below either destroys it or passes it to FishingSpear.
        GameObject hitPointGO = new GameObject("SpearMovingClimbableTransform");
        hitPointGO.transform.position = hit.point;
        hitPointGO.transform.up = hit.normal;
        if (hit.rigidbody)
            hitPointGO.transform.SetParent(hit.collider.transform, true);
        // Spear stretch is 0.2 times the hit distance clamped to 2..6, and it also divides flight
        // speed: at 20 m it is 4, so t gains 3 per second (about 0.33 s of flight); at 50 m it
        // clamps to 6, giving 0.5 s.
        float maxScale = Mathf.Clamp(hit.distance * 0.2f, 2, 6);
        currentSpear.transform.localScale = new Vector3(1, maxScale, 1);
        Vector3 initPos = currentSpear.transform.position;
        Vector3 destination = initPos + currentSpear.transform.up * stats.maxSpearRange;

        destination = hit.point;

        if (hit.collider)
        {
            // Each entity on the collider is tried in turn. An Enemy or Item ends the loop: with
            // fishing unlocked and hooks left, the destination becomes its spear point and only an
            // Enemy costs a hook. Otherwise the out-of-line sound plays and spearedEntity is
            // cleared, which makes willYank false. Any other entity kind keeps the loop going, so
            // the last one wins.
            if (Entity.TryGetEntityFromCollider(hit.collider, out List<Entity> entities))
            {
                foreach (Entity entity in entities)
                {
                    spearedEntity = entity;
                    if (entity is Enemy || entity is Item)
                    {
                        if (CrabFile.current.unlocks[SkillTreeUnlocks.Fishing].unlocked || DebugSettings.GetGodModeBool(GodModeBool.FreeFishing))
                        {
                            if (hasBarbedHooks)
                            {
                                if (entity is Enemy)
                                {
                                    SpendBarbedHook();
                                }
                                destination = spearedEntity.GetSpearPoint();
                                break;
                            }
                        }
                        AudioManager.PlayOneShot("UI/UI_OOM_Line");
                        spearedEntity = null;
                        break;
                    }

                    destination = spearedEntity.GetSpearPoint();
                }
            }
            else
            {
                spearedEntity = null;
            }
        }
        spearDestination = destination;
        // Aim the spear at the final destination, then restart the interpolation from where the
        // spear now is.
        currentSpear.transform.up = destination - currentSpear.transform.position;
        initPos = currentSpear.transform.position;
        Vector3 prevPos = initPos;
        float t = 0;
        // A yank needs an enemy, shell or item hit type, a speared entity that is still spearable
        // and a raycast within range. A grapple needs the grapple-point hit type, range and
        // CanGrappleTo on the struck object.
        willYank = ((spearTech.currentSpearHitType == SpearTech.SPEARHITTYPE.ENEMY ||
                    spearTech.currentSpearHitType == SpearTech.SPEARHITTYPE.SHELL ||
                    spearTech.currentSpearHitType == SpearTech.SPEARHITTYPE.ITEM) &&
                    spearedEntity && spearedEntity.currentlySpearable &&
                    spearTech.throwRaycastWithinDistance);
        willGrapple = (spearTech.currentSpearHitType == SpearTech.SPEARHITTYPE.GRAPPLEPOINT && spearTech.throwRaycastWithinDistance && hit.collider && CanGrappleTo(hit.collider.gameObject));
        // Apply special grapple velocity once willYank and yank are determined
        WaitForFixedUpdate wait = new WaitForFixedUpdate();
        // Runs each physics step until the spear is within 1 unit, is gone, or BreakSpear clears
        // throwingSpear. Vector3.Lerp clamps t at 1, so the spear still reaches the target after t
        // passes 1.
        while (hasSpear && throwingSpear && Vector3.Distance(currentSpear.transform.position, destination) > 1)
        {
            // Yank and grapple throws freeze the player with zero velocity for the whole flight; a
            // plain throw leaves physics running.
            if(willYank || willGrapple)
            {
                velocity = Vector3.zero;
                ForceKinematic(true);
            }
            else
            {
                ForceKinematic(false);
            }

            // The target is re-read every step, so a moving entity, or the anchor riding a
            // rigidbody, is followed in flight.
            if (spearedEntity)
            {
                destination = spearedEntity.GetSpearPoint();
            }
            else
            {
                destination = hitPointGO.transform.position;
            }
            // Adds a sine arc peaking at t = 0.5 with height 2.5% of the flight distance (0.5 m
            // for 20 m), and points the spear along its per-step motion.
            currentSpear.transform.position = Vector3.Lerp(initPos, destination, t) + Vector3.up * Mathf.Sin(t * Mathf.PI) * Vector3.Distance(initPos, destination) * 0.025f;
            currentSpear.transform.up = currentSpear.transform.position - prevPos;
            prevPos = currentSpear.transform.position;
            t += Time.fixedDeltaTime * 12 / maxScale;
            yield return wait;
        }

        // A throw cleared mid-flight while the spear object still exists is broken and cancelled;
        // with no spear left, the routine stops after clearing spearDestination.
        if (!throwingSpear && currentSpear)
        {
            BreakSpear();
            CancelThrow(false);
        }
        ForceKinematic(false);
        if (!hasSpear)
        {
            spearDestination = null;
            yield break;
        }
        if (spearedEntity)
        {
            destination = spearedEntity.GetSpearPoint();
        }
        // Seats the spear 1.5 units back along its own axis from the destination, restores its
        // scale and stops its rotator.
        currentSpear.transform.position = destination - currentSpear.transform.up * 1.5f;
        currentSpear.transform.localScale = Vector3.one;
        currentSpear.rotator.enabled = false;

        // Being grabbed or stunned at arrival cancels the throw before any outcome runs.
        if (grabbed || stunned)
        {
            CancelThrow(false);
            yield break;
        }
        // Yank impact: enemy hits pass 0.2 rather than 0.1 as the second SlowMo argument. The
        // spear is parented to the entity's spearPoint, or its transform when none is set, so it
        // rides along.
        if (willYank)
        {
            AudioManager.PlayOneShot("PlayerFishing_Impact");
            ParticleManager.instance.SpawnSpearHit(spearedEntity.GetSpearPoint());
            if (spearTech.currentSpearHitType == SpearTech.SPEARHITTYPE.ENEMY)
            {
                GameManager.instance.SlowMo(0.1f, 0.2f);
            }
            else
            {
                GameManager.instance.SlowMo(0.1f, 0.1f);
            }
            CameraController.instance.Shake(3);

            currentSpear.trail.SetActive(false);

            currentSpear.transform.SetParent(spearedEntity.spearPoint ? spearedEntity.spearPoint : spearedEntity.transform, true);
            // Shells and items drop the anchor and show the item's renderer. Entities needing the
            // fishing game go through it only when canFish holds, which spends a hook; if canFish
            // is false nothing further runs here. All others are pulled in by RetractSpearRoutine.
            if (spearTech.currentSpearHitType == SpearTech.SPEARHITTYPE.SHELL || spearTech.currentSpearHitType == SpearTech.SPEARHITTYPE.ITEM)
            {
                Destroy(hitPointGO);
                if (spearedEntity is Item item)
                {
                    MeshRenderer lockedShellIndicatorRenderer = item.itemMR;
                    if (lockedShellIndicatorRenderer)
                    {
                        lockedShellIndicatorRenderer.enabled = true;
                    }
                }
                if (spearedEntity is InteractableEntity ie && ie.requireFishingGame)
                {
                    if (canFish)
                    {
                        SpendBarbedHook();
                        yield return FishingGameRoutine(ie);
                    }
                }
                else
                {
                    yield return RetractSpearRoutine(spearedEntity);
                }
                yield break;
            }
            // Enemies are stunned first; with waveBreakerActive the anchor and hit go to
            // FishingSpear, otherwise the anchor is destroyed and the fishing game runs.
            if (spearedEntity is Enemy enemy)
            {
                currentSpear.transform.position = enemy.GetSpearPoint();
                enemy.GetStunnedFromFishing();
                if (waveBreakerActive)
                {
                    yield return FishingSpear(enemy, null, hitPointGO, hit);
                }
                else
                {
                    Destroy(hitPointGO);
                    yield return FishingGameRoutine(enemy);
                    yield break;
                }
            }
        }
        else if (willGrapple)
        {
            // On a rigidbody surface the spear is parented to the anchor and the player to the
            // body, so both move with the surface during the grapple.
            destination = hitPointGO.transform.position;

            if (hit.rigidbody != null)
            {
                currentSpear.transform.SetParent(hitPointGO.transform);
                SetParent(hit.rigidbody.transform);
            }
            currentSpear.trail.SetActive(false);
            AudioManager.PlayOneShot("PlayerFishing_Impact");
            ParticleManager.instance.SpawnSpearHit(currentSpear.transform.position);
            AudioManager.PlayOneShot("Player/PlayerGrapple_Success");
            CameraController.instance.Shake(2);

            // For Hail Pass Explainer, the grapple point entities handle the grapple routine
            if (spearedEntity)
            {
                // The as-cast yields null when the entity is not a GrapplePointEntity, so
                // FishingSpear then gets the same arguments as the no-entity path.
                GrapplePointEntity grapplePE = spearedEntity as GrapplePointEntity;
                yield return FishingSpear(null, grapplePE, hitPointGO, hit);
            }
            else
            {
                yield return FishingSpear(null, null, hitPointGO, hit);
            }


            yield break;
        }
        else
        {
            // Miss: the anchor is destroyed and the throw cancelled. A real collider leaves the
            // spear stuck, while hitting nothing sends it tumbling away with SpearBonk.
            Destroy(hitPointGO);
            CancelThrow(false);
            anim.SetTrigger("ThrowMiss");
            if (hit.collider && hasSpear)
            {
                AudioManager.PlayOneShot("PlayerImpact",hit.point);
                ParticleManager.instance.SpawnSpearWhiff(destination);
                SpearStuck();
            }
            else
            {
                SpearBonk();
            }
            yield break;
        }
    }

    /// <summary>
    /// Leaves the spear where it is for 1 s but clears currentSpear at once, so hasSpear is false
    /// while the object lingers.
    /// </summary>
    void SpearStuck()
    {
        if (hasSpear)
        {
            spearTether.enabled = false;
            Destroy(currentSpear.gameObject, 1);
            currentSpear = null;
        }
    }

    /// <summary>
    /// Gives the spear its own rigidbody, a 5000 push along its axis, drag 2 and an active collider
    /// so it falls away, then destroys it after 1 s; ownership clears immediately.
    /// </summary>
    void SpearBonk()
    {
        if (hasSpear)
        {
            spearTether.enabled = false;
            Rigidbody newRB = currentSpear.gameObject.AddComponent<Rigidbody>();
            newRB.AddForce(5000 * currentSpear.transform.up);
            newRB.drag = 2;
            currentSpear.coll.enabled = true;
            Destroy(currentSpear.gameObject, 1);
            currentSpear = null;
        }
    }

    bool CanTargetWithSpear(Entity target)
    {
        if (target is Enemy enemy)
        {
            return false;
        }
        return false;
    }

    public bool fishing => GUIManager.instance.fishingUI.fishingInProgress;
    public bool pulling { get; private set; } = false;
    /// <summary>
    /// With no speared entity it only removes the spear. initDistance keeps the starting separation
    /// for the pull below.
    /// </summary>
    IEnumerator FishingGameRoutine(InteractableEntity fishedEntity)
    {
        spearDestination = null;
        if (spearedEntity == null)
        {
            if (hasSpear)
                DestroySpear();
            yield break;
        }
        float initDistance = Vector3.Distance(transform.position, spearedEntity.transform.position);

        spearTether.enabled = true;
        CancelWalkVelocity();

        Enemy enemy = null;
        if (fishedEntity is Enemy ie)
        {
            enemy = ie;
            SetFocus(enemy);
        }
        // The UI game coroutine runs on this player while the loop here polls fishingInProgress
        // each frame; hooked flags on an enemy are set for the game and cleared after.
        if (fishedEntity.requireFishingGame)
        {
            StartCoroutine(GUIManager.instance.fishingUI.FishingGameRoutine(fishedEntity));
            anim.SetBool("Pulling", true);
            // hack for spawner
            if (enemy)
            {
                spearedEntity.view.anim.SetBool("Hooked", true);
                enemy.hooked = true;
                if (enemy.stats.lookAtPlayerWhenFished)
                    enemy.SetLook(Util.ZeroY(transform.position - enemy.transform.position));
            }

            while (GUIManager.instance.fishingUI.fishingInProgress)
            {
                Shader.SetGlobalFloat("TetherWiggle", Mathf.Lerp(Shader.GetGlobalFloat("TetherWiggle"), pulling ? 0 : 0, Time.deltaTime * 10));

                yankingParticle.gameObject.SetActive(pulling);

                // Targets a point initDistance from the entity on the player's side, at the
                // player's height, and impulses toward it unless FacingCliff: starting 8 away and
                // drifting to 6, the player is pushed back out to 8.
                Vector3 fishDir = transform.position - spearedEntity.transform.position;
                Vector3 normalizedBackup = fishDir.normalized * initDistance;
                normalizedBackup = Util.SetY(transform.position.y, spearedEntity.transform.position + normalizedBackup);
                fishDir = normalizedBackup - transform.position;
                Vector3 fishDirNormalized = fishDir.normalized;
                if (!FacingCliff(fishDirNormalized, 6, 6, false, 5))
                {
                    rb.AddForce(fishDirNormalized * Time.deltaTime * 20, ForceMode.Impulse);
                }
                // Refreshed every frame of the game, which keeps StartThrowAim blocked until 1 s
                // after fishing ends.
                lastFished = Time.time;
                yield return null;
            }
            yankingParticle.gameObject.SetActive(false);
            anim.SetBool("Pulling", false);
            if (enemy)
            {
                spearedEntity.view.anim.SetBool("Hooked", false);
                enemy.hooked = false;
            }

        }
        else
        {
            // Entities without the game are marked successful so the retract branch below runs.
            GUIManager.instance.fishingUI.state = FishingUI.STATE.Success;
        }
        // Success retracts the spear. Otherwise the tether breaks and the spear object is
        // destroyed; only an outright failure, not a cancel, adds a heavy hit pushing 20 backward,
        // or 40 forward when inkertonPull is set.
        if (GUIManager.instance.fishingUI.succeeded)
        {
            yield return RetractSpearRoutine(spearedEntity);
        }
        else
        {
            ForceKinematic(false);
            AudioManager.PlayOneShot("PlayerFishing_Fail");
            spearTether.enabled = false;
            spearTetherBreak.Play();
            CameraController.instance.Shake(3);

            if (currentSpear)
                Destroy(currentSpear.gameObject);

            // if the player failed the fishing mini-game (not cancelled), then apply player damage
            if (GUIManager.instance.fishingUI.failed)
            {
                var dir = -view.transform.forward * 20;
                if (GUIManager.instance.fishingUI.inkertonPull)
                {
                    dir = view.transform.forward * 40;
                }
                RegisterHitEvent(new HitEvent(this, null, 0, dir, GetCenter(), HITWEIGHT.Heavy, HitEvent.DAMAGETYPE.MELEE, null, null));
            }


            CancelThrow(false);
            SetFocus(null);
        }
    }

    /// <summary>
    /// Ends slow motion and the yank particles, and closes the game through FinishGame(true), the
    /// same call BreakSpear makes.
    /// </summary>
    void CancelFishing()
    {
        GameManager.instance.EndSlowMo();
        yankingParticle.gameObject.SetActive(false);
        GUIManager.instance.fishingUI.FinishGame(true);
    }

    /// <summary>
    /// Stretches the tether along start to end; y scale is distance / 20, so a 10 m tether gets
    /// 0.5.
    /// </summary>
    void SetTetherPositions(Vector3 start, Vector3 end)
    {
        spearTether.transform.position = start;
        spearTether.transform.up = (end - start).normalized;
        spearTether.transform.localScale = new Vector3(1, Vector3.Distance(end, start) / 20, 1); //meters
    }

    public bool grappling { get; private set; } = false;

    [System.Obsolete("Is this property used anywhere?")]
    public bool movingViaGrapple { get; private set; } = false;
    public float lastFinishedGrapple { get; private set; } = 0;

    private void WaveBreakerHit()
    {
        GameManager.instance.SlowMo(0.2f, 0.5f);
        CameraController.instance.Shake(5);
    }

    /// <summary>
    /// Acts as a toggle: calling it while climbing exits the climb. On entry it faces the wall,
    /// orients the constraint and detector from the normal, resets exitClimbFrames and stops
    /// gliding. Parenting to the rigidbody lets the player climb moving objects.
    /// </summary>
    void EnterClimb(Vector3 normal, Rigidbody rb, Vector3 point)
    {
        if (!climbing)
        {
            jumpingFromSludge = false;

            lastEnteredClimb = Time.time;
            climbSurfaceNormal = normal;
            SnapLook(Util.ZeroY(-climbSurfaceNormal));
            climbConstraint.transform.rotation = Quaternion.LookRotation(climbSurfaceNormal, Vector3.up);
            climbDetector.transform.rotation = Quaternion.LookRotation(-climbSurfaceNormal, Vector3.up);
            exitClimbFrames = 0;
            climbing = true;
            climbSurfacePos = point;
            lastJumped = Time.time;
            if (rb != null)
            {
                SetParent(rb.transform);
            }
            StopGlide(true);
            ClimbStartedEffects();
        }
        else
            ExitClimb();
    }


    bool spearActive => spearTether.enabled;
    public bool retractingSpear { get; private set; } = false;

    /// <summary>
    /// Releases the kinematic hold left after a retract finishes; the flag is raised when
    /// RetractSpearRoutine starts and dropped here.
    /// </summary>
    void UpdateRetractingSpearFailsafeActive()
    {
        if (retractingSpearFailsafeActive && !retractingSpear && rb.isKinematic)
        {
            ForceKinematic(false);
            retractingSpearFailsafeActive = false;
        }
    }

    /// <summary>
    /// Pulls the spear home in phases: 0.25 s pinned to the entity, the GrabSpear animation and
    /// fished event, 0.6 s more, then a 200 units/s flight to the centre captured at the start. It
    /// counts as an attack and opens action buffering.
    /// </summary>
    public IEnumerator RetractSpearRoutine(Entity e)
    {
        spearDestination = null;
        retractingSpear = true;
        retractingSpearFailsafeActive = true;
        Vector3 destination = GetCenter();
        spearTether.enabled = true;
        attacking = true;
        if (!visuallyGrounded)
        {
            CancelVerticalVelocity();
            ForceKinematic(true);
        }
        if (hasSpear && spearedEntity)
            SnapLook(Util.ZeroY(spearedEntity.transform.position - transform.position));

        canBufferAction = true;

        float t = 0;
        while (t < 0.25f)
        {
            t += Time.deltaTime;
            yield return null;
            if (hasSpear && spearedEntity)
            {
                currentSpear.transform.position = spearedEntity.GetSpearPoint();
            }
        }
        if (e is Enemy enemy)
        {
            anim.Play("GrabSpear");
        }
        else
        {
            anim.Play("GrabSpear");
        }

        GameManager.events.TriggerEntityFished(e);

        t = 0;
        while (t < 0.6f)
        {
            t += Time.deltaTime;
            yield return null;
            if (hasSpear && spearedEntity)
            {
                currentSpear.transform.position = spearedEntity.GetSpearPoint();
            }
        }

        if (hasSpear)
        {
            currentSpear.transform.SetParent(null);
            float speed = 200;
            // Stops two steps short: with a fixedDeltaTime of 0.02 each step moves 4, so the loop
            // ends within 8 units of the captured centre.
            while (Vector3.Distance(currentSpear.transform.position, destination) > speed * Time.fixedDeltaTime * 2)
            {
                lookVector = Util.ZeroY(!e ? currentSpear.transform.position - transform.position : e.transform.position - transform.position);
                currentSpear.transform.position = Vector3.MoveTowards(currentSpear.transform.position, destination, speed * Time.fixedDeltaTime);
                yield return new WaitForFixedUpdate();
            }
            DestroySpear();
        }


        spearTether.enabled = false;
        CancelThrow(false);
        ForceKinematic(false);
        // Cancel windows open just long enough for TryRunBufferedAction to run a buffered input,
        // then all windows close again.
        canAttackCancel = true;
        canNonAttackCancel = true;
        TryRunBufferedAction();
        if (attacking)
        {
            attacking = false;
        }
        canAttackCancel = false;
        canNonAttackCancel = false;
        canBufferAction = false;
        retractingSpear = false;
    }
    /// <summary>
    /// Flat unit direction to the target with y forced to 2, not renormalised: a target 3 m east
    /// gives (1, 2, 0).
    /// </summary>
    public Vector3 GetKnockbackVector(Vector3 target)
    {
        Vector3 attackVector = Vector3.zero;
        float lift = 2;
        attackVector = target - transform.position;
        attackVector = Util.ZeroY(attackVector);
        attackVector = attackVector.normalized;
        attackVector.y = lift;
        return attackVector;
    }

    /// <summary>
    /// Shell is tested first, so a Shell takes YankShellRoutine even if it also matches a later
    /// type. Each routine runs on the speared entity itself.
    /// </summary>
    public void YankSpear()
    {
        if (spearedEntity)
        {
            if (spearedEntity is Shell)
            {
                spearedEntity.StartCoroutine(YankShellRoutine(spearedEntity as Shell));
            }
            else if (spearedEntity is Enemy)
            {
                spearedEntity.StartCoroutine((spearedEntity as Enemy).GetSpearYankedRoutine(this));
            }
            else if (spearedEntity is InteractableEntity)
            {
                spearedEntity.StartCoroutine(YankItemRoutine(spearedEntity as InteractableEntity));
            }
        }
    }

    private void DeleteSpear()
    {
        if (hasSpear)
        {
            spearTether.enabled = false;
            DestroySpear();
        }
    }

    /// <summary>
    /// Clearing throwingSpear ends SpearMoveRoutine's flight loop; a running fishing game is closed
    /// as well.
    /// </summary>
    public void BreakSpear()
    {
        if (currentSpear)
        {
            spearTether.enabled = false;
            spearTetherBreak.Play();

            throwingSpear = false;
            SnapLook(Util.ZeroY(currentSpear.transform.position - transform.position));
            DeleteSpear();
        }
        if (GUIManager.instance.fishingUI.fishingInProgress)
        {
            GUIManager.instance.fishingUI.FinishGame(true);
        }
    }

    /// <summary>
    /// Tweens the item to the centre captured at the start over 0.5 s with OutCubic, holding its
    /// rigidbody kinematic. Movement is locked unless a shell is equipped, and the item is used as
    /// soon as it is within 2 units or the tween stops.
    /// </summary>
    IEnumerator YankItemRoutine(InteractableEntity entity)
    {
        Vector3 destination = GetCenter();
        if (entity.rb)
            entity.rb.isKinematic = true;
        var tween = DOTween.To(() => entity.transform.position, x => entity.transform.position = x, destination, 0.5f);
        tween.SetEase(Ease.OutCubic);
        if (!HasEquippedShell)
        {
            LockMovement(true, true);
        }
        while (tween.IsPlaying())
        {
            if (Vector3.Distance(entity.transform.position, destination) < 2)
            {
                LockMovement(false);
                entity.Interact();
                yield break;
            }
            yield return null;
        }
        LockMovement(false);
        entity.Interact();
    }
}
