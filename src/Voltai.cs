/*
 * Drives the Voltai boss body. Each frame it turns its ring spawner toward the player, moves a
 * smoothed player marker after the player, copies canBeDamaged into damageable and sets its height
 * from how far the focus point is from the toaster spot. It holds the appliance that is currently
 * plugged in, which spearing requires, and drops that reference on stun, on Unplug and on a change
 * of facing. Hits punt its procedural legs and flash the view before the base handles them. Other
 * helpers spawn shells and rings, raise or lower the gunk and play the wiggle clip.
 */
using UnityEngine;
using BoingKit;
using DG.Tweening;
using NaughtyAttributes;
using System.Collections;
using System.Collections.Generic;

public class Voltai : Enemy
{
    /// <summary>
    /// Facing index; SetPosition turns it into a yaw of 90 degrees per step.
    /// </summary>
    [ReadOnly] public int currentPosition;
    public UnityEngine.Transform plugTransformL, plugTransformR;
    public UnityEngine.Transform ringSpawnRotator;
    public UnityEngine.Transform ringSpawnPosition;
    public UnityEngine.Transform playerPosition;
    public MeleeAttackState chinSlam, chinSlam2;

    public ProjectileEntity ring;
    public Animator gunkAnimator;

    public float canUnplugRadius = 35;
    [BoxGroup("Shell Spawning")] public Shell[] shellsThatCanSpawn;
    [BoxGroup("Shell Spawning")] public UnityEngine.Transform spawnShellSpot;
    [BoxGroup("Shell Spawning")] public float spawnShellExplosionRadius = 50;
    [BoxGroup("Shell Spawning")] public UnityEngine.Transform shellExplosionPosition;
    [BoxGroup("Shell Spawning")] public UnityEngine.Vector2 spawnShellAmount;
    [BoxGroup("Shell Spawning")] public UnityEngine.Vector2 spawnShellRadius;
    [BoxGroup("Shell Spawning")] public UnityEngine.Vector2 spawnShellVelocity;
    [ReadOnly] public VoltaiAppliance pluggedAppliance;

    BoingBones boingBones;
    [ShowNativeProperty]
    public override CHARACTERSTATE state 
    { 
        get => base.state;
        set 
        {
            // Once the state is Dead, later assignments are ignored. If the new state leaves the
            // boss stunned, the plugged appliance is released and the stun time is recorded.
            if (_state != CHARACTERSTATE.Dead)
            {
                _state = value;
                if (stunned)
                {
                    Unplug();
                    lastStunned = UnityEngine.Time.time;
                }
            }
        }
    }
    /// <summary>
    /// On top of the base conditions, spearing needs an appliance plugged in.
    /// </summary>
    public override bool currentlySpearable => base.currentlySpearable && pluggedAppliance;

    protected override void OnDestroy()
    {
        // Sets the boss-defeated achievement value whenever this object is destroyed.
        AchievementThrower.SetValue("BossDefeated_Voltai", 1);
        base.OnDestroy();
    }
    protected override void Awake()
    {
        base.Awake();
        // Cached for SetPosition, which switches the bone jiggle off while the body changes
        // facing.
        boingBones = GetComponentInChildren<BoingKit.BoingBones>();
    }
    protected override void SetRelativeFocusCameraTarget()
    {
        
    }
    protected override void UpdateEntity()
    {
        base.UpdateEntity();
        // The direction is flattened, so the ring spawner only yaws toward the player.
        ringSpawnRotator.forward = Util.ZeroY(Player.singlePlayer.transform.position - ringSpawnRotator.position);
        // Eases the marker toward the player at a rate of 3 per second of frame time, so it lags
        // behind fast movement.
        playerPosition.position = UnityEngine.Vector3.Lerp(playerPosition.position, Player.singlePlayer.transform.position, UnityEngine.Time.deltaTime * 3);

        // Refreshed every frame, so damageable follows invincibility and whether postedUpTransform
        // is active.
        damageable = canBeDamaged;

        if (USEDEBUGPOSITION)
        {
            transform.localEulerAngles = new UnityEngine.Vector3(0, 90 * DEBUGPOSITION, 0);
        }

        UpdateYPosition();
    }

    [BoxGroup("ToasterPosition")] public float toasterSpotMinDistance = 20;
    [BoxGroup("ToasterPosition")] public float toasterSpotMaxDistance = 50;
    [BoxGroup("ToasterPosition")] public UnityEngine.Transform toasterSpot;
    [BoxGroup("ToasterPosition")] public float toasterSpotHeight = 5.34f;
    [BoxGroup("ToasterPosition")] public float toasterLerpDisableRadius = 70;
    /// <summary>
    /// Applies only while the body is within toasterLerpDisableRadius of focusTransform. The
    /// distance from focusTransform to toasterSpot is mapped onto 0 to 1 between the min and max
    /// distances, and the local height eases from toasterSpotHeight down to 0. With the defaults, a
    /// distance of 35 gives 0.5 and a height of 2.67, and 20 or less keeps the full 5.34. Local x
    /// and z are reset to 0.
    /// </summary>
    private void UpdateYPosition()
    {
        float distanceToTrueCenter = UnityEngine.Vector3.Distance(transform.position, focusTransform.position);
        if (distanceToTrueCenter < toasterLerpDisableRadius)
        {
            float distanceToPlayer = UnityEngine.Vector3.Distance(focusTransform.position, toasterSpot.position);
            float percent = UnityEngine.Mathf.InverseLerp(toasterSpotMinDistance, toasterSpotMaxDistance, distanceToPlayer);
            transform.localPosition = new UnityEngine.Vector3(0, UnityEngine.Mathf.Lerp(toasterSpotHeight, 0, percent), 0);
        }
    }

    public override void BreakAI()
    {
        base.BreakAI();
    }

    public void Unplug()
    {
        if (pluggedAppliance)
        {
            pluggedAppliance.Unplug();
            // Cleared after the appliance is told to unplug, so a second call does nothing.
            pluggedAppliance = null;
        }
    }

    public UnityEngine.Transform postedUpTransform;
    public bool damageable;

    public bool USEDEBUGPOSITION;
    public int DEBUGPOSITION;

    public void SpawnShellsOnEmerge()
    {
        // Integer Random.Range excludes its maximum, hence the +1; an amount setting of (2, 4)
        // yields 2, 3 or 4 shells.
        int amount = UnityEngine.Random.Range(UnityEngine.Mathf.RoundToInt(spawnShellAmount.x), UnityEngine.Mathf.RoundToInt(spawnShellAmount.y) + 1);
        for (int i = 0; i < amount; i ++)
        {
            // shellsThatCanSpawn needs at least one prefab whenever amount is above zero.
            Shell shell = UnityEngine.Object.Instantiate(shellsThatCanSpawn[UnityEngine.Random.Range(0,shellsThatCanSpawn.Length)]);
            // Scatters each shell inside a rectangle centred on the spot, on its right/up plane,
            // spawnShellRadius.x wide and spawnShellRadius.y tall.
            shell.transform.position = spawnShellSpot.position + 
                spawnShellSpot.right * UnityEngine.Random.Range(-.5f, .5f) * spawnShellRadius.x + 
                spawnShellSpot.up * UnityEngine.Random.Range(-0.5f, 0.5f) * spawnShellRadius.y;
            shell.transform.eulerAngles = UnityEngine.Random.insideUnitSphere * 360;
            shell.rb.isKinematic = false;
            shell.rb.angularVelocity = UnityEngine.Random.insideUnitSphere * 20;
            // Flings the shell straight away from shellExplosionPosition at a random speed within
            // spawnShellVelocity.
            shell.rb.velocity = (shell.transform.position - shellExplosionPosition.transform.position).normalized * UnityEngine.Random.Range(spawnShellVelocity.x, spawnShellVelocity.y);
        }
    }

    public override UnityEngine.Vector3 GetCenter()
    {
        return GetFocusPos(false);
    }

    public void SummonGunk()
    {
        gunkAnimator.SetBool("GunkRaised", true);
    }

    public bool rangeExtended;
    public override bool canBeDamaged => !isInvincible && postedUpTransform.gameObject.activeSelf;
    /// <summary>
    /// Bag of facings not yet used in the current cycle.
    /// </summary>
    List<int> possiblePositions = new List<int>() { 0, 1, 2, 3 };
    /// <summary>
    /// Removes the current facing and picks at random from what remains, refilling first if nothing
    /// else would be left. StartCoroutine runs SetPosition up to its first yield at once, so
    /// currentPosition is already updated on return and the next call removes the chosen facing.
    /// From {0,1,2,3} at facing 0, a pick of 2 leaves {1,2,3}, and the next call drops 2.
    /// </summary>
    private void RandomizePosition()
    {
        if (possiblePositions.Count == 0 || (possiblePositions.Count == 1 && possiblePositions.Contains(currentPosition)))
        {
            possiblePositions = new List<int>() { 0, 1, 2, 3 };
        }
        possiblePositions.Remove(currentPosition);
        StartCoroutine(SetPosition(Util.RandomSelection(possiblePositions)));
        if (possiblePositions.Count == 0)
        {
            possiblePositions = new List<int>() { 0, 1, 2, 3 };
        }
    }
    IEnumerator SetPosition(int newPosition)
    {
        // Bone jiggle is off while the body snaps to the new yaw and for two seconds after.
        boingBones.enabled = false;
        currentPosition = newPosition;
        transform.localEulerAngles = new UnityEngine.Vector3(0, 90 * currentPosition, 0);
        // Only the reference is dropped here; the appliance itself is not told to unplug.
        pluggedAppliance = null;
        yield return new UnityEngine.WaitForSeconds(2);
        boingBones.enabled = true;
    }
    public void Wiggle()
    {
        view.anim.Play("Wiggle");
    }
    /// <summary>
    /// Measured from the spear point and flattened, so only horizontal aim counts.
    /// </summary>
    public override UnityEngine.Vector3 vectorToTeltavexTarget => Util.ZeroY(teltavexTargetPosition - spearPoint.position);
    public override bool withinTeltavexRadius => (bool)teltavexTarget &&
        !teltavexTarget.dead &&
        UnityEngine.Vector3.Distance(transform.position, teltavexTargetPosition) <= teltavexRadius;

    /// <summary>
    /// The chin-slam sound always plays. A ring spawns only when rangeExtended; it is launched with
    /// zero velocity and then moved to ringSpawnPosition.
    /// </summary>
    void SpawnRing()
    {
        PlayChinSlamSound();
        if (rangeExtended)
        {
            view.PlayVFX(0);
            ProjectileEntity newRing = UnityEngine.Object.Instantiate(ring);
            newRing.Launch(this, UnityEngine.Vector3.zero, null);
            newRing.transform.position = ringSpawnPosition.position;
        }
    }

    public void PlayChinSlamSound()
    {
        view.PlaySound(rangeExtended ? "Voltai/Voltai_ChinslamWifi" : "Voltai/Voltai_Chinslam");
    }
    
    public override IEnumerator GetSpearYankedRoutine(Player yanker)
    {
        // Holds the flag for 0.3 seconds, then interrupts the boss; the yanker is not used.
        gettingSpearYanked = true;
        yield return new UnityEngine.WaitForSeconds(0.3f);
        gettingSpearYanked = false;
        GetInterrupted();
    }
    public override void GetStunnedFromFishing()
    {
        
    }
    [HideInInspector] ProceduralLegController _legController;
    /// <summary>
    /// Looks up the child leg controller on first use and caches it. It returns null when there is
    /// none, which ProcessHitEvent checks.
    /// </summary>
    public ProceduralLegController legController
    {
        get
        {
            if (!_legController)
            {
                _legController = GetComponentInChildren<ProceduralLegController>();
            }
            return _legController;
        }
    }
    public override void Die(HitEvent e)
    {
        gunkAnimator.SetBool("GunkRaised", false);
        base.Die(e);
    }
    /// <summary>
    /// Shield-blocked hits, and hits with any damage or knockback, punt the legs with strength 10
    /// along the knockback. Only unblocked hits flash the view. The base result is returned either
    /// way.
    /// </summary>
    protected override bool ProcessHitEvent(HitEvent e)
    {
        if (e.blockedByShield)
        {
            if (legController)
            { 
                ProceduralLegController.Punt(10, e.knockback, legController);
            }
        }
        else if (e.damage > 0 || e.knockback.magnitude > 0)
        {
            if (legController)
            {
                ProceduralLegController.Punt(10, e.knockback, legController);
            }
            view.Flash();
        }
        return base.ProcessHitEvent(e);
    }
}
