/*
 * A crab enemy that wears a shell, instantiated at shellSpot on first enable, and can start hidden
 * inside it. While hiding, it deflects player hits as parries; while blocking, it deflects them at
 * random. Hits the shield blocks wear the shell down, and a broken shell downs the crab.
 * UpdateBlocking runs with each view update. It drops the shell reference once the shell is no
 * longer parented at shellSpot, and it drives the block animation values and which shield hurtbox
 * is active. Fishing the shell, or DropHat, frees it, leaving the crab naked and moving at
 * noShellSpeedMultiplier. Other public methods spawn crystal summons on ground points found by
 * downward raycasts: in a circle, in lines, in two arcing trails, or just ahead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;
using FMODUnity;

public class HermitMimic : Crab
{
    /// <summary>
    /// Animator parameter names set in UpdateBlocking.
    /// </summary>
    const string blockString = "Blocking";
    const string blockFloatString = "BlockBlend";
    const string nakedString = "Naked";

    public bool startHidden;
    bool _blocking;

    [BoxGroup("Mimic")]
    public float parryTime;
    [BoxGroup("Mimic")]
    public float parryKnockback = 30f;
    [BoxGroup("Mimic")]
    public Shell startingShell;
    [BoxGroup("Mimic")]
    public Transform shellSpot;
    [BoxGroup("Mimic")]
    public Hurtbox blockingShieldBox;
    [BoxGroup("Mimic")]
    public Hurtbox notBlockingShieldBox;
    [BoxGroup("Mimic")]
    public float triggerDamage = 50;
    /// <summary>
    /// Chance per hit of a parry while blocking. For example, 0.2 parries about one blocked hit in
    /// five, outside cantParryWindow.
    /// </summary>
    [BoxGroup("Mimic")]
    public float randomParryChance = 0.2f;
    [BoxGroup("Mimic")]
    public float knockback;
    [BoxGroup("Mimic")]
    public float noShellSpeedMultiplier;
    /// <summary>
    /// When true, the crab's own colliders stay on and the shell's are off. The shell takes no
    /// damage and isn't put into dropOnDeath.
    /// </summary>
    [BoxGroup("Mimic")]
    public bool invincibleShell;
    [BoxGroup("Mimic")]
    public GameObject rollHitbox;

    [HideInInspector]
    public Shell currentShell;
    bool initialized;
    /// <summary>
    /// Time at which EnterShell last started a block. Random parries are off for cantParryWindow
    /// seconds after it.
    /// </summary>
    protected float cantParryWindowTimer = 0;
    protected float cantParryWindow = 2;
    /// <summary>
    /// Time of the last ExitShell, read by parryActive.
    /// </summary>
    float lastParriedPlayer;

    /// <summary>
    /// Block blend, eased toward 0 or 1 each view update.
    /// </summary>
    protected float blockFloat;

    public float parryDamage = 0;

    [BoxGroup("Crystal Crab")]
    public CrystalSummon crystalSummon;
    [BoxGroup("Crystal Crab")]
    public Transform summonSpot;
    [BoxGroup("Crystal Crab")]
    public int crystalSlam_Count;
    [BoxGroup("Crystal Crab")]
    public float crystalSlam_Radius;
    [BoxGroup("Crystal Crab")]
    public Vector2 crystalLifetime;
    [BoxGroup("Crystal Crab")]
    public float crystalLine_Distance;
    [BoxGroup("Crystal Crab")]
    public GameObject crystalBreakParticle;
    [BoxGroup("Crystal Crab")]
    public int crystalTrailAmount = 10;
    [BoxGroup("Crystal Crab")]
    public float crystalTrailRate = 0.25f;
    [BoxGroup("Crystal Crab")]
    public float crystalTrailSideAmount = 10;
    [BoxGroup("Crystal Crab")]
    public float crystalTrailForwardAmount = 1;

    public override float moveForce
    {
        // For example, with a base of 100 and a multiplier of 1.5, a shell-less crab gets 150.
        get { return (currentShell ? 1 : noShellSpeedMultiplier) * base.moveForce; }
    }

    public bool blocking
    {
        get { return _blocking; }
        set
        {
            _blocking = value;
        }
    }

    public bool rolling
    {
        // Rolling is defined by whether rollHitbox is active.
        get { return rollHitbox.activeSelf; }
    }

    public bool hiding
    {
        get;
        protected set;
    }

    public override bool currentlySpearable
    {
        get
        {
            return base.currentlySpearable && !rolling;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // The shell must exist before hiding is set. Otherwise UpdateBlocking sees hiding without
        // a shell and forces StopHiding.
        InitShell();
        blocking = startHidden;
        hiding = startHidden;
        if (!hiding)
        {
            view.anim.Play("WaitingNotHiding");
            // A crab that doesn't start hidden leaves its shell without being woken, because false
            // skips the Teltavex call.
            StopHiding(false);
        }

        GameManager.events.OnEntityFished += TestShellFished;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GameManager.events.OnEntityFished -= TestShellFished;
    }

    protected virtual void TriggerMimic()
    {
        // Reuses Parry's effects and wake-up on a heavy melee event built from triggerDamage and
        // knockback along vectorToTeltavexTarget.
        HitEvent triggerEvent = new HitEvent(this, Player.singlePlayer, triggerDamage, vectorToTeltavexTarget.normalized * knockback, GetCenter(), HITWEIGHT.Heavy, HitEvent.DAMAGETYPE.MELEE);
        Parry(triggerEvent);
    }

    public override void Teltavex()
    {
        StopHiding(false);
        base.Teltavex();
    }

    public override void SetPhysicalCollidersActive(bool active)
    {
        for (int i = 0; i < physicalColliders.Length; i++)
        {
            physicalColliders[i].enabled = active;
        }

        // When the crab's colliders are switched on while a shell is held, the shell's own
        // colliders are forced off.
        if (currentShell && active)
        {
            currentShell.SetPhysicalCollidersActive(false);
        }
    }

    /// <summary>
    /// Turns the carried shell from a hiding shell into plain armour: no shine, no colliders,
    /// interaction blocked, hurtbox disabled. Teltavex calls this with false, so the default true
    /// path calls Teltavex once and doesn't recurse.
    /// </summary>
    void StopHiding(bool teltavex = true)
    {
        SetPhysicalCollidersActive(true);
        rb.isKinematic = false;

        if (currentShell)
        {
            currentShell.SetShine(0);
            currentShell.isMimicShell = false;
            currentShell.SetPhysicalCollidersActive(false);
            currentShell.blockInteraction = true;
            Hurtbox h = currentShell.GetComponentInChildren<Hurtbox>();
            if (h)
            {
                h.gameObject.SetActive(false);
            }
        }

        if (teltavex)
        {
            Teltavex();
        }

        hiding = false;
    }

    public override CHARACTERWEIGHT weight
    {
        get
        {
            return blocking ? CHARACTERWEIGHT.Large : CHARACTERWEIGHT.Medium;
        }
    }

    void InitShell()
    {
        // The guard means re-enabling never makes a second shell, even after the first one is
        // lost.
        if (!initialized)
        {
            initialized = true;
            currentShell = Instantiate(startingShell);
            currentShell.transform.SetParent(shellSpot, true);
            currentShell.transform.localPosition = Vector3.zero;
            currentShell.transform.localRotation = Quaternion.identity;
            // Grows the shell 25% on top of its scale after parenting.
            currentShell.transform.localScale *= 1.25f;
            currentShell.rb.isKinematic = true;
            currentShell.isMimicShell = true;
            rb.isKinematic = true;
            // The crab and the shell get opposite collider settings. With a breakable shell, hits
            // land on the shell; with an invincible one, they land on the crab.
            SetPhysicalCollidersActive(invincibleShell);
            currentShell.SetPhysicalCollidersActive(!invincibleShell);

            if (!invincibleShell && dropOnDeath.Length != 0)
            {
                // Only the first drop slot is replaced, and only when the array isn't empty.
                dropOnDeath[0] = currentShell.gameObject;
            }
        }
    }

    protected override void TriggerTeltavex()
    {
        base.TriggerTeltavex();
        CancelBlock();
    }

    protected override void UpdateView()
    {
        base.UpdateView();
        UpdateBlocking();
    }

    void CancelBlock()
    {
        if (blocking)
        {
            blocking = false;
        }
    }

    public override void BreakAI()
    {
        base.BreakAI();
        CancelBlock();
    }

    void EnterShell()
    {
        if (!blocking)
        {
            blocking = true;
            cantParryWindowTimer = Time.time;
            view.anim.CrossFadeInFixedTime("EnterBlock", 0.05f);
            AudioManager.PlayOneShot("PlayerBlock", transform.position);

            rb.velocity = Vector3.zero;
        }
    }

    void ExitShell()
    {
        if (blocking)
        {
            CancelBlock();
            view.anim.CrossFadeInFixedTime("ExitBlock", 0.05f);
            AudioManager.PlayOneShot("PlayerUnblock", transform.position);
            lastParriedPlayer = Time.time;
        }
    }

    void PlayMonkaSound()
    {
        if (teltavex)
        {
            view.PlaySound("Enemy/HermitMimic/HermitMimic_Monka");
        }
    }

    protected virtual void UpdateBlocking()
    {
        // The shell counts as lost when it is missing or has been reparented away from shellSpot,
        // for example when dropped or fished.
        if (!currentShell || (currentShell && currentShell.transform.parent != shellSpot))
        {
            currentShell = null;
            CancelBlock();
        }
        else
        {
            // The crab can't keep blocking while attacking or stunned.
            if (attacking || stunned)
            {
                CancelBlock();
            }
        }

        if (hiding && !currentShell)
        {
            StopHiding();
        }

        view.anim.SetBool(blockString, blocking);
        // Eases at rate 5·dt. At 60 fps that is about 0.083, so a blend of 0 moves to roughly
        // 0.083 on the first frame of a block.
        blockFloat = Mathf.Lerp(blockFloat, blocking ? 1 : 0, Time.deltaTime * 5);
        view.anim.SetFloat(blockFloatString, blockFloat);
        view.anim.SetLayerWeight(2, blockFloat);
        view.anim.SetBool(nakedString, currentShell == null);

        // Neither shield hurtbox is active before teltavex. The blocking box covers blocking or
        // rolling; the other needs neither of those plus a held shell.
        blockingShieldBox.gameObject.SetActive(teltavex && (blocking || rolling));
        notBlockingShieldBox.gameObject.SetActive(teltavex && (!blocking) && (!rolling) && currentShell != null);
    }

    protected bool parryActive
    {
        // For example, an exit at 10.0 s with parryTime 0.5 keeps this true until 10.5 s.
        get { return lastParriedPlayer + parryTime > Time.time; }
    }

    public override float teltavexRadius
    {
        get
        {
            // A hiding mimic has no teltavex radius, so it is only woken by being hit or by a direct
            // Teltavex call.
            return hiding ? 0 : base.teltavexRadius;
        }
    }

    protected bool cantParryWindowActive
    {
        // For example, a block entered at 10 s with the default window of 2 keeps random parries
        // off until 12 s.
        get { return cantParryWindow + cantParryWindowTimer > Time.time; }
    }

    protected override bool ProcessHitEvent(HitEvent e)
    {
        // && binds tighter than ||, so hiding alone qualifies. While blocking, the random roll
        // must pass and the window must be over.
        if (hiding || blocking && Random.value < randomParryChance && !cantParryWindowActive)
        {
            if (e.source == Player.singlePlayer)
            {
                // With Skewer unlocked, a charge-attack hit (bit test on hitboxTag) interrupts the
                // crab instead of being parried. Either way the hit skips base processing and
                // reports no kill.
                if (CrabFile.current.unlocks[SkillTreeUnlocks.Skewer].unlocked && ((e.hitboxTag & HitboxTag.ChargeAttack) > 0))
                {
                    GetInterrupted();
                }
                else
                {
                    Parry(e);
                }
                return false;
            }
        }

        bool killed = base.ProcessHitEvent(e);
        // A shield-blocked hit deals a quarter of its damage to the shell, so 40 damage takes 10
        // from it. A dead shell downs the crab.
        if (e.blockedByShield && currentShell && !invincibleShell)
        {
            currentShell.TakeDamage(e.damage * 0.25f);
            if (currentShell.dead)
            {
                GetDowned();
            }
        }
        return killed;
    }

    protected void Parry(HitEvent e)
    {
        if (hiding)
        {
            // A parry wakes a hiding crab first. TriggerTeltavex below also cancels the block
            // again.
            StopHiding();
        }

        CancelBlock();

        AudioManager.PlayOneShot("ParryMetal", e.contactPoint);

        CameraController.instance.Shake(1f);
        ParticleManager.instance.SpawnParrySparks(e.contactPoint);
        view.anim.SetTrigger("Parry");
        TriggerTeltavex();

        // Only melee hits trigger slow motion and a counter hit of parryDamage with
        // parryKnockback.
        if (e.damageType == HitEvent.DAMAGETYPE.MELEE)
        {
            GameManager.instance.SlowMo(0.2f, 0.5f);
            HitEvent parryEvent = new HitEvent(e.source, this, parryDamage, vectorToTeltavexTarget.normalized * parryKnockback, e.contactPoint, HITWEIGHT.Heavy, HitEvent.DAMAGETYPE.PARRY);
            e.source.RegisterHitEvent(parryEvent);
        }
    }

    protected override void PlayBlockEffect(HitEvent e)
    {
        ParticleManager.instance.SpawnBump(e.contactPoint);
        if (currentShell)
        {
            PelbeLia.Teltavex.LogError("BRUH");
            AudioManager.PlayOneShot(currentShell.stats.sounds.blockEvent, e.contactPoint);
            // The rattle only plays when the blocking box itself took the hit and the crab isn't
            // rolling.
            if (e.hurtbox == blockingShieldBox && !rolling)
            {
                view.anim.Play("BlockRattle");
            }
        }
        else
        {
            AudioManager.PlayOneShot("BounceStone", e.contactPoint);
        }
    }

    protected override void DropHat()
    {
        // Makes the shell a free pickup again: colliders on, shine on, interaction allowed, lifted
        // one unit. Clearing currentShell makes UpdateBlocking show the crab as naked.
        if (currentShell)
        {
            currentShell.SetPhysicalCollidersActive(true);
            currentShell.isMimicShell = false;
            currentShell.blockInteraction = false;
            currentShell.SetShine(1);
            currentShell.transform.position += Vector3.up;
            currentShell = null;
            _physicalColliders = null;
            base.DropHat();
        }
    }

    void TestShellFished(Entity e)
    {
        // Acts only when the fished entity is this crab's own shell.
        if (currentShell && e == currentShell)
        {
            DropHat();
            GetInterrupted();
        }
    }

    public void SlamTrigger()
    {
        SummonCrystalCircle(crystalSlam_Radius);
    }

    public void CrystalLineTrigger()
    {
        // Running on GameManager.instance keeps the coroutine going even if this crab is disabled.
        GameManager.instance.StartCoroutine(SummonCrystalLines(crystalLine_Distance, 1, true));
    }

    public void PreThrowTrigger()
    {
        // Random.Range with int bounds excludes the upper bound, so summon is 0, 1 or 2.
        int summon = Random.Range(0, 3);

        bool coinflip = Util.Coinflip();
        if (summon == 0)
        {
            GameManager.instance.StartCoroutine(SummonCrystalLines(crystalLine_Distance, 1, true));
        }
        else if (summon == 1)
        {
            GameManager.instance.StartCoroutine(SummonCrystalLines(crystalLine_Distance, 1, true));
        }
        else if (summon == 2)
        {
            GameManager.instance.StartCoroutine(SummonCrystalLines(crystalLine_Distance, 1, true));
        }
    }

    /// <summary>
    /// Shared by every raycast below, and overwritten on each cast.
    /// </summary>
    RaycastHit raycastHit;

    public void TrySummonCrystal(Vector3 point)
    {
        // Casts down 15 units from 6 above the point, so it finds environment ground between 6
        // above and 9 below. Triggers are ignored, and no hit means no crystal.
        if (Physics.Raycast(point + Vector3.up * 6, Vector3.down, out raycastHit, 15, GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore))
        {
            SummonCrystal(raycastHit.point);
        }
    }

    public void SummonCrystalInFront()
    {
        // TransformVector applies rotation and scale, so the offset is 5.5 local units ahead.
        TrySummonCrystal(transform.position + transform.TransformVector(new Vector3(0, 0, 5.5f)));
    }

    public void GroundSlam()
    {
        // Two trails, to the right and to the left. The left one gets one crystal fewer because of
        // the −1 offset.
        StartCoroutine(SummonCrystalTrail(transform.right, 0));
        StartCoroutine(SummonCrystalTrail(-transform.right, -1));
    }

    IEnumerator SummonCrystalTrail(Vector3 dir, int countOffset = 0)
    {
        Vector3 initPos = transform.position + transform.forward + dir;
        Vector3 pos = initPos;

        int amountToSpawn = crystalTrailAmount + countOffset;
        int x = 0;
        for (int i = 0; i < amountToSpawn; i++)
        {
            // Step x moves along the line from initPos toward a point 3 units ahead of the
            // player's movement. The line is recomputed each step, so the trail follows the
            // player.
            pos = initPos + (Player.singlePlayer.transform.position + (Player.singlePlayer.velocity.normalized * 3).ZeroY() - initPos).normalized * x * crystalTrailForwardAmount;

            x++;
            // Sideways offset is sin((i+1)/crystalTrailAmount·π)·crystalTrailSideAmount. With 10
            // and 10: i=0 gives about 3.09, i=4 gives the full 10, and later steps fall back
            // toward 0, which makes an arc.
            TrySummonCrystal(pos + dir * Mathf.Sin(((i + 1) / (float)crystalTrailAmount) * Mathf.PI) * crystalTrailSideAmount);
            yield return new WaitForSeconds(crystalTrailRate);
        }
    }

    public IEnumerator SummonCrystalLines(float distance, float relativeAngle, bool horizontalLines)
    {
        for (int x = -1; x <= 1; x += 2)
        {
            // x is −1 and then 1. With horizontalLines, z = 1−|x| = 0, so the lines run straight
            // sideways; otherwise z = 1 and they run diagonally forward. relativeAngle scales the
            // sideways part.
            Vector3 distanceVector = new Vector3(x * relativeAngle, 0, horizontalLines ? (1 - Mathf.Abs(x)) : 1);
            // Samples at 4, 7, 10… up to distance; a distance of 12 gives 4, 7 and 10. Every
            // crystal spawns in the same frame.
            for (float i = 4; i <= distance; i += 3)
            {
                if (Physics.Raycast(transform.TransformPoint(distanceVector * i) + Vector3.up * 6, Vector3.down, out raycastHit, 15, GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore))
                {
                    SummonCrystal(raycastHit.point);
                }
            }
        }
        yield return null;
    }

    public void SummonCrystalCircle(float radius)
    {
        // Even spacing: a count of 8 puts crystals 45° apart. A count of 0 gives an infinite step,
        // but the loop never runs.
        float angleRad = 2 * Mathf.PI / crystalSlam_Count;
        for (int i = 0; i < crystalSlam_Count; i++)
        {
            // The height of 6 is the start of the downward cast, centred on summonSpot.
            Vector3 pos = new Vector3(Mathf.Cos(i * angleRad) * radius, 6, Mathf.Sin(i * angleRad) * radius);
            if (Physics.Raycast(summonSpot.position + pos, Vector3.down, out raycastHit, 15, GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore))
            {
                SummonCrystal(raycastHit.point);
            }
        }
    }

    public void SummonCrystal(Vector3 position)
    {
        if (crystalSummon)
        {
            // Random tilt of ±10° on x and z, any yaw, and a scale of 0.75–1.25×. Nothing spawns
            // without a prefab.
            CrystalSummon g = Instantiate(crystalSummon, position, Quaternion.Euler(Random.Range(-10f, 10f), Random.value * 360, Random.Range(-10f, 10f)));
            g.Initialize(this);
            g.transform.localScale *= Random.Range(0.75f, 1.25f);
            // Each crystal shatters after a random lifetime between crystalLifetime.x and
            // crystalLifetime.y.
            GameManager.instance.StartCoroutine(ShatterCrystal(g, Random.Range(crystalLifetime.x, crystalLifetime.y), crystalBreakParticle));
        }
    }

    protected IEnumerator ShatterCrystal(CrystalSummon crystal, float lifetime, GameObject breakParticle)
    {
        yield return new WaitForSeconds(lifetime);
        crystal.ShatterCrystal();
    }

    public override void GetParried(HitEvent e)
    {
        if (rollHitbox.activeSelf)
        {
            // Reflect bounces the horizontal velocity, sped up 1.5×, off the direction to the
            // player. For example, velocity (0,0,4) with the player at +z becomes (0,0,−6).
            rb.velocity = Vector3.Reflect(rb.velocity.ZeroY() * 1.5f, (Player.singlePlayer.transform.position - transform.position).ZeroY().normalized);
            SetLook(-lookVector);
            view.anim.Play("RollJump");
            base.GetParried(e);
        }
        else
        {
            base.GetParried(e);
        }
    }
}
