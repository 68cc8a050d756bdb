/*
 * Defines a world shell the player crab can wear, swing as a hammer, fling as a projectile or
 * break, plus its ties to the HUD, save file and culling. Health changes go through OnSetHealth,
 * which updates the shell bar and starts a red flash loop below 35 percent health. OnWear and
 * OnRemove are a pair: one parents the shell to the wear spot, makes it kinematic and subscribes
 * to game events, and the other undoes all three. A worn shell that dies can restore itself
 * through the Kintsugi routine instead of breaking. Every live instance sits in the static
 * allShells list so the culling system can find it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using DG.Tweening;
using NaughtyAttributes;
using PelbeLia;
using UnityEngine.Serialization;
using BoingKit;
using System;
using Unity.IL2CPP.CompilerServices;

public class Shell : InteractableEntity, ISpawned, GameManager.ICullable
{
    /// <summary>
    /// Cleared by OptionsChanged when the Kril gun assist is turned off.
    /// </summary>
    public static Shell gunShell;
    public bool housewarmingUsed;
    private const string shellLayerName = "Shells";
    protected bool worn;
    /// <summary>
    /// If true, the shadow on the mesh renderers will remain active when worn on crab
    /// </summary>
    public bool dontDisableShadowCasting;
    [ReadOnly]
    public string prefabName;
    /// <summary>
    /// Read through the stats property, which falls back to the global default stats when this is
    /// left empty.
    /// </summary>
    [SerializeField, Required]
    private ShellStats SHELLSTATS;
    [HideInInspector]
    public StatBlock.GameStat shellDefStat;
    public bool ignoreDefaulthp;
    public bool notSpearable;
    public BoingKit.BoingBones[] bones = {};
    public bool shellCanKintsugi = true;
    /// <summary>
    /// Minimum seconds between BoingBones enable checks in CheckBoingBones.
    /// </summary>
    private float shellRestInterval = 1f;
    /// <summary>
    /// BLOCKS SPEAR INTERACTIONS
    /// </summary>
    [HideInInspector]
    public bool blockInteraction;

    public override bool isShell
    {
        get
        {
            return true;
        }
    }
    public override SpearTech.SPEARHITTYPE spearableType
    {
        get
        {
            return SpearTech.SPEARHITTYPE.SHELL;
        }
    }

    public ShellStats stats
    {
        get
        {
            if (!SHELLSTATS)
                SHELLSTATS = GlobalSettings.settings.defaultShellStats;

            return SHELLSTATS;
        }
    }

    public override bool interactableDetailed {
        get {
            if (!interactable)
                return false;

            // Blocked when any environment collider lies on the straight line from this shell's
            // center to the player's center.
            return !Physics.Linecast(GetCenter(), Player.singlePlayer.GetCenter(), GlobalSettings.settings.environmentLayers);                
        }
    }

    public bool canBeSaved
    {
        get
        {
            // A shell carrying FirstShell stays out of the save until the NephroDefeated progress
            // flag is unlocked.
            if
            (
                TryGetComponent(out FirstShell fSell) &&
                !CrabFile.current.progressData[ProgressData.ShallowsProgress.NephroDefeated].unlocked
            )
                return false;

            return true;
        }
    }

    public override bool currentlySpearable
    {
        get
        {
            // The shell the player is currently wearing can never be speared.
            return enabled && interactable && Player.singlePlayer.equippedShell != this && !notSpearable;
        }
    }

    public override bool interactable
    {
        get
        {
            return !blockInteraction && !Player.singlePlayer.swappingShell;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        SetShine();
        // In demo mode every shell without one gets a FirstShell component pointing back at it.
        if (!gameObject.GetComponent<FirstShell>() && DebugSettings.settings.debugBuildSettings.demoModeActive)
        {
            FirstShell tutorial = gameObject.AddComponent<FirstShell>();
            tutorial.shell = this;
        }

        CheckLowHealth();

        // Paired with the unsubscribe in OnDisable, so a disabled shell ignores option changes.
        GameManager.events.OnOptionsChanged += OptionsChanged;
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        GameManager.events.OnOptionsChanged -= OptionsChanged;
    }

    public void OptionsChanged(string index)
    {
        // Runs only when the Kril gun assist is switched off and this shell is the gun; twice the
        // starting health is dealt as damage so the shell dies whatever its current health is.
        if ( index == "assist_giveKrilGun" && !CrabFile.current.GetAssistBool("assist_giveKrilGun") && ((("Inv_Shell_Gun") == (stats.shellCollectable.name))) )
        {
            Shell.gunShell = null;
            this.TakeDamage(this.startingHealth*2.0f);
        }
    }

    public override string GetInteractVerb()
    {
        if (!Player.singlePlayer.HasEquippedShell)
            return "WEARSHELL";
        else
            return "SWAPSHELL";
    }

    protected override void OnSetHealth(float health)
    {
        // The HUD and the player may not exist yet, for example during early startup, so nothing
        // is done until both are present.
        if (GUIManager.instance == null || Player.singlePlayer == null)
            return;

        if (GUIManager.instance && this == Player.singlePlayer.equippedShell)
        {
            GUIManager.instance.HUD.shellBar.SetAmount(health, true, false);
        }

        CheckLowHealth();
    }

    private Coroutine lowHealthRoutine;
    private void CheckLowHealth()
    {
        // The lowHealthRoutine check lets only one flash loop start; the HUD warning also fires
        // just once at that point, and only for the worn shell.
        if (health > 0 && isLowHealth && lowHealthRoutine == null)
        {
            lowHealthRoutine = StartCoroutine(LowHealthFlashRoutine());
            if (this == Player.singlePlayer.equippedShell) GUIManager.instance.HUD.NotifyShellDamaged();
        }
    }

    bool isLowHealth
    {
        get
        {
            // With startingHealth 100, health 35 or less counts as low.
            return health <= startingHealth * .35f;
        }
    }

    bool isSuperLowHealth
    {
        get
        {
            return health <= startingHealth * .2f;
        }
    }

    IEnumerator LowHealthFlashRoutine()
    {
        // Flashes every second, or every half second at 20 percent or less; with startingHealth
        // 100 that means health 20 or less. The loop stops once health climbs back above the 35
        // percent threshold.
        while (isLowHealth)
        {
            view.FlashRed();
            yield return new WaitForSeconds(isSuperLowHealth ? .5f : 1f);
        }
    }

    protected override bool showEntityHealth
    {
        get
        {
            return false;
        }
    }

    protected override void Awake()
    {
        // startingHealth is copied from the stats asset before base.Awake runs, so the base class
        // sees the shell's own value.
        startingHealth = stats.startingHealth;
        gameObject.layer = LayerMask.NameToLayer(shellLayerName);
        shellDefStat = new StatBlock.GameStat(StatBlock.StatType.DEF, stats.defStat, "Shell");
        CollectBoingBones();
        SetUnderwaterGravity();

        // Registering marks the cullable list dirty so the game manager rebuilds it; OnDestroy
        // does the same on removal.
        allShells.Add(this);
        GameManager.ListOfCullablesDirty = true;
        base.Awake();
    }

    //Shells won't float inherently and need to be treated like the hitbounce entities
    void SetUnderwaterGravity()
    {
        var r = gameObject.AddComponent<RandomForces>();
        r.rb = rb;
        r.useGravity = true;
        r.gravity = 8;
    }

    protected override void Start()
    {
        // When ignoreDefaulthp is set, the base Start is skipped entirely.
        if (!ignoreDefaulthp)
            base.Start();

        if (stats.umamiAbility)
            Player.singlePlayer.techHolder.InitializePooledParticle(stats.umamiAbility.shellTech);
    }
    public void SetShine()
    {
        // An unworn shell shines fully and a worn one not at all.
        if (hasView) view.SetProperty("_ShineAmount",worn? 0:1);
    }

    public void SetShine(float f)
    {
        if (hasView) view.SetProperty("_ShineAmount", f);
    }


    public override Entity.TEAM team
    {
        get
        {
            // The shell counts as player-team only while worn, held as a hammer or flying as a
            // projectile; otherwise it is neutral.
            if (this != Player.singlePlayer.equippedShell && this != Player.singlePlayer.equippedShellHammer && !isProjectile)
                return Entity.TEAM.Neutral;

            return Entity.TEAM.Player;
        }
    }

    private Hitbox shellHitbox;
    bool isProjectile = false;
    Vector3 projectileVelocity;
    public void BecomeProjectile(Vector3 velocity)
    {
        StartCoroutine(ProjectileRoutine(velocity));
    }

    void OnCollisionEnter(Collision coll)
    {
        if (isProjectile)
        {
            // Every collision of a thrown shell bumps, shakes and plays the block sound, and
            // mirrors the stored velocity about the contact normal. ProjectileRoutine forces that
            // velocity each physics step, so the shell bounces off at the same speed.
            ParticleManager.instance.SpawnBump(coll.contacts[0].point);
            CameraController.instance.ProximityShake(1f, coll.contacts[0].point);
            AudioManager.PlayOneShot(stats.sounds.blockEvent, coll.contacts[0].point, false);
            projectileVelocity = Vector3.Reflect(projectileVelocity, coll.contacts[0].normal);
        }
    }

    public override Entity sourceEntity {
        get {
            if (!isProjectile)
                return this;

            // Hits from a thrown shell are credited to the player instead of the shell.
            return Player.singlePlayer;
        }
    }

    IEnumerator ProjectileRoutine(Vector3 velocity)
    {
        if (!shellHitbox)
        {
            // The player's shell hitbox is copied once as a child of this shell and only toggled
            // on and off on later throws.
            shellHitbox = Instantiate(Player.singlePlayer.shellHitbox, transform);
        }
        else
        {
            shellHitbox.gameObject.SetActive(true);
        }

        shellHitbox.transform.position = GetCenter();

        // Shared materials are saved first, because reading .material gives each collider its own
        // instance with bounciness 1 and Maximum combine for the flight.
        PhysicMaterial[] originalMaterials = new PhysicMaterial[_physicalColliders.Length];
        for (int i = 0; i < _physicalColliders.Length; i++)
        {
            originalMaterials[i] = _physicalColliders[i].sharedMaterial;
            _physicalColliders[i].material.bounceCombine = PhysicMaterialCombine.Maximum;
            _physicalColliders[i].material.bounciness = 1;            
        }
        
        rb.useGravity = false;
        isProjectile = true;
        rb.AddTorque(Player.singlePlayer.view.transform.right * 2500);
        projectileVelocity = velocity;
        float t = 0;
        // Drives the velocity for one second of fixed steps; with a fixed step of 0.02 s that is
        // 50 steps.
        while (t < 1 && isProjectile)
        {
            t += Time.fixedDeltaTime;
            rb.velocity = projectileVelocity;
            yield return new WaitForFixedUpdate();
        }
        
        rb.useGravity = true;
        
        for (int i = 0; i < _physicalColliders.Length; i++)
        {
            _physicalColliders[i].material.bounceCombine = PhysicMaterialCombine.Average;
            // Drops the per-collider instance made above and restores the original material.
            _physicalColliders[i].sharedMaterial = originalMaterials[i];
        }

        // If flight ended early because isProjectile was cleared, this waits out the rest of the
        // second before the hitbox turns off.
        while (t < 1)
        {
            t += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }

        shellHitbox.gameObject.SetActive(false);
        isProjectile = false;
    }

    public void TakeHammerDamage(int damage = 10)
    {
        // The reduction is a fraction of the incoming damage: 10 damage with a reduction of 0.3
        // gives 3, so 7 is taken; the result is never below zero.
        float reducedDamage = damage * Player.singlePlayer.playerStatBlock.GetResReduction(Player.singlePlayer.stats.resHammerReduction);

        TakeDamage(Mathf.Max(0, damage - reducedDamage));
    }

    public override void TakeDamage(float damage)
    {
        base.TakeDamage(damage);
    }

    public override void RegisterHitEvent(HitEvent e)
    {
        // A player charge or dash into an unworn shell, once hammers are unlocked, makes it the
        // player's hammer; PerfectWhorl, ShellGun and blocked shells are excluded.
        if (!worn && e.createdByPlayer && Player.singlePlayer.hammersUnlocked)
        {
            if (e.hitbox.name.Equals("ChargeHitbox") || e.hitbox.name.Equals("DashHitbox"))
            {
                if (!blockInteraction && !(this is PerfectWhorl) && !(this is ShellGun))
                {
                    Player.singlePlayer.SetShellHammer(this, false);
                }
            }
        }

        //Collected with slam
        if (!worn && e.createdByPlayer && e.hitbox.CompareTag("PocketShellHitbox"))
        {
            Player.singlePlayer.techHolder.PocketShell(this);
            print("SHELL: " + name);
        }
    }

    public Vector3 AdjustKnockback(Vector3 knockback)
    {
        // Scales knockback by what is left after the weight-based resist; a resist of 0.25 leaves
        // 75 percent of the push.
        return knockback * (1f - stats.GetKnockbackResist());
    }

    Vector3? cachedCenterLocal;
    public override Vector3 GetCenter()
    {
        // Without a cached transform the last recorded position is used.
        if (cachedSelfTransform == null)
            return previousPosition;

        if (cachedCenterLocal == null)
        {
            Renderer rend = view.firstEnabledRenderer;
            if (hasView && rend)
            {
                // The renderer's bounds center is stored as a local offset once, so later calls
                // only transform it. For an unrotated shell at scale 1 whose bounds center sits
                // 0.5 above the pivot, the offset is (0, 0.5, 0).
                cachedCenterLocal = cachedSelfTransform.InverseTransformVector(rend.bounds.center - cachedSelfTransform.position);
                return cachedSelfTransform.TransformPoint(cachedCenterLocal.Value);
            }
        }
        else
            return cachedSelfTransform.TransformPoint(cachedCenterLocal.Value);

        // Without a usable renderer, half of the current up vector is cached as the offset and is
        // then used on every later call.
        cachedCenterLocal = cachedSelfTransform.up / 2;
        return cachedSelfTransform.TransformPoint(cachedCenterLocal.Value);
    }

    Vector3 storedScale;
    /// <summary>
    /// doesn't fix localscale after removing shell -->> scale should remain same always
    /// </summary>
    public bool dontResetScaleOnRemoval;
    public virtual void OnWear(Transform wearSpot, bool wearAsHammer = false)
    {        
        // worn must be set before SetShine, which reads it to turn the shine off.
        worn = true;

        SetShine();

        // The hurtbox collider is turned off so the worn shell can't be hit as a separate target.
        Hurtbox h = GetComponentInChildren<Hurtbox>();
        if (h && h.coll)
            h.coll.enabled = false;

        //Turn shadow off

        Renderer mesh = view.firstEnabledRenderer;
        if(hasView && mesh && !dontDisableShadowCasting)
            mesh.shadowCastingMode = ShadowCastingMode.Off;
        else Teltavex.LogError("CANT FIND SHELL MESH");

        // Inventory discovery waits one second after putting the shell on.
        Invoke("DiscoverShell", 1f);

        // The scale is saved before reparenting, since SetParent keeps the world pose and so
        // changes the local scale.
        storedScale = transform.localScale;

        transform.SetParent(wearSpot, true);
        if (transform.localScale != Vector3.one)
            transform.DOScale( 1, .33f).SetEase(Ease.InSine);
        transform.localPosition = Vector3.zero;
        transform.localEulerAngles = Vector3.zero;

        //Physics
        rb.isKinematic = true;
        rb.useGravity = false;
        rb.interpolation = RigidbodyInterpolation.None;
        // Kinematic with no gravity or interpolation, so the shell simply follows the wear spot.
        rb.velocity = Vector3.zero;

        SetPhysicalCollidersActive(false);
        // Subscribes the hit and umami hooks; OnRemove unsubscribes them.
        SetEventsActive(true);

        if (((("Inv_Shell_KnightHelmet") == (stats.shellCollectable.name))))
        {
            AchievementThrower.SetValue("CollectLimit_KnightHelmet", 1);
        }

    }

    protected override void OnDestroy()
    {
        if
        (
            Player.singlePlayer != null && Player.singlePlayer.HasEquippedShell &&
            Player.singlePlayer.equippedShell == this
        )
        {
            // Clears the player's reference so it doesn't point at a destroyed shell.
            Player.singlePlayer.equippedShell = null;
        }

        allShells.Remove(this);
        GameManager.ListOfCullablesDirty = true;

        base.OnDestroy();
    }


    public void DiscoverShell()
    {
        if (stats.weight == ShellStats.WEIGHT.Heavy)
        {
            // Heavy shells show the shell weight tutorial the first time.
            if (!CrabFile.IsTutorialSeen(TutorialCollection.Tutorials.ShellWeight.ToString()))
                TutorialPopup.ActivatePopUp(TutorialCollection.Tutorials.ShellWeight);
        }
        
        if (IsNewShell())
        {
            // The home shell is added to the inventory without the HUD discovery popup.
            if ((("Inv_Shell_HomeShell") != (stats.shellCollectable.name)))
                GUIManager.instance.HUD.NewShellDiscovered(stats.shellCollectable.GetIcon());

            CrabFile.current.inventoryData.AdjustAmount(stats.shellCollectable, 1);
        }
    }

    public bool IsNewShell()
    {
        if (stats.shellCollectable == null) return false;

        InventoryData.InventorySlot slot = CrabFile.current.inventoryData[stats.shellCollectable];
        if (slot == null)
        {
            Teltavex.LogError("NEW SHELL FAILED: IS NOT IN INVENTORY");
            return false;
        }

        // New means the inventory slot exists but holds zero of this shell.
        return ( slot.amount == 0 );
    }

    public virtual void OnRemove(bool wasHammer = false)
    {
        // A shell removed as a hammer leaves the player's shell stats alone.
        if(!wasHammer)
            Player.singlePlayer.playerStatBlock.fromShell = null;
 
        worn = false;
        SetShine();
 
        Hurtbox h = GetComponentInChildren<Hurtbox>();
        if (h && h.coll)
            h.coll.enabled = true;

        //Turn shadow on
        Renderer mesh = view.firstEnabledRenderer;
        if(hasView && mesh)
            mesh.shadowCastingMode = ShadowCastingMode.On;
        else Teltavex.LogError("CANT FIND SHELL MESH");

        transform.SetParent(null);

        // By default the shell returns to unit scale, not the scale saved in OnWear.
        if (!dontResetScaleOnRemoval)
            transform.localScale = Vector3.one;

        blockInteraction = false;

        if (LevelDirector.instance && LevelDirector.instance.levelManagers.Count > 0 && LevelDirector.instance.levelManagers[0])
        {
            int currentSection = LevelDirector.instance.loadedActiveSection;

            //Move to level scene
            if (LevelDirector.instance && LevelDirector.instance.levelManagers.Count > 0)
            {
                try                 
                {
                    // Moves the shell into the loaded section's game scene, or its alt scene when
                    // the section is alt, so it stays in the level after unparenting; any
                    // exception from this is swallowed.
                    UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(gameObject, (LevelDirector.instance.levelManagers[0].levelData.sections[currentSection].isAlt) ? UnityEngine.SceneManagement.SceneManager.GetSceneByName( LevelDirector.instance.levelManagers[0].levelData.sections[currentSection].altGameScene ) : UnityEngine.SceneManagement.SceneManager.GetSceneByName( LevelDirector.instance.levelManagers[0].levelData.sections[currentSection].gameScene ) );
                }
                catch {}
            }
        }

        //Physics
        rb.isKinematic = false;
        rb.useGravity = true;
        SetPhysicalCollidersActive(true);
        // Pops the shell along its own up direction at 10 units per second.
        rb.velocity = transform.up * 10;


        //Move shell if stuck in wall
        Vector3 playerPos = new Vector3(Player.singlePlayer.cachedSelfTransform.position.x, cachedSelfTransform.position.y, Player.singlePlayer.cachedSelfTransform.position.z);

        // Casts from the player's horizontal position at the shell's height to the shell; if
        // environment geometry is in between, the shell is placed at the hit point so it doesn't
        // end up inside a wall.
        if (Physics.Raycast(playerPos, (cachedSelfTransform.position - playerPos), out RaycastHit hit, Vector3.Distance(playerPos, cachedSelfTransform.position), GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore))
        { cachedSelfTransform.position = hit.point; }

        SetEventsActive(false);
    }

    [Il2CppSetOption(Option.NullChecks, false)]
    public void SetCulled(bool culled)
    {
        // The worn shell is never culled; a dead shell records the flag but its GameObject isn't
        // switched on or off.
        if (this.culled != culled && this != Player.singlePlayer.equippedShell)
        {
            this.culled = culled;

            if (dead) return;

            gameObject.SetActive(!culled);
        }
    }

    public override void GetReleased()
    {
        base.GetReleased();
        rb.interpolation = RigidbodyInterpolation.None;
    }

    public void HitSomething(HitEvent e)
    {
        // Adds half the shell's starting health to the hit's base damage and deals hammer damage
        // of 1000 to the shell. If that breaks it, the final blow doubles damage, becomes
        // UltraHeavy and has five times the knockback.
        e.baseDamageAdditive += startingHealth * .5f;
        TakeHammerDamage(1000);
        Teltavex.LogError(e.target.gameObject.name, gameObject);

        if (dead)
        {
            e.damageMultiplier *= 2;
            e.hitWeight = HITWEIGHT.UltraHeavy;
            e.knockback *= 5;
        }
    }

    void SetEventsActive(bool active)
    {
        if (active)
        {
            // Both handlers are empty here, so subscribing changes no hit or regen values.
            GameManager.events.OnHitCreated += ModifyPlayerHit;
            GameManager.events.OnUmamiRegen += ModifyUmamiRegen;
        }
        else
        {
            GameManager.events.OnHitCreated -= ModifyPlayerHit;
            GameManager.events.OnUmamiRegen -= ModifyUmamiRegen;
        }
    }

    void ModifyPlayerHit(HitEvent e)
    {

    }

    void ModifyUmamiRegen(UmamiRegenEvent e)
    {

    }

    [HideInInspector]
    public bool kintsugiTriggered;
    IEnumerator KintsugiRoutine()
    {
        kintsugiTriggered = true;
        // Health is refilled first, and Kintsugi is blocked both for this shell and for the
        // player.
        ResetHealth();

        shellCanKintsugi = false;
        Player.singlePlayer.canKintsugi = false;
        Player.singlePlayer.blocking = false;

        AudioManager.PlayOneShot(stats.sounds.breakEvent, transform.position, false);
        AudioManager.PlayOneShot("Player/Skills/Kintsugi", transform.position, false);

        Explosion.Create(ParticleManager.instance.explodeShellBreak, Player.singlePlayer, Player.singlePlayer.GetCenter(), 1);

        view.SetProperty("_KintsugiStep", 0);
        view.SetProperty("_KintsugiShardScale", 0);
        view.SetProperty("_KintsugiExplode", GlobalSettings.settings.statusEffects.kintsugiExplodeCurve.Evaluate(0));
        view.SetProperty("_KintsugiOn", 1f);

        yield return null;

        // Unequips, waits one second, then re-equips this same shell under slow motion.
        Player.singlePlayer.SwapShell(null, true, false);

        rb.isKinematic = true;
        yield return new WaitForSeconds(1);

        GameManager.instance.SlowMo(.1f, 1);
        Player.singlePlayer.SwapShell(this, false, false);

        float t = 0;
        while (t < 1)
        {
            // Unscaled time keeps the shard animation at one real second even while slow motion is
            // active.
            t += Time.unscaledDeltaTime;

            view.SetProperty("_KintsugiStep", GlobalSettings.settings.statusEffects.kintsugiStepCurve.Evaluate(t) );
            view.SetProperty("_KintsugiShardScale", GlobalSettings.settings.statusEffects.kintsugiShardScaleCurve.Evaluate(t));
            view.SetProperty("_KintsugiExplode", GlobalSettings.settings.statusEffects.kintsugiExplodeCurve.Evaluate(t));
            
            yield return null;
        }

        SetKintsugiGraphicsOn();       
        housewarmingUsed = false;
    }

    public void SetKintsugiGraphicsOn()
    {
        view.SetProperty("_KintsugiStep", 1f);
        view.SetProperty("_KintsugiShardScale", 1f);
        view.SetProperty("_KintsugiExplode", 1f);
    }

    public override void Die(HitEvent killEvent)
    {
        if (this == Player.singlePlayer.equippedShell)
        {
            // Because && binds tighter than ||, the debug flag alone starts Kintsugi; otherwise
            // the shell must be worn and Kintsugi unlocked, and neither the player nor the shell
            // may have used it up. Returning here skips base.Die, so the shell survives.
            if (Player.singlePlayer.canKintsugi && !Player.singlePlayer.dead && shellCanKintsugi && CrabFile.current.unlocks[SkillTreeUnlocks.Kintsugi].unlocked || DebugSettings.settings.debugKintsugiOn)
            {
                StartCoroutine(KintsugiRoutine());
                return;
            }
            else
            {
                Player.singlePlayer.playerStatBlock.fromShell = null;
            }
        }

        // A null kill event skips the sound, explosion and replacement spawn, and only base.Die
        // runs.
        if (killEvent != null)
        {
            AudioManager.PlayOneShot(stats.sounds.breakEvent, transform.position, false);

            //If worn and dead, spawn explosion
            if (Player.singlePlayer.equippedShell == this)
            {
                GUIManager.instance.HUD.SetShell(null);
                GameManager.instance.SlowMo(.1f, .5f);
                Explosion.Create(ParticleManager.instance.explodeShellBreak, Player.singlePlayer, rb.position, 1);
            }
            else if (!GameManager.instance.IsPaused())
            {
                Explosion.Create(ParticleManager.instance.explodeShellBreak, Player.singlePlayer, rb.position, 1);
            }

            SpawnShellOnDeath(Player.singlePlayer.equippedShell == this);
        }

        base.Die(killEvent);
    }

    /// <summary>
    /// Spawns the shell to wear on a shell's death
    /// </summary>
    public Shell spawnShellToWearOnDeath;
    public void SpawnShellOnDeath(bool wearing)
    {
        if (spawnShellToWearOnDeath)
        {
            // The replacement shell spawns at this pose in every case; it is worn only when the
            // broken shell was worn, and then the reference is cleared.
            Shell newShell = Instantiate(spawnShellToWearOnDeath, transform.position, transform.rotation);

            if (wearing)
            {
                Player.singlePlayer.SwapShell(newShell, false, false);
                spawnShellToWearOnDeath = null;
            }
        }
    }

    [HideInInspector]
    public bool isMimicShell = false;
    public override void Interact()
    {
        base.Interact();

        // Mimic shells forward the interaction upward instead of being worn; a normal shell is not
        // swapped while the player blocks or holds it as a hammer.
        if (isMimicShell)
        { SendMessageUpwards("TriggerMimic"); }
        else
            if (!Player.singlePlayer.blocking && Player.singlePlayer.equippedShellHammer != this)
            Player.singlePlayer.SwapShell(this, true, false);
    }


    public ShellStats.WEIGHT GetRollWeight()
    {
        int shellWeightModification = Mathf.RoundToInt(PassengerManager.instance.totalStowawayMods.GetStowawayModValue(StowawayModType.ShellWeight));
        // Shifts the stats weight by the rounded stowaway modifier and clamps it to the WEIGHT
        // range; Light plus 1 gives Medium, and Heavy plus 1 stays Heavy.
        return (ShellStats.WEIGHT)Mathf.Clamp(((int)stats.weight + shellWeightModification), 0, 2);
    }

    [Button]
    public void ResetHealth()
    {
        health = startingHealth;
    }

    [Button]
    public void DebugSetHealthRatio()
    {
        SetHealthRatio(.5f);
    }

    public void SetHealthRatio(float ratio)
    {
        // This rescales startingHealth itself, so calls compound: 100 at ratio 0.5 becomes 50, and
        // calling again gives 25.
        float t = startingHealth * ratio;
        startingHealth = t;

        GUIManager.instance.HUD.shellBar.Initialize((int)startingHealth);

        Vector3 v = transform.localScale;
        // Scale shrinks with the ratio, from 25 percent at 0 up to full size at 1; ratio 0.5 gives
        // 0.625.
        float mult = Mathf.Lerp(.25f, 1, ratio);
        v *= mult;
        transform.localScale = v;

        ResetHealth();
    }

    [Button]
    public void CollectBoingBones()
    {
        bones = GetComponentsInChildren<BoingBones>();
    }

    protected override void UpdateEntity()
    {
        base.UpdateEntity();
        CheckBoingBones(bones.Length);
    }

    private float t;
    public void CheckBoingBones(int length)
    {
        if (length <= 0)
            return;

        // Runs at most once per shellRestInterval, turning spring bones on only while the
        // rigidbody is awake.
        if (Time.time - t >= shellRestInterval)
        {
            for (int i = 0; i < length; i++)
            {
                bones[i].enabled = !rb.IsSleeping();
            }
            t = Time.time;
        }
    }

    /// <summary>
    /// Static registry filled in Awake and emptied in OnDestroy.
    /// </summary>
    public static List<Shell> allShells = new List<Shell>();

    public bool CurrentlySpearable() { return currentlySpearable; }
    public void SetCullByDistanceThresholdPassed(bool distanceThresholdPassed) { SetCulled(distanceThresholdPassed); }
    public Transform GetTransform() { return cachedSelfTransform; }
    public bool ShouldBeInCullableList { get { return true; } }
}
