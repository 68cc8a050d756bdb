/*
 * Runs the shell techniques that an UmamiAttack selects for the player. InvokeTech enforces a
 * short cooldown and switches on the attack's ShellTech. It then either acts at once or starts
 * BlockingShellAbilityRoutine, which gets the player blocking and then calls the named method by
 * string. The returned flag tells the caller whether the item is consumed; several buff techs
 * return false while their effect is already active. Coroutines such as ShardsRoutine,
 * EjectSequence and ActivateDecoyRoutine sequence timed effects on the cached player. activeShards
 * is shared state that keeps the player forced into blocking while shards exist.
 */
using PelbeLia;
using FMOD.Studio;
using System.Collections;
using UnityEngine;

public class TechHolder : MonoBehaviour
{
    private PlayerView view;
    private PlayerStats stats;
    private Player player;
    [NaughtyAttributes.ReadOnly]
    public Shell pocketShell;

    [HideInInspector]
    public UmamiAttack attack;

    public GameObject shards;

    public ParticleSystem summonShockParticle;
    public ParticleSystem shockParticle;
    public ParticleSystem smokescreenParticle;

    public GameObject[] royalWave;

    public ProjectileEntity[] eelectrocute;

    public GameObject[] summonTentacle;

    public Shell[] spectralShell;
    /// <summary>
    /// InvokeTech refuses every tech before this Time.time. It is pushed forward by
    /// shellAbilityCooldownTime when a tech is consumed, and again when a blocking ability fires.
    /// </summary>
    private float shellAbilityCooldown = 0f;
    private static float shellAbilityCooldownTime = 0.35f;
    [HideInInspector]
    public ParticleSystem activeStaticParticle;
    [HideInInspector]
    public StaticShock activeStatic;

    /// <summary>
    /// Members are plain ints in declaration order, so inserting or reordering members changes what
    /// any stored value means.
    /// </summary>
    public enum ShellTech {None, PopOff, Shellshock, Overdrive, Eject, Munch, Shards, Stomp, Cleanse, Decoy, Juggernaut, Bubbly, Freeze, DrunkenClaw, Smokescreen, MorningBuzz, Fortify, Twinkle, Shoot, Rollout, Ding, PartyTime, SummonShell, TwistTop, Probiotic, AnotherChance, Twinkle2};

    /// <summary>
    /// InvokeTech and every tech method use these cached references, so they need Start to have run
    /// first.
    /// </summary>
    private void Start()
    {
        view = Player.singlePlayer.view;
        stats = Player.singlePlayer.stats;
        player = Player.singlePlayer;
    }

    private int dingCounter = 0;

    /// <summary>
    /// Seconds allowed from the first ding of a run; a ding later than this restarts the count.
    /// </summary>
    private float dingCounterExplodeWindow = 5f;

    /// <summary>
    /// Zero means no run has begun yet.
    /// </summary>
    private float dingTimerStart;

    /// <summary>
    /// Invokes the associated shell tech.
    /// </summary>
    /// <param name="attack"></param>
    /// <returns> True if technique item should be consumed; false otherwise.</returns>
    public bool InvokeTech(UmamiAttack attack)
    {
        // During cooldown nothing happens and false is returned, so the caller keeps the item.
        if (Time.time < shellAbilityCooldown){
            return false;
        }
        bool consumed = false;
        
        // Stored so Munch and Twinkle can read attack.amount. Munch runs later through Invoke, so
        // this must be set before its routine starts.
        this.attack = attack;
        switch (attack.shellTech)
        {
            case TechHolder.ShellTech.None:
                // With no tech, the attack's named trigger is played if there is one, and the
                // result of Player.Attack decides consumption.
                if (attack.triggerName != "")
                {
                    consumed = player.Attack(attack.triggerName, attack.umamiCost, Player.BufferedAction.ACTIONTYPE.UMAMIATTACK);
                }
                break;
            case TechHolder.ShellTech.PopOff:
                BlockAttack();
                consumed = true;
                break;
            case TechHolder.ShellTech.TwistTop:
                TwistTop();
                consumed = true;
                break;
            case TechHolder.ShellTech.SummonShell:
                consumed = SummonShell();
                break;
            case TechHolder.ShellTech.Bubbly:
                Bubbly();
                consumed = true;
                break;
            case TechHolder.ShellTech.AnotherChance:
                consumed = AnotherChance();
                break;
            case TechHolder.ShellTech.PartyTime:
                PartyTime();
                consumed = true;
                break;
            case TechHolder.ShellTech.Freeze:
                Freeze();
                consumed = true;
                break;
            case TechHolder.ShellTech.Shellshock:
                StartCoroutine(ShellshockRoutine());
                consumed = true;
                break;
            case TechHolder.ShellTech.Munch:
                // Techs started through BlockingShellAbilityRoutine count as consumed as soon as
                // the routine starts, before it knows whether blocking succeeds.
                StartCoroutine(BlockingShellAbilityRoutine(nameof(Munch), 0.30f, 0.7f));
                consumed = true;
                break;
            case TechHolder.ShellTech.Probiotic:
                StartCoroutine(BlockingShellAbilityRoutine(nameof(Probiotic), 0.30f, 0.7f));
                consumed = true;
                break;
            case TechHolder.ShellTech.Shards:
                StartCoroutine(BlockingShellAbilityRoutine(nameof(Shards), 0.1f, 0.7f));
                consumed = true;
                break;
            case TechHolder.ShellTech.Stomp:
                Stomp();
                consumed = true;
                break;
            case TechHolder.ShellTech.Cleanse:
                StartCoroutine(BlockingShellAbilityRoutine(nameof(Cleanse), 0.3f, 0.7f));
                consumed = true;
                break;
            case TechHolder.ShellTech.Eject:
                StartCoroutine(BlockingShellAbilityRoutine(nameof(Eject), 0.15f, 0.7f));
                consumed = true;
                break;
            case TechHolder.ShellTech.Decoy:
                Decoy();
                consumed = true;
                break;
            case TechHolder.ShellTech.Juggernaut:
                consumed = Juggernaut();
                break;
            case TechHolder.ShellTech.DrunkenClaw:
                consumed = DrunkenClaw();
                break;
            case TechHolder.ShellTech.MorningBuzz:
                consumed = MorningBuzz();
                break;
            case TechHolder.ShellTech.Smokescreen:
                consumed = Smokescreen();
                break;
            case TechHolder.ShellTech.Fortify:
                consumed = Fortify();
                break;
            case TechHolder.ShellTech.Twinkle:
                Twinkle();
                consumed = true;
                break;
            case TechHolder.ShellTech.Twinkle2:
                Twinkle2();
                consumed = true;
                break;
            case TechHolder.ShellTech.Shoot:
                StartCoroutine(BlockingShellAbilityRoutine(nameof(Shoot), 0.3f, 0.7f));
                consumed = true;
                break;
            case TechHolder.ShellTech.Ding:
                StartCoroutine(BlockingShellAbilityRoutine(nameof(Ding), 0.3f, 0.7f));
                consumed = true;
                break;
            case TechHolder.ShellTech.Rollout:
                if(player.visuallyGrounded && !player.isSpeedRolling){

                    StartCoroutine(BlockingShellAbilityRoutine(nameof(Rollout), 0.1f, 2f));
                    consumed = true;
                }
                consumed = false; // disabled rollout tech
                break;
            default:
                break;
        }

        // Only consumed techs start the cooldown, so a tech that returned false can be retried at
        // once.
        if (consumed) shellAbilityCooldown = Time.time + shellAbilityCooldownTime;

        return consumed;
    }

    public IEnumerator ShellshockRoutine()
    {
        player.view.anim.SetTrigger("BuffFork");
        player.view.anim.SetFloat("BuffSpeed", 1);
        // The shock waits 0.7 seconds for the buff animation before taking effect.
        yield return new WaitForSeconds(0.7f);
        ParticleManager.instance.Spawn(summonShockParticle.gameObject, player.transform.position);
        player.view.PlaySound("ShellAbilities/ShellShock");
        player.view.ShellAbilitySpendUmami();

        // A flashlight shell is switched on as part of the shock.
        if (player.HasEquippedShell && player.equippedShell is FlashlightShell)
        {
            (player.equippedShell as FlashlightShell).Activate();
        }

        // Only one StaticShock is added per player. A second Shellshock while one exists still
        // plays its effects and spends umami, but adds no component or particle.
        if (!player.GetComponent<StaticShock>())
        {
            activeStatic = player.gameObject.AddComponent<StaticShock>();
            activeStatic.shell = player.equippedShell;

            // The particle is parented to the equipped shell so it moves with it. It is then
            // placed at the shell's center with zeroed local rotation.
            activeStaticParticle = Instantiate(shockParticle, player.equippedShell.transform);
            activeStaticParticle.transform.position = player.equippedShell.GetCenter();
            activeStaticParticle.transform.localEulerAngles = Vector3.zero;

            activeStatic.staticParticle = activeStaticParticle;
        }
    }

    public bool SummonShell()
    {
        // Refused while a spectral shell is active, so nothing is spent and InvokeTech does not
        // consume the item.
        if (player.statusEffects.spectralShell) return false;
        player.AttemptBuff(new SpectralShell());
        player.view.PlaySound("Player/Tech/Stinger");

        return true;
    }

    public bool AnotherChance()
    {
        if (player.statusEffects.anotherChance) return false;
        player.view.ShellAbilitySpendUmami();
        player.StopBlocking(true, true);
        player.AttemptBuff(new AnotherChance());
        

        return true;
    }

    public void Ding()
    {
        // The first ding starts the timing window. Example: with dings at 0, 1 and 7 seconds, the
        // third comes after 0 plus 5, so the window restarts there and the count becomes 1.
        if(dingTimerStart == 0f){
            dingTimerStart = Time.time;
        }else if(Time.time > dingTimerStart+dingCounterExplodeWindow){
            //too slow, reset counter
            dingTimerStart = Time.time;
            dingCounter = 0;
        }

        dingCounter++;
        // The ninth ding inside one window destroys the equipped shell with an eject explosion
        // instead of the normal ding. The counter is not cleared here, so later dings skip this
        // branch until a timeout restarts the count.
        if (dingCounter == 9)
        {
            Explosion.Create(ParticleManager.instance.explodeEject, player, Player.singlePlayer.equippedShell.GetCenter());
            Player.singlePlayer.equippedShell.Die(new HitEvent(Player.singlePlayer.equippedShell));
            player.view.ShellAbilitySpendUmami();

            AchievementThrower.LookupAcheivement("DingDingDing").SetValue(1);

            return;
        }
        player.view.anim.SetTrigger("Rattle");
        Explosion.Create(ParticleManager.instance.explodeDing, player, player.GetCenter());
        player.view.ShellAbilitySpendUmami();

    }

    public void Bubbly()
    {
        player.view.ShellAbilitySpendUmami();
        player.StopBlocking(true, true);
        // The two values are a quarter of jumpForce and minus twice jumpForce; with jumpForce 20
        // they are 5 and -40.
        player.AttemptBuff(new ExplosionStatusEffect(ParticleManager.instance.explodeBubbly, player.stats.jumpForce * 0.25f, -player.stats.jumpForce * 2f), false, 2f);
    }

    private void Munch()
    {
        if (player.equippedShell)
        {
            // The shell takes attack.amount damage and the player heals the same amount; with an
            // amount of 10, the shell loses 10 and the player gains 10. A shell that dies from
            // this is broken off.
            player.equippedShell.TakeDamage(attack.amount);

            if (player.equippedShell.dead)
            {
                player.BreakShell();
            }

            player.view.anim.SetTrigger("Rattle");
            player.Heal(attack.amount);

            player.view.PlaySound("ShellAbilities/Healing");
            player.view.PlayVFX(19);
        }
    }

    [HideInInspector]
    public Shards activeShards;
    bool shardLoopPlaying = false;
    /// <summary>
    /// Refuses while shards from an earlier use are still referenced. Invoke discards this return
    /// value, so refusal only skips the routine.
    /// </summary>
    private bool Shards()
    {
        if (activeShards) return false;
        StartCoroutine(ShardsRoutine());
        return true;
    }

    /// <summary>
    /// Attaches a shards object under the shell for up to five seconds. Each frame it checks for
    /// the conditions that end it.
    /// </summary>
    private IEnumerator ShardsRoutine()
    {
        shardLoopPlaying = false;
        player.view.PlaySound("ShellAbilities/ShardStart");
        CameraController.instance.Shake(3f);

        Player.singlePlayer.view.ShellAbilitySpendUmami();
        Shell shardedShell = Player.singlePlayer.equippedShell;

        activeShards = Instantiate(shards, player.shellTransform).GetComponent<Shards>();
        activeShards.transform.localPosition = Vector3.zero;
        activeShards.transform.localRotation = Quaternion.identity;

        float lifeTime = 5f;

        StartCoroutine(FlashShardsRoutine(activeShards, lifeTime));

        float timeoutTime = Time.time + lifeTime;
        // The loop ends when the shards object is destroyed or disabled, or at one of the breaks
        // below.
        while (activeShards && activeShards.enabled)
        {
            // The walk sound follows movement: it starts above 0.25 input magnitude and stops at
            // or below it. shardLoopPlaying prevents repeated starts and stops.
            if (player.currentWalkVector.magnitude > 0.25f && !shardLoopPlaying)
            {
                shardLoopPlaying = true;
                AudioManager.StartLoop("ShellAbilities/ShardWalk", player.transform);
            }
            else if (player.currentWalkVector.magnitude <= 0.25f && shardLoopPlaying)
            {
                shardLoopPlaying = false;
                AudioManager.StopLoop("ShellAbilities/ShardWalk", player.transform, STOP_MODE.ALLOWFADEOUT);
            }


            // Being grabbed breaks the shards with damage, and is checked before the other exit
            // conditions.
            if (Player.singlePlayer.grabbed)
            {
                shardLoopPlaying = false;
                activeShards.BreakAndDealDamage();
                break;
            }
            // Swapping shells, dodging, leaving block or passing the five second timeout breaks
            // the shards without the damage call.
            if (shardedShell != Player.singlePlayer.equippedShell || Player.singlePlayer.dodging || !Player.singlePlayer.blocking || Time.time > timeoutTime)
            {
                shardLoopPlaying = false;
                activeShards.Break();
                break;
            }

            yield return null;
        }

        AudioManager.StopLoop("ShellAbilities/ShardWalk", player.transform, STOP_MODE.ALLOWFADEOUT);
        // activeShards stays set for 0.2 seconds after breaking. During that time Shards keeps
        // refusing and BlockingShellAbilityRoutine keeps holding the block.
        yield return new WaitForSeconds(0.2f);
        activeShards = null;
    }
    /// <summary>
    /// Flashing starts two seconds before the end. With lifeTime 5, flashes come at 3, 3.5, 4,
    /// 4.25, 4.5 and 4.75 seconds, each only if the passed shards object still exists.
    /// </summary>
    private IEnumerator FlashShardsRoutine(Shards activeShards, float lifeTime)
    {
        yield return new WaitForSeconds(lifeTime - 2f);
        if (activeShards)
        {
            activeShards.view.Flash();
            yield return new WaitForSeconds(0.5f);
        }
        if (activeShards)
        {
            activeShards.view.Flash();
            yield return new WaitForSeconds(0.5f);
        }
        if (activeShards)
        {
            activeShards.view.Flash();
            yield return new WaitForSeconds(0.25f);
        }
        if (activeShards)
        {
            activeShards.view.Flash();
            yield return new WaitForSeconds(0.25f);
        }
        if (activeShards)
        {
            activeShards.view.Flash();
            yield return new WaitForSeconds(0.25f);
        }
        if (activeShards)
        {
            activeShards.view.Flash();
            yield return new WaitForSeconds(0.25f);
        }
    }

    private void Stomp()
    {
        player.view.ShellAbilitySpendUmami();
        player.view.anim.SetTrigger("BlockStomp");
    }

    private void Cleanse()
    {
        player.view.PlaySound("ShellAbilities/Cleanse");
        player.view.PlayVFX(20);
        player.view.anim.SetTrigger("Rattle");
        
        // Heals a fifth of the summed afflictions before they are cleared; afflictions of 10, 0,
        // 5, 0 and 5 heal 4. Reversing these two calls would heal nothing.
        player.Heal((player.fearAffliction + player.gunkAffliction + player.venomAffliction + player.scourAffliction + player.bleachAffliction) * 0.2f);
        player.ResetAfflictions();
        player.view.ShellAbilitySpendUmami();
    }

    private void BlockAttack()
    {
        player.view.ShellAbilitySpendUmami();
        player.StopBlocking(false,false);
        player.Attack("BlockAttack", 100, Player.BufferedAction.ACTIONTYPE.ATTACK);
        player.view.AllowAirAttack();
    }
    private void TwistTop()
    {
        Teltavex.LogError("Why are we twisting??");
        player.view.ShellAbilitySpendUmami();
        player.StopBlocking(false,false);
        player.Attack("TwistTop", 100, Player.BufferedAction.ACTIONTYPE.ATTACK);
    }

    private void Eject()
    {
        StartCoroutine(EjectSequence());
    }
    private void Twinkle()
    {
        // Like Munch, this damages the shell by attack.amount and breaks it if it dies, but it
        // heals nothing and then launches the twinkle.
        player.equippedShell.TakeDamage(attack.amount);

        if (player.equippedShell.dead)
        {
            player.BreakShell();
        }

        player.view.anim.SetTrigger("Rattle");
        player.LaunchTwinkle();
        player.view.ShellAbilitySpendUmami();
    }
    private void Twinkle2()
    {
        player.LaunchTwinkle();
        player.view.ShellAbilitySpendUmami();
    }
    private void Shoot()
    {
        player.ShootGun();
        player.view.ShellAbilitySpendUmami();
    }

    /// <summary>
    /// Gets the player blocking, then runs the ability named by s. If the player is not already
    /// blocking, TestBlock is tried. On success the routine waits delay seconds; on failure it ends
    /// and the ability never runs.
    /// </summary>
    private IEnumerator BlockingShellAbilityRoutine(string s, float delay = 0.3f, float forcedBlockTime = 0.7f)
    {
        if (!player.blocking)
        {
            if (player.TestBlock(false, true))
            {
                yield return new WaitForSeconds(delay);
            }
            else
            {
                yield break;
            }
        }

        // One extra check in case they're doing something dumb (like getting shelled)
        if (player.inputEnabled)
        {
            // The block is held for forcedBlockTime, and the cooldown restarts from when the
            // ability fires rather than from when InvokeTech was called.
            player.SetForcedBlockTime(forcedBlockTime);
            shellAbilityCooldown = Time.time + shellAbilityCooldownTime;
            // Invoke finds a method of this component by name. Each nameof passed in must stay a
            // parameterless method here, and any return value is lost.
            Invoke(s, 0);
        }

        yield return null;

        // While shards exist, the block is renewed for 0.2 seconds every physics step, so the
        // player stays blocking until ShardsRoutine clears the field.
        while (activeShards)
        {
            player.SetForcedBlockTime(0.2f);
            yield return new WaitForFixedUpdate();
        }
    }
    
    private void Rollout()
    {
        player.ChargeRollout();
    }

    /// <summary>
    /// Stops the player, detaches the equipped shell, launches the player upward and blows the
    /// shell up after four beeps.
    /// </summary>
    private IEnumerator EjectSequence()
    {
        player.blockControls = true;
        player.MakeInvincible(1.5f);
        // Velocity is divided by 1.25 each frame until it is under 0.1. From 10 units per second
        // this takes 21 frames, with controls blocked the whole time.
        while (player.rb.velocity.magnitude > 0.1f)
        {
            player.rb.velocity /= 1.25f;
            yield return new WaitForEndOfFrame();
        }
        player.StopRolling();

        // Keeps horizontal velocity and sets upward speed to a fifth of jumpForce.
        player.rb.velocity = new Vector3(player.rb.velocity.x, stats.jumpForce / 5f, player.rb.velocity.z);

        player.view.ShellAbilitySpendUmami();

        player.anim.Play("Eject");
        yield return new WaitForSeconds(0.5f);
        // The shell reference is taken before SwapShell so the detached shell can still be flashed
        // and destroyed.
        Shell explosiveShell = player.equippedShell;

        explosiveShell.rb.useGravity = false;
        explosiveShell.rb.mass = 50;

        player.SwapShell(null, true, false);
        yield return null;

        CameraController.instance.Shake(5f);
        player.EjectJump();
        yield return null;

        player.transform.Translate(Vector3.up * 1.5f);
        player.rb.AddForce(Vector3.up * 20, ForceMode.Impulse);

        StartCoroutine(FloatRoutine());

        player.view.PlaySound("ShellAbilities/BombsAwayJumpOnly");

        // Controls return once the player is airborne, before the countdown beeps.
        player.blockControls = false;
        explosiveShell.view.Flash();
        player.view.PlaySound("ShellAbilities/BombsAwayBeep");

        // Beeps come 0.2, 0.2, 0.1 and 0.1 seconds apart, so the explosion lands 0.6 seconds after
        // the first one.
        yield return new WaitForSeconds(0.2f);

        explosiveShell.view.Flash();
        player.view.PlaySound("ShellAbilities/BombsAwayBeep");

        yield return new WaitForSeconds(0.2f);

        explosiveShell.view.Flash();
        player.view.PlaySound("ShellAbilities/BombsAwayBeep");

        yield return new WaitForSeconds(0.1f);

        explosiveShell.view.Flash();
        player.view.PlaySound("ShellAbilities/BombsAwayBeep");

        yield return new WaitForSeconds(0.1f);

        Explosion.Create(ParticleManager.instance.explodeEject, player, explosiveShell.GetCenter());
        explosiveShell.Die(new HitEvent(explosiveShell));

        yield return new WaitForSeconds(0.15f);

        GameManager.instance.SlowMo(0.1f, 0.5f);

        yield return null;
    }

    private IEnumerator FloatRoutine()
    {
        float runningTime = 0f;
        while(runningTime < 1f)
        {
            runningTime += Time.fixedDeltaTime;

            // For about one second of physics steps, any step where the player is falling scales
            // the whole velocity, horizontal included, by 0.8. Rising motion is left alone.
            if (player.rb.velocity.y < 0)
            {
                player.rb.velocity *= 0.8f;
            }

            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Calls Explosion.CreateDisabled with the matching explosion for Freeze, Eject and Shellshock;
    /// any other tech does nothing.
    /// </summary>
    public void InitializePooledParticle(TechHolder.ShellTech shellTech)
    {
        switch (shellTech)
        {
            case ShellTech.Freeze:
                Explosion.CreateDisabled(ParticleManager.instance.explodeFreeze);
                break;
            case ShellTech.Eject:
                Explosion.CreateDisabled(ParticleManager.instance.explodeEject);
                break;
            case ShellTech.Shellshock:
                Explosion.CreateDisabled(ParticleManager.instance.explodeShellshock);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Applies a spring-like torque toward goalRot, measured from this object's transform. The
    /// torque runs along the rotation axis, equal to the angle in radians times strength, minus
    /// angular velocity times damp. A 90 degree offset with strength 10 gives about 15.7 before
    /// damping.
    /// </summary>
    private void StepTowardUprightForce(Rigidbody rb, Quaternion goalRot, float strength, float damp)
    {
        Quaternion currentRot = transform.rotation;
        Quaternion rot = ShortestRotation(goalRot, currentRot);

        rot.ToAngleAxis(out float angle, out Vector3 axis);
        axis.Normalize();
        float rad = angle * Mathf.Deg2Rad;

        rb.AddTorque(axis * (rad * strength) - rb.angularVelocity * damp);
    }

    private static Quaternion ShortestRotation(Quaternion a, Quaternion b)
    {
        // A quaternion and its negation give the same orientation. When the dot product is
        // negative, b is negated so the result takes the shorter way round.
        if (Quaternion.Dot(a, b) < 0)
        {
            return a * Quaternion.Inverse(Multiply(b, -1));
        }
        else return a * Quaternion.Inverse(b);
    }
    private static Quaternion Multiply(Quaternion input, float scalar)
    {
        return new Quaternion(input.x * scalar, input.y * scalar, input.z * scalar, input.w * scalar);
    }

    private void Decoy()
    {
        player.view.ShellAbilitySpendUmami();
        StartCoroutine(ActivateDecoyRoutine());
    }
    /// <summary>
    /// Leaves the current shell behind as a wackable decoy while the player, intangible for one
    /// second, jumps away.
    /// </summary>
    public IEnumerator ActivateDecoyRoutine()
    {
        player.StopRolling();
        player.StopBlocking(false, true);
        GameManager.instance.SlowMo(0.2f, 0.5f);
        Shell decoyShell = player.equippedShell;
        player.MakeIntangible(1f);
        Player.singlePlayer.statusEffects.AddStatusEffect(new ElusivePrey(GlobalSettings.settings.statusEffects.elusivePreyDuration));

        player.EjectJump();

        view.PlaySound("ShellAbilities/Decoy");
        player.SwapShell(null, true, false);
        decoyShell.SpawnShellOnDeath(true);

        player.RemoveCollidersFromDictionary();
        player.AddCollidersToDictionary();

        LevelDirector.SetPlayerPosition(Player.singlePlayer.transform.position + Vector3.up * 1f);
        
        Instantiate(AssetListCollection.instance.wackableDecoyPrefab).GetComponent<WackableDecoy>().SetupDecoy(decoyShell);

        yield return null; // We must pass a frame to allow for that Squirt, or else the velocity gets stomped
        player.transform.Translate(Vector3.up * 1.5f);
        // Pushes the player opposite to lookVector after the frame has passed.
        player.rb.AddForce(-player.lookVector * 10, ForceMode.Impulse);
    }

    public void PocketShell(Shell shell)
    {
        print("Attempting Shell: " + shell.name);
        player.AttemptBuff(new PocketShell(shell));
    }

    public bool Juggernaut()
    {
        // Like the other buff techs, this returns false while its effect is active, which leaves
        // umami unspent and the item unconsumed.
        if (player.statusEffects.juggernaut) return false;
        player.view.ShellAbilitySpendUmami();
        player.StopBlocking(true, true);
        player.AttemptBuff(new Juggernaut(GlobalSettings.settings.statusEffects.juggernautStatusTime));
        return true;
    }

    public bool DrunkenClaw()
    {
        if (player.statusEffects.drunkenClaw) return false;
        player.view.ShellAbilitySpendUmami();
        player.StopBlocking(true, true);
        player.AttemptBuff(new DrunkenClaw(GlobalSettings.settings.statusEffects.drunkenClawDamageBoost, GlobalSettings.settings.statusEffects.drunkenClawStatusTime));
        return true;
    }
    /// <summary>
    /// Runs through Invoke from BlockingShellAbilityRoutine, so its return value is discarded and
    /// InvokeTech has already counted it as consumed.
    /// </summary>
    public bool Probiotic()
    {
        if (player.statusEffects.probiotic) return false;
        player.view.ShellAbilitySpendUmami();
        player.StopBlocking(true, true);
        player.AttemptBuff(new Probiotic());
        return true;
    }

    public bool Fortify()
    {
        if (player.statusEffects.fortified) return false;
        player.view.ShellAbilitySpendUmami();
        // Fortify and Smokescreen use ApplyBuffImmediate and do not stop blocking, unlike the
        // techs that go through AttemptBuff.
        player.ApplyBuffImmediate(new Fortify(GlobalSettings.settings.statusEffects.fortifyTime));
        return true;
    }


    public void PartyTime()
    {
        player.view.ShellAbilitySpendUmami();
        player.StopBlocking(true, true);
        player.Attack("PartyTime", 0, Player.BufferedAction.ACTIONTYPE.ATTACK);
        // Turns the player toward the projectile launch direction, flattened onto the horizontal
        // plane.
        player.SnapLook(Util.ZeroY(player.GetProjectileLaunchDir()).normalized);
    }

    public void Freeze()
    {
        player.view.ShellAbilitySpendUmami();
        player.StopBlocking(true, true);
        player.AttemptBuff(new ExplosionStatusEffect(ParticleManager.instance.explodeFreeze, 0f, 0f));
    }


    public bool Smokescreen()
    {
        if (player.statusEffects.stealth) return false;
        player.view.ShellAbilitySpendUmami();
        player.view.PlaySound("ShellAbilities/Smokescreen");
        player.ApplyBuffImmediate(new StealthEffect(GlobalSettings.settings.statusEffects.smokescreenDuration));
        // The smoke spawns at this component's position, while the decoy is placed at the player's
        // position.
        Instantiate(smokescreenParticle, transform.position, Quaternion.identity);
        player.statusEffects.PlaceDecoy(player.transform.position);
        return true;
    }


    public bool MorningBuzz()
    {
        if (player.statusEffects.morningBuzz) return false;
        player.view.ShellAbilitySpendUmami();
        player.StopBlocking(true, true);
        player.AttemptBuff(new MorningBuzz(GlobalSettings.settings.statusEffects.morningBuzzStatusTime));
        return true;
    }
}
