/*
 * Runs a boss crab built on Crab that layers animator blending, a held weapon ringed with shells,
 * blocking with random parries, teleports and phase-two projectile attacks. Each entity update
 * eases run, strafe and local-velocity values into the animator. The late update tilts a pivot
 * from smoothed acceleration, but only after a physics step has run. Incoming hits pass through
 * ProcessHitEvent, which may parry player hits while blocking or teleport away when idle, and
 * otherwise falls back to the base handling. In phase two, death drops the held whorl and plays a
 * death animation instead of running the base death.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;
using PelbeLia;
using DG.Tweening;
using UnityEngine.Rendering.PostProcessing;


/// <summary>
/// Main enemy script for Firth, rival of the player.
/// <para>Summons <c>TrashWeapon</c> to attack the player.</para>
/// <para>When blocking, has a chance to parry player attacks.</para>
/// </summary>

public class Firth : Crab
{
    #region PROCEDURALS
    /// <summary>
    /// Animator parameter names that UpdateEntity writes each frame.
    /// </summary>
    const string runningParam = "Running";
    const string crabnessParam = "Crabness";
    const string inputxParam = "InputX";
    const string inputyParam = "InputY";
    #endregion

    /// <summary>
    /// Smoothed run blend value that eases toward its target instead of jumping.
    /// </summary>
    float runnin = 0;
    public float runParameter = 10f;

    [BoxGroup("Firth")] public GameObject phaseChangeExplosion;
    [BoxGroup("Firth")] public AIState strafeState;
    [BoxGroup("Firth")] public AIState tauntState;

    [BoxGroup("Firth")] public GameObject trashWeapon;
    [BoxGroup("Firth")] public GameObject[] trashWeaponHitboxes;

    #region PHASETWOBOILERPLATE
    [BoxGroup("Firth Phase 2")] public bool isPhase2;
    [BoxGroup("Firth Phase 2")] public Transform tentacleLayerController;
    [BoxGroup("Firth Phase 2")] public ProjectileEntity waterTornado;
    [BoxGroup("Firth Phase 2")] public float waterTornadoSpeed = 1f;
    [BoxGroup("Firth Phase 2")] public float tornadoArenaRadius = 100f;

    [BoxGroup("PerfectWhorl")] public Shell perfectWhorl;

    [BoxGroup("Shell Spawning")] public int maxShellsToSpawn = 5;
    [BoxGroup("Shell Spawning")] public float shellForce = 1200f;
    [BoxGroup("Shell Spawning")] public Shell[] randomShells;
    [BoxGroup("Shell Spawning")] public Transform[] shellSpots;
    public List<Shell> spawnedShells = new List<Shell>();
    public List<Shell> activeShells = new List<Shell>();

    public static Firth phase2Instance;

    /// <summary>
    /// Spearable only when the base rules allow it and teltavex is set.
    /// </summary>
    public override bool currentlySpearable => base.currentlySpearable && teltavex;
    #endregion

    float forwardVel;
    Vector3 prevLookVector;
    float crabness;

    #region PROCEDURALTILT
    [BoxGroup("Procedurals")] public float leanAmount = 10f;
    [BoxGroup("Procedurals")] public float attackingLeanAmount = 10f;
    [BoxGroup("Procedurals")] public bool proceduralTilt = false;
    [BoxGroup("Procedurals")] Vector3 lerpedAcceleration;
    [BoxGroup("Procedurals")] Vector3 acceleration;
    [BoxGroup("Procedurals")] public Transform fakePivotTransform;
    [BoxGroup("Procedurals")] public Transform pivotTransform;
    /// <summary>
    /// Set in PhysicsUpdate and cleared in UpdateEntityLate, so the tilt is computed at most once
    /// per physics step against previousVelocity.
    /// </summary>
    bool fixedUpdatePassed;
    float actualLeanAmount;
    #endregion

    float tentacleWeight = 0;

    #region BLOCKINGPARAMETERS
    const string blockString = "Blocking";
    const string blockFloatString = "BlockBlend";
    const string nakedString = "Naked";
    bool _blocking = false;
    [BoxGroup("Firth")] public float parryTime = 1f;
    [BoxGroup("Firth")] public float parryKnockback = 30;
    [BoxGroup("Firth")] public float triggerDamage = 50;
    [BoxGroup("Firth")] public Hurtbox blockingShieldBox;
    [BoxGroup("Firth")] public float knockback = 10;
    [BoxGroup("Firth")] public float randomParryChance = 0.2f;
    [BoxGroup("Firth")] public float cantParryWindow = 1f;
    [BoxGroup("Firth")] public float parryDamage = 100;
    [BoxGroup("Firth")] public float noShellSpeedMultiplier = 0.67f;

    [BoxGroup("Firth Adaptations")] public Transform offhandTransform;
    [BoxGroup("Firth Adaptations")] public StandEntity firthRoyalWave;

    /// <summary>
    /// The setter only stores the flag; UpdateBlocking reads it on every view update to drive the
    /// animator and the shield hurtbox.
    /// </summary>
    public bool blocking
    {
        get
        {
            return _blocking;
        }
        set
        {
            bool lastValue = _blocking;
            _blocking = value;
        }
    }
    /// <summary>
    /// Time the latest block began; cantParryWindowActive measures from it.
    /// </summary>
    protected float cantParryWindowTimer;
    /// <summary>
    /// Time of the latest shell exit; parryActive measures from it.
    /// </summary>
    float lastParriedPlayer;
    protected float blockFloat;
    #endregion

    [BoxGroup("Firth")] public ShellSounds perfectWhorlSounds;

    protected override void Awake()
    {
        base.Awake();

        // Seeds the previous look so the first per-frame comparison starts from the real facing.
        prevLookVector = lookVector;

        #region TRASHWEAPON
        // The weapon starts hidden, so trashWeaponActive reports false until SummonTrashWeapon
        // runs.
        trashWeapon.gameObject.SetActive(false);
        #endregion

        #region PERFECTWHORL
        // The whorl is held kinematic and non-interactive until DropPerfectWhorl frees it.
        perfectWhorl.rb.isKinematic = true;
        perfectWhorl.blockInteraction = true;
        perfectWhorl.SetPhysicalCollidersActive(false);
        #endregion

        #region PHASETWO
        // FirthArena.Awake also assigns phase2Instance, so whichever Awake runs last decides the
        // value.
        if (isPhase2)
        {
            phase2Instance = this;
        }
        #endregion

        // Phase one keeps the body kinematic; the teleport-near-player methods turn physics back
        // on before moving.
        if (!isPhase2)
        {
            rb.isKinematic = true;
        }
    }

    protected override void OnEnable()
    {
        #region PHASETWO
        // Re-sent on every enable so the animator matches the current phase.
        view.anim.SetFloat("Phase2", isPhase2 ? 1 : 0);
        #endregion

        // Paired with the unsubscribe in OnDisable so a disabled Firth does not react to dialogue.
        GameManager.events.OnDialogueAdvanced += CheckTaunt;

        base.OnEnable();
    }

    protected override void OnDisable()
    {
        GameManager.events.OnDialogueAdvanced -= CheckTaunt;

        base.OnDisable();
    }

    #region OVERRIDEMETHODS
    /// <summary>
    /// The taunt fires only when dialogue advances while the AI is in tauntState.
    /// </summary>
    private void CheckTaunt()
    {
        if (currentAIState == tauntState)
        {
            view.anim.SetTrigger("Taunt");
            PelbeLia.Teltavex.LogError("Taunt!!");
        }
    }

    protected override void UpdateEntity()
    {
        base.UpdateEntity();

        if (Time.deltaTime > 0)
        {
            float lookVectorChangeSpeed = Vector3.Angle(prevLookVector, lookVector) * 1000 / Time.deltaTime;
        }

        #region INPUTPARAMETERFORRUNNING
        forwardVel = rb.velocity.magnitude;
        prevLookVector = lookVector;

        // forwardVel is a magnitude, so it is never negative, and Mathf.Sign returns 1 at zero.
        // With runParameter 10, a speed of 6 targets (6-1)/10 = 0.5, while standing still targets
        // -0.1. The value is clamped to [-1,1] and eased at a rate of deltaTime*8.
        runnin = Mathf.Lerp(runnin, Mathf.Clamp((forwardVel - Mathf.Sign(forwardVel)) / runParameter,-1f,1f), Time.deltaTime * 8f);
        view.anim.SetFloat(runningParam, runnin);
        #endregion

        #region CRABMODELERP
        // Eases toward 1 while strafing and toward 0 otherwise.
        crabness = Mathf.Lerp( crabness, (currentAIState == strafeState) ? 1 : 0, Time.deltaTime * 5f);
        view.anim.SetFloat(crabnessParam, crabness);
        #endregion

        #region ANIMATORPARAMETERSTOBLENDBETWEENFORWARDANDDIAGONALMOVEMENT
        // In local space, x is sideways speed and z is forward speed, which feed the movement
        // blend.
        Vector3 localVel = transform.InverseTransformVector(rb.velocity);

        view.anim.SetFloat(inputxParam, localVel.x);
        view.anim.SetFloat(inputyParam, localVel.z);
        #endregion


    }

    protected override void PhysicsUpdate()
    {
        // Lets UpdateEntityLate know that a fresh physics velocity exists.
        fixedUpdatePassed = true;

        base.PhysicsUpdate();
    }

    protected override void UpdateEntityLate()
    {
        base.UpdateEntityLate();

        if (fixedUpdatePassed && proceduralTilt)
        {
            fixedUpdatePassed = false;

            #region PHYSICS
            if (Time.deltaTime > 0)
            {
                // Per-frame acceleration measured against the base class's previousVelocity.
                acceleration = (rb.velocity - previousVelocity) / Time.deltaTime;
            }

            float accelSpeed = 10;
            lerpedAcceleration = Util.FollowLerp(lerpedAcceleration, acceleration, accelSpeed);
            #endregion

            #region FINALCALCULATIONS
            // Scaled by 0.02 and clamped to length 1, so 30 m/s² gives 0.6 and 100 m/s² caps at 1.
            // It is then taken into view space, so x is sideways acceleration.
            Vector3 lerpedAccelerationLocal = view.transform.InverseTransformDirection(Vector3.ClampMagnitude((lerpedAcceleration * 0.02f), 1f));

            // Lean eases toward attackingLeanAmount while attacking or strafing, and toward
            // leanAmount otherwise.
            actualLeanAmount = Mathf.Lerp(actualLeanAmount, attacking || currentAIState == strafeState ? attackingLeanAmount : leanAmount, Time.deltaTime * 5f);

            // LookRotation(forward, up) is the identity, so this is a pure z roll: sideways
            // acceleration × lean × a speed factor that reaches full at 10 m/s. For example, 0.5 ×
            // 10 × Clamp01(5 × 0.1) = 2.5 degrees.
            Vector3 localRotEuler = Quaternion.LookRotation(Vector3.forward, Vector3.up) * new Vector3(0, 0, lerpedAccelerationLocal.x)
                * actualLeanAmount * Mathf.Clamp01(forwardVel * 0.1f);

            // A NaN roll is replaced with zero so the pivot rotation stays valid.
            if (Util.CheckNaNVector3(localRotEuler))
            {
                localRotEuler = Vector3.zero;
                PelbeLia.Teltavex.LogError("NaN detected and caught! - Sam");
            }


            // Eases the pivot toward the target roll rather than snapping to it.
            fakePivotTransform.localRotation = Quaternion.Lerp(fakePivotTransform.localRotation, Quaternion.Euler(localRotEuler), Time.deltaTime * 10f);
            #endregion
        }

        #region EXIT ANIMATIONLAYERFORSPRAAI
        if (isPhase2)
        {
            // Animator layer 5 fades to 0 while the tentacle controller object is active and to 1
            // while it is inactive.
            tentacleWeight = Mathf.Lerp(tentacleWeight, tentacleLayerController.gameObject.activeSelf ? 0 : 1, Time.deltaTime * 5);
            view.anim.SetLayerWeight(5, tentacleWeight);
        }
        
        #endregion

        #region PUPPETANIMATIONLAYERFORHOLDINGPUPPET
        // Layer 2 is forced to 0 while the weapon is hidden. Otherwise it fades to 0 when
        // attacking or blocking and to 1 when neither, at a rate of fixedDeltaTime*5.
        view.anim.SetLayerWeight(2, trashWeaponActive ? Mathf.Lerp(view.anim.GetLayerWeight(2), attacking || blocking  ? 0 : 1, Time.fixedDeltaTime * 5f) : 0);
        #endregion
    }

    #endregion

    #region TRASHWEAPON
    public bool trashWeaponActive { get { return trashWeapon.gameObject.activeSelf; } }

    /// <summary>
    /// Shows the weapon and each hitbox, then fills the shell spots.
    /// </summary>
    public void SummonTrashWeapon()
    {
        trashWeapon.gameObject.SetActive(true);
        for(int i = 0; i < trashWeaponHitboxes.Length; i++)
        {
            trashWeaponHitboxes[i].gameObject.SetActive(true);
        }
        SpawnShells();
    }

    private void SpawnShells()
    {
        // Destroyed shells compare equal to null in Unity, so removing them makes Count reflect
        // the shells still alive.
        activeShells.RemoveAll(item => item == null);
        for (int i = 0; i < shellSpots.Length; i++)
        {
            // Each spot adds one shell until the live count reaches 5. With 3 alive and 4 spots,
            // two shells are added. Flung shells stay in activeShells until they are destroyed.
            if(activeShells.Count < 5)
            {
                // A random prefab is parented to the spot and reset to its local origin, kinematic
                // and non-interactive.
                Shell newShell = Instantiate(randomShells[Random.Range(0, randomShells.Length)], shellSpots[i].transform);
                newShell.transform.localPosition = Vector3.zero;
                newShell.transform.localRotation = Quaternion.identity;
                newShell.rb.isKinematic = true;
                newShell.blockInteraction = true;
                spawnedShells.Add(newShell);
                activeShells.Add(newShell);
            }
        }
    }

    private void ExplodeShells()
    {
        // Drains spawnedShells from the front, detaching each shell and enabling its physics and
        // interaction.
        while (spawnedShells.Count > 0)
        {
            Shell spawnedShell = spawnedShells[0];
            spawnedShells.RemoveAt(0);
            spawnedShell.blockInteraction = false;
            spawnedShell.transform.SetParent(null);
            spawnedShell.transform.localScale = Vector3.one;
            spawnedShell.rb.isKinematic = false;
            // Push direction is twice up, plus a random unit vector, plus the unit direction from
            // the weapon toward Firth. The sum is not normalized, so the strength varies from
            // shell to shell.
            spawnedShell.rb.AddForce(shellForce * ((Vector3.up * 2) + UnityEngine.Random.onUnitSphere + (transform.position - trashWeapon.transform.position).normalized));
        }
    }

    public void DestroyTrashWeapon()
    {
        // The activeSelf guard lets DropPerfectWhorl and other callers call this when the weapon
        // is already hidden without flinging shells again.
        if (trashWeapon.gameObject.activeSelf)
        {
            ExplodeShells();
            trashWeapon.gameObject.SetActive(false);
            for (int i = 0; i < trashWeaponHitboxes.Length; i++)
            {
                trashWeaponHitboxes[i].gameObject.SetActive(false);
            }
        }
    }
    #endregion

    #region DEATH
    public override void Die(HitEvent killEvent)
    {
        // Phase two takes the whorl-drop path and skips both base.Die and Deactivate.
        if (isPhase2)
        {
            DropPerfectWhorl(killEvent);
            return;
        }
        base.Die(killEvent);
        // In phase one the object is disabled 1.5 seconds after the base death, through a
        // string-named Invoke.
        Invoke("Deactivate", 1.5f);
    }

    void Deactivate()
    {
        gameObject.SetActive(false);
    }

    public void KrilPicksUpWhorl()
    {
        bossScript.SaveProgress();
    }

    private void DropPerfectWhorl(HitEvent killEvent)
    {
        // Turns to face the killer when the hit has a source.
        if (killEvent.source)
        {
            SetLook(VectorToEntity(killEvent.source));
        }
        // Applies 10000 poise damage with the force flag set.
        TryTakePoiseDamage(10000f, true);
        HideOnDeath();

        // Detaches the whorl and turns on its physics, colliders and interaction so it can fall
        // and be picked up.
        perfectWhorl.transform.SetParent(null);
        perfectWhorl.rb.isKinematic = false;
        perfectWhorl.SetPhysicalCollidersActive(true);
        perfectWhorl.gameObject.SetActive(true);
        perfectWhorl.blockInteraction = false;

        view.transform.DOLocalMoveY(0f, 1f);

        DestroyTrashWeapon();

        // Shuts down the brain, attack systems and combat audio tracking before the death pose.
        hasBrain = false;
        DisableDispatch();
        DisableLunge();
        ReleaseGrabbedEntity();
        PlayEnemyDeathSound();

        AudioManager.TryRemoveCombatObject(this);

        view.ResetAllAnimationParameters();
        BreakAI();
        // The state is Dead while GetKnocked runs, then becomes Proned before the Die animation
        // plays.
        state = CHARACTERSTATE.Dead;

        view.StopOneShots();

        // Knockback is normalized and scaled to 1000, whatever the size of the hit's knockback.
        GetKnocked(killEvent.knockback.normalized * 1000f, true);

        state = CHARACTERSTATE.Proned;
        view.anim.Play("Die");

        // The pleading banter animation event fires 0.6 seconds after the death animation starts.
        Invoke(nameof(PlayPleadingBanter), 0.6f);
    }

    void PlayPleadingBanter()
    {
        view.AnimationTrigger((int)Crab.AnimationEvents.FirthDeathBanter);
    }

    protected override void UpdateGravityDead()
    {
        //only use gravity in phase 2 so the whorl doesn't clip through the floor
        rb.useGravity = isPhase2;
    }

    #endregion

    #region BLOCKING
    protected virtual void TriggerMimic()
    {
        // Builds a heavy melee hit between this Firth and the player, using triggerDamage and
        // knockback toward the target, and sends it through the same Parry path as a real parry.
        HitEvent triggerHitEvent = new HitEvent(this, Player.singlePlayer, triggerDamage, vectorToTeltavexTarget.normalized * knockback, GetCenter(), HITWEIGHT.Heavy, HitEvent.DAMAGETYPE.MELEE, null, null, HitEvent.AFFLICTIONTYPE.NONE, 0f, 0f, 1f, HitboxTag.NoTag);
        Parry(triggerHitEvent);
    }

    /// <summary>
    /// Toggles every physical collider directly, without calling the base version.
    /// </summary>
    public override void SetPhysicalCollidersActive(bool active)
    {
        for (int i = 0; i < physicalColliders.Length; i++)
        {
            physicalColliders[i].enabled = active;
        }
    }

    protected override void TriggerTeltavex()
    {
        base.TriggerTeltavex();
        // Triggering teltavex ends any block.
        blocking = false;
    }

    protected override void UpdateView()
    {
        base.UpdateView();

        // Blocking is evaluated after the base view update, each view frame.
        UpdateBlocking();
    }

    private void CancelBlock()
    {
        blocking = false;
    }

    public override void BreakAI()
    {
        base.BreakAI();
        blocking = false;
    }

    private void EnterShell()
    {
        // Acts only on the transition into blocking. It starts the no-parry window and stops the
        // body.
        if (!blocking)
        {
            blocking = true;
            cantParryWindowTimer = Time.time;
            view.anim.Play("EnterBlock");
            AudioManager.PlayOneShot("PlayerBlock", transform.position);
            rb.velocity = Vector3.zero;
        }
    }

    private void ExitShell()
    {
        // Acts only on the transition out of blocking. The exit time starts the parryActive
        // window.
        if (blocking)
        {
            blocking = false;
            view.anim.Play("ExitBlock");
            AudioManager.PlayOneShot("PlayerUnblock", transform.position);
            lastParriedPlayer = Time.time;
        }
    }

    protected virtual void UpdateBlocking()
    {
        // Attacking or being stunned cancels a block on every update.
        if (attacking || stunned) blocking = false;
        view.anim.SetBool(blockString, blocking);

        // The blend eases toward 1 while blocking and toward 0 otherwise.
        blockFloat = Mathf.Lerp(blockFloat, blocking ? 1f : 0f, Time.deltaTime * 5);

        view.anim.SetFloat(blockFloatString, blockFloat);
        // The shield hurtbox exists only while blocking.
        blockingShieldBox.gameObject.SetActive(blocking);
    }

    protected bool parryActive
    {
        get
        {
            // True for parryTime seconds after the latest shell exit.
            return (lastParriedPlayer + parryTime) > Time.time;
        }
    }

    protected bool cantParryWindowActive
    {
        get
        {
            // True for cantParryWindow seconds after entering a block. Blocking at t=10 with a
            // window of 1 means no parry before t=11.
            return (cantParryWindow + cantParryWindowTimer) > Time.time;
        }
    }

    protected override bool ProcessHitEvent(HitEvent e)
    {
        // A parry needs blocking, a roll under randomParryChance and an expired window; at 0.2,
        // about one in five such hits is parried. Only player hits are parried and swallowed;
        // other hits while blocking go to the base handling.
        if (blocking && Random.value < randomParryChance && cantParryWindowActive == false)
        {
            if (e.source == Player.singlePlayer)
            {
                Parry(e);
                return false;
            }
        }
        else if(blocking == false && attacking == false && Random.value < GetChanceToTeleportAway() && state == CHARACTERSTATE.Normal && teleportPoint) 
        {
            // The teleport path needs no block, no attack, the Normal state and a teleportPoint,
            // and it swallows the hit.
            Teleport(teleportPoint.position);
            return false;
        }
        return base.ProcessHitEvent(e);
    }

    private float GetChanceToTeleportAway()
    {
        // This is the fraction of health lost. At 25 of 100 health it is 0.75, so with
        // chanceToTeleportAway (0.1, 0.5) the chance is 0.1 + 0.75 × 0.4 = 0.4.
        float healthPercentage = 1f - (health / startingHealth);

        return Mathf.Lerp(chanceToTeleportAway.x, chanceToTeleportAway.y, healthPercentage);
    }

    protected void Parry(HitEvent e)
    {
        // Exiting the shell first records the exit time that opens the parryActive window.
        ExitShell();
        AudioManager.PlayOneShot("Enemy/Firth/Firth_Parry", e.contactPoint);
        CameraController.instance.Shake(1f);
        ParticleManager.instance.SpawnParrySparks(e.contactPoint);
        TriggerTeltavex();
        // Only melee hits bring slow motion and a counter hit of parryDamage with UMAMI type sent
        // to the attacker.
        if (e.damageType == HitEvent.DAMAGETYPE.MELEE)
        {
            GameManager.instance.SlowMo(0.2f, 0.5f);
            HitEvent newHitEvent = new HitEvent(e.source, this, parryDamage, vectorToTeltavexTarget.normalized * parryKnockback, e.contactPoint, HITWEIGHT.Heavy, HitEvent.DAMAGETYPE.UMAMI, null, null, HitEvent.AFFLICTIONTYPE.NONE, 0f, 0f, 1f, HitboxTag.NoTag);
            e.source.RegisterHitEvent(newHitEvent);
        }
    }
    #endregion

    protected override void PlayBlockEffect(HitEvent e)
    {
        // Sparks point from Firth toward the attacker.
        ParticleManager.instance.SpawnSparks(e.contactPoint, e.source.transform.position - transform.position, 1f);
        AudioManager.PlayOneShot(perfectWhorlSounds.blockEvent, e.contactPoint);
        // The rattle animation plays only when the shield hurtbox took the hit.
        if (e.hurtbox == blockingShieldBox)
        {
            view.anim.Play("BlockRattle");
        }
    }

    #region TELEPORT
    [BoxGroup("Firth Teleport")] public Material teleportMaterial;
    /// <summary>
    /// x is the teleport-away chance at full health and y is the chance at zero health.
    /// </summary>
    [BoxGroup("Firth Teleport")] public Vector2 chanceToTeleportAway;
    [BoxGroup("Firth Teleport")] public float teleportYield = 0.5f;
    [BoxGroup("Firth Teleport")] public float invisibleYield = 0.25f;
    [BoxGroup("Firth Teleport")] public ParticleSystem teleportSparks;
    [BoxGroup("Firth Teleport")] public ParticleSystem teleportStar;
    [BoxGroup("Firth Teleport")] public float distanceBehindPlayer = 4.5f;
    #endregion

    [BoxGroup("Firth")] public Transform teleportPoint;
    #region ATTACKMETHODS
    public void RoyalWave()
    {
        StandEntity.Create(firthRoyalWave.gameObject, this, transform.position, 1f);
    }

    public void LaunchBubbleBullet()
    {
        ProjectileEntity newBubble = Instantiate(GlobalSettings.settings.playerBubbleBullet);
        newBubble.transform.position = offhandTransform.position;
        Vector3 launchDirection = Vector3.zero;
        // Aims at the target's focus point when there is a target, and otherwise along the current
        // look.
        if (teltavexTarget)
        {
            launchDirection = (teltavexTarget.GetFocusPos() - newBubble.transform.position).normalized;
        }
        else
        {
            launchDirection = lookVector;
        }
        newBubble.Launch(this, launchDirection.normalized * newBubble.defaultSpeed);
    }

    /// <summary>
    /// Uses the arena center when a FirthArena exists, and otherwise this Firth's own transform.
    /// </summary>
    Transform tornadoArena
    {
        get
        {
            if (FirthArena.instance)
            {
                return FirthArena.instance.firthArenaCenter;
            }
            else
            {
                return transform;
            }
        }
    }

    ProjectileEntity newTornado;

    public void SummonWaterTornado()
    {
        // Spawns the tornado, detaches it and launches it at zero speed. LaunchWaterTornado later
        // sets the real speed on this stored reference.
        newTornado = Instantiate(waterTornado, transform);
        newTornado.transform.SetParent(null);
        newTornado.transform.position = transform.position;
        newTornado.Launch(this, transform.forward * 0);
        StartCoroutine(WaterTornadoRoutine(newTornado));
    }

    public void LaunchWaterTornado()
    {
        // Needs SummonWaterTornado to have run first; it relaunches whichever tornado was summoned
        // last.
        newTornado.Launch(this, transform.forward * waterTornadoSpeed);
    }

    private void OnDrawGizmos()
    {
        if (FirthArena.instance)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(tornadoArena.transform.position, tornadoArenaRadius);
        }
    }
    IEnumerator WaterTornadoRoutine(ProjectileEntity tornado)
    {
        RaycastHit hit = new RaycastHit();
        float lastBouncedTime = Time.time;
        // Checks once per fixed step while the tornado exists and Firth is alive.
        while(tornado && dead == false)
        {
            Physics.Raycast(tornado.transform.position + Vector3.up * 10f, -Vector3.down, out hit, 100f, GlobalSettings.settings.environmentLayers.value);
            // Bounces when the flat distance from the arena center exceeds the radius, at most
            // once per second, so the tornado has time to get back inside.
            if(Vector3.Distance(tornado.transform.position.ZeroY(), tornadoArena.transform.position.ZeroY()) > tornadoArenaRadius && Time.time > lastBouncedTime + 1f)
            {
                // The normal points inward. Heading straight out, the reflected direction is also
                // inward, so the new speed is 2 × waterTornadoSpeed. Moving along the edge, the
                // two unit vectors are at right angles, giving about 1.41 × waterTornadoSpeed.
                Vector3 normal = (tornadoArena.transform.position.ZeroY() - tornado.transform.position.ZeroY()).normalized;
                tornado.rb.velocity = ((normal.normalized + Vector3.Reflect(tornado.rb.velocity.ZeroY(), normal).normalized) * waterTornadoSpeed);
                lastBouncedTime = Time.time;
            }
            yield return new WaitForFixedUpdate();
        }

        // When Firth dies, the surviving tornado plays its Die animation and is destroyed after 1
        // second.
        if(tornado && dead)
        {
            tornado.GetComponent<Animator>().Play("Die");
            Destroy(tornado.gameObject, 1f);
        }
    }




    public void TeleportBehindPlayer()
    {
        rb.isKinematic = false;
        // Targets distanceBehindPlayer behind the player's look and 10 units up. Teleport then
        // drops that point to the ground within 20 units.
        Teleport(Player.singlePlayer.transform.position - (Player.singlePlayer.lookVector * distanceBehindPlayer) + Vector3.up*10f);
    }

    public void TeleportInfrontOfPlayer(float distance = 10f)
    {
        rb.isKinematic = false;
        // Uses distanceBehindPlayer as the forward offset and the parameter as the height above
        // the player.
        Teleport(Player.singlePlayer.transform.position + (Player.singlePlayer.lookVector * distanceBehindPlayer) + Vector3.up * distance);
    }

    public void TeleportAwayFromPlayer()
    {
        //get direction of teleport location from this Firth, compare to vector of this Firth from the player, if position is slightly away from the player, add to list, get random position from list
        List<Vector3> availablePositions = new List<Vector3>();
        for (int i = 0; i < FirthArena.instance.teleportLocations.Length; i++)
        {
            // A negative dot means the location lies on the opposite side of the arena center from
            // this Firth, so only far-side locations qualify.
            if (Vector3.Dot((FirthArena.instance.firthArenaCenter.position - transform.position).normalized, (FirthArena.instance.firthArenaCenter.position - FirthArena.instance.teleportLocations[i].position).normalized) < 0)
            {
                availablePositions.Add(FirthArena.instance.teleportLocations[i].position);
            }
        }
        // With no qualifying location, no teleport happens.
        if (availablePositions.Count > 0)
        {
            Teleport(availablePositions[UnityEngine.Random.Range(0, availablePositions.Count)]);
        }
    }

    public void Teleport(Vector3 pos)
    {
        RaycastHit hit = new RaycastHit();
        // The destination is the ground hit within 20 units below pos on environment layers. With
        // no hit, the teleport is skipped.
        if (Physics.Raycast(pos, Vector3.down, out hit, 20, GlobalSettings.settings.environmentLayers.value))
        {
            Vector3 finalPosition = hit.point;
            StartCoroutine(TeleportRoutine(finalPosition));
        }
    }


    IEnumerator TeleportRoutine(Vector3 endPos)
    {
        // Invincibility covers both waits: play the animation, wait teleportYield, hide and leave
        // an afterimage, wait invisibleYield, then reappear and move.
        view.anim.Play("Teleport");
        teleportStar.Play();
        MakeInvincible(teleportYield + invisibleYield);
        yield return new WaitForSeconds(teleportYield);
        view.SetVisible(false);
        //move model and spawn particles at new location
        
        Mesh mesh = new Mesh();
        ((SkinnedMeshRenderer)view.mainRenderer).BakeMesh(mesh, true);
        // The afterimage is the current skinned pose baked into a mesh with the teleport material,
        // dissolving from 0 to 1 over 1 second. The object, mesh and material are destroyed after
        // 1 second.
        GameObject go = Instantiate(new GameObject());
        Destroy(go, 1f);
        go.name = "Firth AfterImage";
        go.transform.position = view.transform.position;
        go.transform.rotation = view.transform.rotation;
        go.transform.Rotate(-90, 0, 0);
        go.transform.localScale = view.transform.localScale;
        go.transform.SetParent(transform);
        MeshFilter mf = go.AddComponent<MeshFilter>();
        MeshRenderer mr = go.AddComponent<MeshRenderer>();
        mf.sharedMesh = mesh;
        go.transform.SetParent(null);
        mr.material = teleportMaterial;
        mr.material.SetFloat("_Dissolve", 0);
        mr.material.DOFloat(1, "_Dissolve", 1f);
        Destroy(mr.material, 1f);
        Destroy(mesh, 1f);
        var shape = teleportSparks.shape;
        // Sparks emit from the afterimage's surface.
        shape.meshRenderer = mr;
        teleportSparks.Play();
        view.AnimationTrigger((int)Crab.AnimationEvents.FirthTeleport);
        yield return new WaitForSeconds(invisibleYield);
        view.SetVisible(true);
        // The position changes in the same frame the model becomes visible again.
        transform.position = endPos;
    }
    #endregion

    #region PHASETWO

    #region AttackPatterns
    [BoxGroup("Firth Phase 2")] public UrchinTossUrchin urchinTossPrefab;
    [BoxGroup("Firth Phase 2")] public Transform urchinSpawnTransform;
    UrchinTossUrchin urchin;

    public void SpawnUrchinToss()
    {
        // The urchin is parented under the spawn transform and placed 3 units above the center
        // until it is launched.
        urchin = Instantiate(urchinTossPrefab, urchinSpawnTransform);
        urchin.source = this;
        urchin.transform.position = GetCenter() + (Vector3.up * 3);
    }

    public void LaunchUrchinToss()
    {
        if (urchin)
        {
            // The start angle is rotated into view space. Only the flat part of the velocity is
            // scaled, by InverseLerp(5,15,distance) clamped to [0.1,1]: 10 units gives 0.5, 3
            // units gives 0.1, and no target (100) gives 1.
            Vector3 launchAngle = view.transform.TransformVector(urchin.startingAngle);
            Vector3 velocity = launchAngle.normalized * urchin.defaultSpeed;
            Vector3 flatVelocity = velocity.ZeroY();

            float distance = 100f; 
            if (teltavexTarget)
            {
                distance = Vector3.Distance(teltavexTarget.transform.position.ZeroY(), transform.position.ZeroY());

            }

            flatVelocity *= Mathf.Clamp(Mathf.InverseLerp(5, 15, distance), 0.1f,1);

            urchin.Launch(this, flatVelocity + (Vector3.up * velocity.y));
            urchin.transform.SetParent(null);
            // Launching turns on physics, the first collider and the spin. Clearing urchin makes a
            // second call do nothing.
            urchin.rb.isKinematic = false;
            urchin.physicalColliders[0].enabled = true;
            urchin.rb.angularVelocity = urchin.transform.TransformVector(new Vector3(urchin.startingRotation, 0, 0)); ;
            urchin = null;

        }
    }
    #endregion
    #endregion
}
