/*
 * Runs a Crab that can start in a lurk, spit lobbed globs, leave gunk puddles and, as a
 * lichenthrope, heal from its grab attacks. UpdateView clears hidden as soon as the AI is in any
 * state other than its starting one. Animation events reach AnimationTrigger by index to spawn
 * globs and puddles.
 */
using NaughtyAttributes;
using UnityEngine;

/// <summary>
/// Crab that can lurk hidden. While hidden, the focus, spear and teltavex checks use override values.
/// </summary>
public class FrogFish : Crab
{

    [BoxGroup("FrogFish")]
    public bool hideOnStart = true;
    [BoxGroup("FrogFish")]
    [SerializeField]
    [ReadOnly]
    public bool hidden;

    public override bool canBeFocused => base.canBeFocused && !hidden;

    /// <summary>
    /// Skips the base rule: the fish is spearable whenever the component is enabled and not hidden.
    /// </summary>
    public override bool currentlySpearable => enabled && !hidden;

    public override float visualTeltavexAngle {
        get {
            if (hidden) {
                return hiddenVisualTeltavexAngleOverride;
            }
            return stats.visualTeltavexAngle;
        }
    }

    [BoxGroup("FrogFish")]
    public float hiddenTeltavexRadiusOverride = 0;
    [BoxGroup("FrogFish")]
    public float hiddenVisualTeltavexAngleOverride = 0;

    protected override void OnEnable() {
        base.OnEnable();
        view.anim.SetBool("SkipLurk", !hideOnStart);

        // Only lichenthropes listen for damage events, which feed EatLichenRangoon.
        if (isLichenthrope) {
            GameManager.events.OnEntityDamaged += EatLichenRangoon;
        }
    }

    protected override void OnDisable() {
        if (isLichenthrope) {
            GameManager.events.OnEntityDamaged -= EatLichenRangoon;
        }
        base.OnDisable();
    }

    protected override void Awake() {
        base.Awake();

        // Set in Awake so the hidden state is in place before the first teltavex checks.
        hidden = hideOnStart;
    }

    protected override void TriggerTeltavex() {
        base.TriggerTeltavex();
    }

    [BoxGroup("FrogFish")]
    public ProjectileEntity glob;
    [BoxGroup("FrogFish")]
    public Transform globSpawnPoint;
    [BoxGroup("FrogFish")]
    public float globVerticalVelocity, globPredictionTime;
    [BoxGroup("FrogFish")]
    public Vector2 minMaxGlobDistance;
    [BoxGroup("FrogFish")]
    public Vector3 globVelocityRandomization;
    [BoxGroup("FrogFish")]
    public float hopForce;

    [BoxGroup("FrogFish")]
    public GameObject gunkPuddle, gunkPuddleBellyFlop;
    [BoxGroup("FrogFish")]
    public Transform gunkPuddleSpawnPoint;
    [BoxGroup("FrogFish")]
    public float executeHPThreshold;

    [BoxGroup("Lichenthrope")]
    public bool isLichenthrope;
    [BoxGroup("Lichenthrope")]
    public float lichenRangoonSpawnVelocity = 30;
    [BoxGroup("Lichenthrope")]
    public Enemy lichenRangoon;
    [BoxGroup("Lichenthrope")]
    public Transform lichenRangoonSpawnPoint;

    /// <summary>
    /// Index 0 lobs a glob at the teltavex target and destroys it after 5 seconds. Index 1 drops a
    /// normal puddle, at a random angle only for lichenthropes. Index 2 drops a belly-flop puddle,
    /// always at a random angle. Other indices do nothing.
    /// </summary>
    public override void AnimationTrigger(int index) {
        switch (index) {
            case 0:
                //shoot
                ProjectileEntity globby = Instantiate(glob);
                Destroy(globby.gameObject, 5);
                globby.transform.position = globSpawnPoint.position;
                globby.Lob(this, teltavexTarget, globVerticalVelocity, minMaxGlobDistance.x, minMaxGlobDistance.y, globPredictionTime, globVelocityRandomization);
                break;
            case 1:
                SpawnGunkPuddle(gunkPuddle, gunkPuddleSpawnPoint, isLichenthrope);
                break;
            case 2:
                SpawnGunkPuddle(gunkPuddleBellyFlop, gunkPuddleSpawnPoint, true);
                break;
            default:
                break;
        }
    }

    public void SpawnLichenRangoon() {
        // Created under this transform, then detached with its world pose kept, so it ends up as a
        // free object before being placed.
        Enemy lr = Instantiate(lichenRangoon, transform);
        lr.transform.SetParent(null, true);
        lr.transform.position = lichenRangoonSpawnPoint.position;
        lr.transform.forward = transform.forward.ZeroY();
        lr.transform.localScale = Vector3.one * Random.Range(0.9f, 1.1f);
        lr.view.anim.Play("SpawnFromLichenthrope");
        // Launch direction is flat forward plus half as much up: at speed 30, that is 30 forward
        // and 15 up, about 33.5 overall.
        lr.velocity = (lr.transform.forward + Vector3.up * 0.5f) * lichenRangoonSpawnVelocity;
    }

    public void SpawnGunkPuddle(GameObject prefab, Transform tf, bool randomizeAngle) {
        GameObject gp = Instantiate(prefab, transform);
        gp.transform.SetParent(null, true);
        gp.transform.position = tf.position;
        if (randomizeAngle) {
            gp.transform.rotation = Quaternion.Euler(0, Random.value * 360, 0);
        } else {
            gp.transform.forward = transform.forward.ZeroY();
        }
    }

    Vector3 currentWalkAnimVec;
    protected override void UpdateView() {
        base.UpdateView();

        Vector3 walkAnimVec = Vector3.zero;
        if (pathfinding) {
            // The path direction in local space with height dropped, so z drives the forward blend
            // and x the sideways blend.
            walkAnimVec = transform.InverseTransformDirection(vectorToPathfindingTarget).ZeroY().normalized;
        }
        // Moves at most 2 units per second, so swinging from full forward to full backward (a
        // distance of 2) takes about one second.
        currentWalkAnimVec = Vector3.MoveTowards(currentWalkAnimVec, walkAnimVec, 2f * Time.deltaTime);

        view.anim.SetFloat("moveDirectionY", currentWalkAnimVec.z);
        view.anim.SetFloat("moveDirectionX", currentWalkAnimVec.x);
        
        // Any state other than the starting one reveals the fish; nothing in this class sets
        // hidden to true again after Awake.
        if (currentAIState != null && currentAIState != startingState) {
            hidden = false;
        }
    }

    public override float teltavexRadius {
        get {
            return hidden ? hiddenTeltavexRadiusOverride : base.teltavexRadius;
        }
    }

    public override void GrabEntity(Entity e, Transform grabTransform, Transform grabCameraTransform = null) {
        // Set before the base grab so the animator already knows which version to play; with a
        // threshold of 30, a target on 30 health or less gets the killing one.
        view.anim.SetBool("GrabWillKill", e.health <= executeHPThreshold);

        base.GrabEntity(e, grabTransform, grabCameraTransform);
    }

    public void EatLichenRangoon(HitEvent hit) {
        // Heals 100 only when this fish was the source of a GrabPummel hit on another enemy that
        // is not marked dead.
        if (isLichenthrope && hit.target.isEnemy && hit.source == this && hit.hitWeight == HITWEIGHT.GrabPummel && !hit.target.dead) {
            Heal(100f);
        }
    }

    public override void Heal(float healAmount, bool force = false) {
        if (isLichenthrope) {
            AudioManager.PlayOneShot("PlayerHeal_Proc", lichenRangoonSpawnPoint.position, false);
            ParticleManager.instance.SpawnHeal(lichenRangoonSpawnPoint.position);
        }
        base.Heal(healAmount, force);
    }

    public override void Die(HitEvent killEvent) {
        // When the event has a source, turns to face it on the flat plane before the base death
        // runs.
        if (killEvent.source) {
            SetLook(VectorToEntity(killEvent.source).ZeroY().normalized);
        }

        base.Die(killEvent);
    }
}
