/*
 * Handles the player's visuals and acts as a relay for animation-driven gameplay flags. It picks
 * the fork mesh, material and animator controller from save data, aims the eyes, toggles footstep,
 * swim and run-dust particles, and feeds climbing and snow values to shaders. Many small public
 * methods just forward to Player or set its flags, such as cancel windows, buffering, look lock
 * and air actions. Awake and Start run their setup once, guarded by hasInited. OnEnable refreshes
 * the fork and costume and restarts blinking, and ManagedUpdate runs the per-frame visual updates.
 * The groundMaterial index set by SetGroundMaterial is shared by footsteps, snow and run dust.
 * Ragdoll hands the body to a detached ragdoll object and deactivates this one.
 */
using DG.Tweening;
using NaughtyAttributes;
using Rewired;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class PlayerView : EntityView {
    public bool plunging;
    private Player _player;
    /// <summary>
    /// The first read caches entity cast to Player. When entity is unset it returns
    /// Player.singlePlayer without caching, so a later read can still pick up the cast once entity
    /// is assigned.
    /// </summary>
    public Player player {
        get {
            if (_player == null) {
                if (entity) {
                    _player = entity as Player;
                } else {
                    return Player.singlePlayer;
                }
            }
            return _player;
        }
        set { _player = value; }
    }
    public Transform hackSackMesh;
    public EyeTracker eyeTracker;
    public RagdollCollider ragdollCollider;
    public ParticleSystem rollFire;
    public Transform rollFireTF;
    [SerializeField] GameObject egg, heldItem;
    public Item eggPrefab;
    /// <summary>
    /// Set at the end of Start. After that, repeated Awake or Start calls return before base setup
    /// and before subscribing to OnUnlockCheck again.
    /// </summary>
    private bool hasInited;
    public RuntimeAnimatorController forklessController, standardController, deadController;

    public MeshFilter forkMF;
    public MeshRenderer forkMR;
    public Mesh[] forkMeshes;
    public Material[] forkMats;

    protected override void Awake() {
        if (hasInited)
            return;
        base.Awake();
        // Removed again in OnDestroy so the event does not keep calling a destroyed view.
        GameManager.events.OnUnlockCheck += CheckWeapon;
        this.meshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
    }

    protected void OnEnable() {
        // With unscaled time a puppet keeps animating while Time.timeScale is 0.
        if (isPuppet && anim) {
            anim.updateMode = AnimatorUpdateMode.UnscaledTime;
        }
        UpdateFork();
        costumehelper.UpdateCostume();
        // Unity stops this object's coroutines when it is deactivated, so restarting here on each
        // enable does not stack blink loops.
        StartCoroutine(BlinkRoutine());
    }

    public bool isPuppet;

    public Transform wavebreakerCamera;
    [System.Obsolete("CameraController has its own dispatchCamera now")]
    [HideInInspector] public Transform dispatchCamera;
    public Animator aggravation;
    public GameObject dropShadow;
    protected override void Start() {
        if (hasInited)
            return;
        base.Start();

        emissionModule = footstepsRunParticle.emission;
        // The result is discarded. The read forces the player getter to resolve and cache _player
        // during setup.
        _ = player.isPuppetPlayer;

        hasInited = true;
    }

    public void UpdateFork() {
        // The SpentRelic amount indexes forkMeshes and forkMats directly, so both arrays need an
        // entry for every reachable amount starting at 0.
        forkMF.sharedMesh = forkMeshes[CrabFile.current.inventoryData["SpentRelic"].amount];
        forkMR.sharedMaterial = forkMats[CrabFile.current.inventoryData["SpentRelic"].amount];
        // Without the BasicFork unlock, the forkless controller is used and the next line hides
        // the fork renderer.
        anim.runtimeAnimatorController = CrabFile.current.unlocks[SkillWorldUnlocks.BasicFork].unlocked ? standardController : forklessController;
        forkMR.enabled = CrabFile.current.unlocks[SkillWorldUnlocks.BasicFork].unlocked;
    }

    public void CanEndEmoteTrue() {
        Player.singlePlayer.canEndEmote = true;
    }

    public void CanEndEmoteFalse() {
        Player.singlePlayer.canEndEmote = false;
    }

    public void SetItemActive(int active) {
        // Takes an int rather than a bool. Only 1 shows the item; any other value hides it.
        heldItem.gameObject.SetActive(active == 1);
    }

    public void SetEggActive(int active) {

        egg.gameObject.SetActive(active == 1);
    }

    public void SpawnDroppedEgg() {
        Item i = Instantiate(eggPrefab, egg.transform.position, Quaternion.identity);
        // Moves the egg into the first level manager's current game scene when one exists;
        // otherwise it stays in the scene Instantiate put it in.
        if (LevelDirector.instance && LevelDirector.instance.levelManagers.Count > 0) {
            UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(i.gameObject, UnityEngine.SceneManagement.SceneManager.GetSceneByName(LevelDirector.instance.levelManagers[0].currentGameScene));
        }
        i.IgnoreCollisions(player, 1f);
        // Thrown backwards from the view's facing. Facing +Z gives a velocity of (0, 7, -12).
        i.rb.velocity = -transform.forward * 12 + Vector3.up * 7;
        i.rb.angularVelocity = UnityEngine.Random.insideUnitSphere * 10;
    }

    /// <summary>
    /// Spawns eggPrefab at the hacky sack mesh, detaches it, moves it to the game scene and throws
    /// it forward 20 and up 10, spinning about the view's right axis.
    /// </summary>
    public void SpawnDroppedHackysack() {
        Item i = Instantiate(eggPrefab, hackSackMesh.position, Quaternion.identity);
        i.transform.SetParent(null);
        LevelDirector.instance.MoveObjectToGameScene(i.gameObject);

        i.IgnoreCollisions(player, 1f);
        i.rb.velocity = transform.forward * 20 + Vector3.up * 10;
        i.rb.angularVelocity = transform.right * 20;
    }

    public void MakeInvincible(float time) {
        player.MakeInvincible(time);
    }

    public void TurnInvisible() {
        CameraController.instance.TurnPlayerInvisible(true);
    }

    public void TurnVisible() {
        CameraController.instance.TurnPlayerInvisible(false);
    }

    void AllowTechRoll() {
        player.canTechRoll = true;
    }

    void OnDestroy() {
        GameManager.events.OnUnlockCheck -= CheckWeapon;
    }

    public override void ManagedUpdate() {
        UpdateSnow();
        UpdateFootstepsRun();
        UpdateSwimmingVFX();
        base.ManagedUpdate();

        // Shadows are turned off only while the player is airborne and not climbing.
        mainRenderer.shadowCastingMode = !player.climbing && !player.onGround ? ShadowCastingMode.Off : ShadowCastingMode.On;

        // Eye target priority is the focused enemy, then the camera's potential focus target,
        // otherwise straight along the body's facing.
        if (eyeTracker != null) {
            if (player.focusedEnemy) {
                eyeTracker.transform.LookAt(player.focusedEnemy.GetFocusPos(), Vector3.up);
            } else {
                var potential = CameraController.instance.potentialFocusTarget;
                if (potential) {
                    eyeTracker.transform.LookAt(potential.GetFocusPos(), Vector3.up);
                } else {
                    eyeTracker.transform.transform.forward = player.view.transform.forward;
                }
            }
            // Limits the eyes to at most eyeTransformClamp degrees from the body rotation. With
            // the default 20, an enemy 50 degrees to the side turns the eyes 20 degrees.
            eyeTracker.transform.transform.rotation = Quaternion.RotateTowards(player.view.transform.rotation, eyeTracker.transform.transform.rotation, eyeTransformClamp);
            eyeTracker.UpdateEyes();
        }
    }

    /// <summary>
    /// Maximum angle in degrees between the eye tracker and the body facing.
    /// </summary>
    public float eyeTransformClamp = 20;

    IEnumerator BlinkRoutine() {
        while (true) {
            // Waits a random 2 to 6 seconds of scaled time, so no blinks fire while timeScale is
            // 0.
            yield return new WaitForSeconds(Random.Range(2f, 6f));
            anim.SetTrigger(blinkString);
        }
    }

    public void ActivateBubbleBulletArm() {
        bubbleBulletArm.SetActive(true);
        StartCoroutine(BubbleBulletArmRoutine());
    }

    /// <summary>
    /// Polls every frame and hides the arm as soon as player.attacking becomes false.
    /// </summary>
    IEnumerator BubbleBulletArmRoutine() {
        while (player.attacking) {
            yield return null;
        }
        bubbleBulletArm.SetActive(false);
    }

    public GameObject bubbleBulletArm;
    public ParticleSystem grabPerilParticle;
    public ParticleSystem crushPerilParticle;
    public ParticleSystem zapPerilParticle;
    public FMODUnity.StudioEventEmitter footstepEmitter;
    public ParticleSystem footstepsRunParticle;
    public ParticleSystem swimmingParticle;
    SkinnedMeshRenderer _meshRenderer;
    public const string playerPositionString = "PlayerPosition";
    const string climbingPositionString = "ClimbingPosition", climbingPinchString = "ClimbingPinch", blinkString = "Blink";

    /// <summary>
    /// Pinch amount from 0 to 1 sent to shaders. It moves 4 per second, so a full ramp takes 0.25
    /// seconds.
    /// </summary>
    float climbingT;

    public SkinnedMeshRenderer meshRenderer {
        get {
            if (this._meshRenderer == null) {
                this._meshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
            }
            return _meshRenderer;
        }
        set {
            _meshRenderer = value;
        }
    }

    void UpdateSnow() {
        if (player.climbing) {
            Shader.SetGlobalVector(climbingPositionString, player.climbFXSpot.position);
            climbingT = Mathf.Clamp01(climbingT + Time.deltaTime * 4);
            Shader.SetGlobalFloat(climbingPinchString, climbingT);
        } else if (climbingT > 0) {
            climbingT = Mathf.Clamp01(climbingT - Time.deltaTime * 4);
            Shader.SetGlobalFloat(climbingPinchString, climbingT);
        }
        bool shouldBeActive = player.onGround;
        // Snow stays on only for ground material indices 1, 2, 4, 8 and 13 while on the ground;
        // every other index turns it off.
        switch (groundMaterial) {
            case 01:
            case 02:
            case 04:
            case 08:
            case 13:
                break;
            default:
                shouldBeActive = false;
                break;
        }
        if (LightController.instance) {
            // The emission module writes through to the particle system, and the snow sprite's
            // visibility is kept in step with it.
            var emission = LightController.instance.snowParticleRenderer.emission;
            emission.enabled = shouldBeActive;
            LightController.instance.snowParticleSprite.enabled = emission.enabled;
        }
    }

    void UpdateSwimmingVFX() {
        // Swim particles follow player.gliding. The isPlaying checks keep Play and Stop from being
        // called every frame.
        if (player.gliding) {
            if (!swimmingParticle.isPlaying) {
                swimmingParticle.Play();
            }
        } else {
            if (swimmingParticle.isPlaying) {
                swimmingParticle.Stop();
            }
        }
    }

    public IEnumerator ObtainForkRoutine(bool firstFork, Vector3 lookPosition) {
        AudioManager.StopAreaMusic();
        AudioManager.StopSecondaryMusic();

        anim.runtimeAnimatorController = Player.singlePlayer.view.standardController;
        // Turns the player to face lookPosition horizontally, with the height difference removed.
        player.SnapLook((lookPosition - Player.singlePlayer.transform.position).ZeroY());

        UpdateFork();
        costumehelper.UpdateCostume();
        CameraController.instance.StartCutscene(grabbedForkCameraTransform, 0.6f, true, Ease.InOutCubic, blockControls: true);
        anim.Play(firstFork ? "CutsceneGrabFork" : "CutsceneUpgradeFork");

        AudioManager.PlayOneShot("Music/Music_ForkAcquired_Stinger", transform.position, false);
        yield return new WaitForSeconds(1);
        // Only the first fork starts chatter. Both paths then wait until no dialogue scene is
        // playing.
        if (firstFork) {
            DialogueManager.instance.StartChatter("GotCrabFork");
        }
        yield return null;
        while (DialogueManager.instance.playingScene) {
            yield return null;
        }
        if (firstFork) {
            TutorialPopup.ActivatePopUp(TutorialCollection.Tutorials.Sword, 0.5f);
            // Real-time wait, then hold while timeScale is 0, so the cutscene camera stays until
            // the tutorial popup's pause ends. Upgrades just wait 2 scaled seconds.
            yield return new WaitForSecondsRealtime(.6f);
            while (Time.timeScale == 0) {
                yield return null;
            }
        } else {
            yield return new WaitForSeconds(2f);
        }
        CameraController.instance.StopCutscene(0.6f, Ease.InOutCubic);
    }
    public Transform grabbedForkCameraTransform, keyItemCameraTransform;

    public IEnumerator ObtainMapPieceRoutine(Vector3 pos) {
        // Pauses area music rather than stopping it and resumes it at the end, unlike the fork
        // routine.
        AudioManager.SetMusicPaused(true);
        AudioManager.StopSecondaryMusic();
        anim.runtimeAnimatorController = Player.singlePlayer.view.standardController;

        anim.Play("CutsceneKeyItem");
        yield return null;
        // The camera cutscene starts one frame after the key item animation is played.
        CameraController.instance.StartCutscene(keyItemCameraTransform, 0.6f, true, Ease.InOutCubic, true);
        AudioManager.PlayOneShot("UI/UI_Item_Pickup_Map", transform.position, false);
        yield return new WaitForSeconds(1);
        while (DialogueManager.instance.playingScene) {
            yield return null;
        }
        CameraController.instance.StopCutscene(0.6f, Ease.InOutCubic);
        AudioManager.SetMusicPaused(false);
    }

    public CostumeHelper costumehelper;

    ParticleSystem.EmissionModule emissionModule;
    void UpdateFootstepsRun() {
        // Run dust needs ground materials 2 or 13, the player grounded with input enabled and
        // outside an air pocket, and sprinting, rolling or dodging.
        if (player.onGround && player.inputEnabled && !Player.inAirPocket && (player.sprinting || player.rolling || player.dodging) && (groundMaterial == 2 || groundMaterial == 13)) {
            if (!footstepsRunParticle.isPlaying) {
                footstepsRunParticle.Play();
            }
            if (!footstepsRunParticle.isEmitting) {
                var emission = footstepsRunParticle.emission;
                emission.enabled = true;
            }
        } else {
            // Only emission is switched off, so the system keeps playing and particles already
            // emitted finish naturally.
            if (footstepsRunParticle.isEmitting) {
                var emission = footstepsRunParticle.emission;
                emission.enabled = false;
            }
        }
    }

    public void AllowAttackBuffering() {
        // Opening the buffer window closes both cancel windows.
        player.canBufferAction = true;
        player.canAttackCancel = false;
        player.canNonAttackCancel = false;
    }

    public void AllowAttackCancelling() {
        player.canAttackCancel = true;
    }

    public void AllowNonAttackCancelling() {
        // A pending preventOneNonAttackCancel swallows exactly one allow call: that call clears
        // the flag, and the next call enables cancelling.
        if (player.preventOneNonAttackCancel) {
            player.preventOneNonAttackCancel = false;
        } else {
            player.canNonAttackCancel = true;
        }
    }

    public void DisableNonAttackCancelling() {
        player.canNonAttackCancel = false;
    }

    public void AllowAirAttack() {
        player.airActioned = false;
    }

    public void TryHeavyAttack() {
        player.TryHeavyAttack();
    }

    public void Drink() {
        Drink(false, true);
    }

    /// <summary>
    /// Acts only while drinking or when forced. Clearing drinking first means a second call in the
    /// same drink heals nothing.
    /// </summary>
    public void Drink(bool force, bool consumeEgg) {
        if (player.drinking || force) {
            player.drinking = false;
            if (consumeEgg) {
                player.healthyEggCount -= 1;
            }
            float heal = 15;
            // The sprout count is clamped to 1 to 10 as the index, so flaskHealAmount needs at
            // least 11 entries. With baseHealth 100 and an entry of 0.25, heal is 15 + 25 = 40.
            heal += player.baseHealth * player.stats.flaskHealAmount[Mathf.Clamp(CrabFile.current.inventoryData["Heartkelp Sprout"].amount, 1, 10)];
            // The stowaway modifier is clamped to -1 to 2: -1 zeroes the heal and 2 triples it. A
            // value of 0.5 turns 40 into 60, and bleached then cuts it to 12.
            float extra = heal * Mathf.Clamp(PassengerManager.instance.totalStowawayMods.GetStowawayModValue(StowawayModType.HeartkelpPodStrength), -1f, 2);
            heal += extra;
            if (player.bleached) {
                heal *= .2f;
            }
            PlayVFX(19);
            int healVal = Mathf.RoundToInt(heal);
            player.Heal(healVal);
            player.PlanktonRegen(StowawayModType.UmamiRestoredOnHeal);
            AudioManager.PlayOneShot("PlayerHeal_Proc", transform.position);
            CrabFile.current.locationData.analytics.timesHealedSinceLastRest++;
        }
    }

    float lastPlayedFootstep;

    public ParticleSystem footstepPoof;

    public override void PlayFootstep() {
        // Throttled to one footstep per 0.15 seconds of game time, and only while grounded with
        // nonzero walk input.
        if ((player.onGround) && player.currentWalkVector.magnitude > 0 && lastPlayedFootstep + 0.15f < Time.time) {
            lastPlayedFootstep = Time.time;
            footstepEmitter.Play();
            footstepEmitter.SetParameter("footstepParam", (float)groundMaterial);
            footstepEmitter.EventInstance.getParameterByName("footstepParam", out var currentMaterial);
            footstepPoof.Play();
        }
    }

    public void PlayFootstepQuick() {
        // Shares lastPlayedFootstep with PlayFootstep, so either one resets the other's throttle.
        // This one uses a 0.05 second gap and sets the ground parameter before playing.
        if ((player.onGround) && player.currentWalkVector.magnitude > 0 && lastPlayedFootstep + 0.05f < Time.time) {
            lastPlayedFootstep = Time.time;
            footstepEmitter.SetParameter("footstepParam", (float)groundMaterial);
            footstepEmitter.EventInstance.getParameterByName("footstepParam", out var currentMaterial);
            footstepEmitter.Play();
            footstepPoof.Play();
        }
    }

    public void ForceAttackLunge() {
        player.ForceAttackLunge();
    }

    public void AllowAttackLunge() {
        player.AllowAttackLunge();
    }

    public void SpendAttackUmami() {
        player.SpendAttackUmami();
    }

    public void ShellAbilitySpendUmami() {
        // With Housewarming unlocked, the first ability use per equipped shell is free: it marks
        // the shell used and empties the HUD bar. After that, umami is spent normally.
        if (CrabFile.current.unlocks[SkillTreeUnlocks.Housewarming].unlocked && player.HasEquippedShell && !player.equippedShell.housewarmingUsed) {
            player.equippedShell.housewarmingUsed = true;
            GUIManager.instance.HUD.housewarmingUmamiBar.SetAmount(0, false);
            GUIManager.instance.HUD.UpdateShellAbilityUsable(player.equippedShell);
        } else {
            player.SpendAttackUmami();
        }
    }

    public void AirAttackJump(string additional) {
        // The clamped dot of walk input and look direction scales the horizontal push, so input
        // pointing away from the look direction adds nothing. Vertical speed is replaced, not
        // added to.
        var dot = Mathf.Clamp01(Vector3.Dot(player.GetCameraRelativeWalkVector(), player.lookVector));
        player.rb.velocity = new Vector3(player.rb.velocity.x, player.stats.airAttackJumpVelocity, player.rb.velocity.z);
        player.rb.AddForce(player.GetCameraRelativeWalkVector().ZeroY().normalized * player.stats.airAttackXZForce * dot, ForceMode.VelocityChange);
    }

    public void AirAttackJumpStrong(string additional) {
        var dot = Mathf.Clamp01(Vector3.Dot(player.GetCameraRelativeWalkVector(), player.lookVector));
        // Keeps horizontal velocity and zeroes vertical velocity.
        player.rb.velocity = new Vector3(player.rb.velocity.x, 0, player.rb.velocity.z);
    }
    public void AirAttackDownStrong(string additional) {
        // Keeps 10% of horizontal speed and drives downward at four times the jump velocity, so a
        // jump velocity of 5 gives -20.
        player.rb.velocity = new Vector3(player.rb.velocity.x * .1f, -player.stats.airAttackJumpVelocity * 4, player.rb.velocity.z * .1f);
    }

    /// <summary>
    /// Ground type index from SetGroundMaterial. It is sent to FMOD as footstepParam and gates the
    /// snow and run-dust effects.
    /// </summary>
    int groundMaterial;

    public void InvokePeril() {
        grabPerilParticle.Play();
        anim.SetTrigger("Peril");
        AudioManager.PlayOneShot("Peril", null);
    }

    public void InvokeCrushPeril() {
        crushPerilParticle.Play();
        anim.SetTrigger("Peril");
        AudioManager.PlayOneShot("Peril", null);
    }

    public void InvokeZapPeril() {
        zapPerilParticle.Play();
        anim.SetTrigger("Peril");
        AudioManager.PlayOneShot("Peril", null);
    }

    public void ThrowSpear() {
        player.ThrowSpear();
    }

    public void TryAimAtFocusedEnemy() {
        // Snaps the look horizontally toward the focused enemy; with no focused enemy nothing
        // changes.
        if (player.focusedEnemy) {
            player.SnapLook(player.VectorToEntity(player.focusedEnemy).ZeroY().normalized);
        }
    }

    public void SetGroundMaterial(int index) {
        groundMaterial = index;
    }

    public void Die() {
        anim.enabled = false;
    }

    /// <summary>
    /// Empty until Ragdoll fills it, so ApplyForceToRagdoll before a ragdoll does nothing.
    /// </summary>
    Rigidbody[] ragdollBodies = new Rigidbody[0];
    [BoxGroup("Ragdoll")]
    public Rigidbody fork;
    [BoxGroup("Ragdoll")] public Ragdoll ragdoll;
    public void Ragdoll(Vector3 knockback) {
        Destroy(dropShadow.gameObject);
        // Halves knockback and quarters its vertical part, so (10, 8, 0) becomes (5, 2, 0).
        knockback *= .5f;
        knockback.y *= .5f;

        ragdoll.gameObject.SetActive(true);
        ragdoll.transform.SetParent(null);
        SkinnedMeshRenderer newR = ragdoll.GetComponentInChildren<SkinnedMeshRenderer>();
        // Copies the live materials and property block so the detached ragdoll looks like the
        // current player.
        newR.materials = mainRenderer.materials;
        newR.SetPropertyBlock(mpb);

        // Runs on GameManager because this object is deactivated at the end of Ragdoll, which
        // would stop its own coroutines.
        GameManager.instance.StartCoroutine(RagdollRoutine());
        ragdollBodies = ragdoll.GetComponentsInChildren<Rigidbody>();
        for (int i = 0; i < ragdollBodies.Length; i++) {
            ragdollBodies[i].AddForce(knockback, ForceMode.VelocityChange);
        }
        player.rb.isKinematic = true;
        // The fork becomes a free physics body with its collider off, random forces and twice the
        // knockback, and is destroyed after 8 seconds.
        fork.isKinematic = false;
        fork.GetComponent<Collider>().enabled = false;
        fork.transform.SetParent(null);
        fork.interpolation = RigidbodyInterpolation.Interpolate;
        RandomForces r = fork.gameObject.AddComponent<RandomForces>();
        r.rb = fork;
        r.useGravity = true;
        r.gravity = 2;
        r.randomForce = 30;
        fork.AddForce(knockback * 2, ForceMode.VelocityChange);
        Destroy(fork.gameObject, 8);

        gameObject.SetActive(false);
    }

    IEnumerator RagdollRoutine() {
        // Keeps the PlayerPosition shader global on the ragdoll until the ragdoll object is
        // destroyed.
        while (ragdoll) {
            Shader.SetGlobalVector(playerPositionString, ragdoll.transform.position);
            yield return null;
        }
    }

    public void ApplyForceToRagdoll(Vector3 knockback) {
        for (int i = 0; i < ragdollBodies.Length; i++) {
            ragdollBodies[i].AddForce(knockback, ForceMode.VelocityChange);
        }
    }

    public void SetWeaponActive(bool choice) {
        forkMR.gameObject.SetActive(choice);
    }
    /// <summary>
    /// The unlock data argument is ignored. The fork state is re-read from the current save every
    /// time.
    /// </summary>
    public void CheckWeapon(UnlockableData data) {
        UpdateFork();
        if (CrabFile.current.unlocks[SkillWorldUnlocks.BasicFork].unlocked) {
            SetWeaponActive(true);
        } else {
            SetWeaponActive(false);
        }
    }


    public void PocketShellTrigger() {
        if (player.statusEffects.pocketShell) {
            // Matches the exact PocketShell type, so a subclass of it would not be found.
            var effect = player.statusEffects.currentEffects.Find((x) => x.GetType() == typeof(PocketShell));
            PocketShell pocketShell = effect as PocketShell;
            if (pocketShell == null) {
                PelbeLia.Teltavex.LogError("NO SHELL IN POCKET", null);
                return;
            }
            PocketShellOut(pocketShell.shell);
        } else {
            PocketShellIn();
        }
    }

    public void LockLook() {
        player.lockLook = true;
    }

    public void UnlockLook() {
        player.lockLook = false;
    }

    public void PocketShellIn() {
        print("Shell In");
        anim.SetTrigger("PocketShellIn");
    }

    public void PocketShellOut(Shell shell) {
        print("Shell Out: ");
        anim.SetTrigger("PocketShellOut");
    }

    public void PocketShellEffectEnd() {
        // Removes the first exact PocketShell effect from Player.singlePlayer; when none is
        // present, nothing happens.
        var effect = player.statusEffects.currentEffects.Find((x) => x.GetType() == typeof(PocketShell));
        PocketShell pocketShell = effect as PocketShell;
        pocketShell?.Remove(Player.singlePlayer);
    }

    private void PlayEggFX() {

    }
}
