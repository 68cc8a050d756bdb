/*
 * Drives a fired projectile from launch to its end: Launch or a Lob overload sets the velocity and
 * records the launch time, start point, previous pose and launcher, and the static Create spawns a
 * prefab and launches it. Each FixedUpdate applies range and lifetime limits, delayed drag and
 * gravity, homing and the velocity curve, and can sweep a sphere along the path moved since the
 * last step. Hits arrive through OnCollisionEnter for environment layers and through HitSomething
 * for hitbox events. A hit either sticks the projectile into the target, deflects it on a parry,
 * or ends it through Impact and BreakOnHit, which also explodes. The broken flag is shared state
 * that stops movement updates and keeps the break from running twice.
 */
using System.Collections;
using UnityEngine;
using FMODUnity;
using NaughtyAttributes;
using UnityEngine.Serialization;

public class ProjectileEntity : Entity, ISpawned {
    public enum ParryDeflectionType {
        Break,
        ReturnDeflection,
        BounceDeflection
    }

    [BoxGroup("Projectile")] public GameObject projectileObject;

    [BoxGroup("Projectile")] public bool stick = true;

    [BoxGroup("Projectile")] [ShowIf("stick")]
    public Transform stickPoint;

    [BoxGroup("Parries")] public bool canBeParried = true;

    [BoxGroup("Parries")]
    public ParryDeflectionType parryDeflectionType = ParryDeflectionType.ReturnDeflection;

    [BoxGroup("Parries")] public float parryDeflectionSpeed = 1f;

    [BoxGroup("Projectile")] public bool destroyOnHit = true;
    [BoxGroup("Projectile")] public float delayBeforeDrag;
    [BoxGroup("Projectile")] public float defaultSpeed;
    [BoxGroup("Projectile")] public float drag;
    [BoxGroup("Projectile")] public float forcedDestroyTime = 20f;
    [BoxGroup("Projectile")] public bool enableGravityWithDrag = true;

    [ReadOnly] public Entity source;

    /// <summary>
    /// Falls back to the projectile itself when no launcher has been recorded yet.
    /// </summary>
    public override Entity sourceEntity {
        get {
            if (!source) return this;
            return source;
        }
    }

    /// <summary>
    /// Both are set to the same fixed time on every Launch, including a parry re-launch. The homing
    /// window and the velocity curve are measured from timeLaunchedFlexible, and drag delay and
    /// forced destroy from timeLaunched.
    /// </summary>
    protected float timeLaunched, timeLaunchedFlexible;

    [BoxGroup("Homing")] [ReadOnly] public Entity homingTarget;
    [BoxGroup("Homing")] [ReadOnly] public bool homingXZOnly;
    [BoxGroup("Homing")] public float homingTime;
    [BoxGroup("Homing")] public float homingRate;
    [BoxGroup("Homing")] public float homingWaitTime;
    [BoxGroup("Homing")] public bool aimTowardHomingVelocity = true;

    /// <summary>
    /// Scales only the Y part of the facing set while homing: 1 keeps the full vertical tilt and 0
    /// keeps the nose flat.
    /// </summary>
    [BoxGroup("Homing")] [Range(0, 1)] public float limitYHomingFactor = 1;

    [BoxGroup("Projectile")] public float maxRange;

    [BoxGroup("Velocity")] public bool gainVelocity;

    [BoxGroup("Velocity")] public float velocityForce;

    [BoxGroup("Velocity")] public AnimationCurve velocityOverTimeCurve;

    [BoxGroup("Projectile Juice")] public float shake;

    [BoxGroup("Projectile Juice")] public ParticleSystem lingeringTrailFX;

    [BoxGroup("Projectile Juice")] public TrailRenderer lingeringTrailRendererFX;

    [BoxGroup("Projectile Juice")] public GameObject breakFX;

    [BoxGroup("Projectile Juice")] public bool setStickFXToNormal = true;

    [BoxGroup("Projectile Juice")] public GameObject stickFX;

    [BoxGroup("Projectile")] public Explosion explosionOnImpact;

    [BoxGroup("Projectile")] public bool neutralExplosion;

    [BoxGroup("Audio")] public string impactEvent;
    [BoxGroup("Audio")] public StudioEventEmitter travelEventEmitter;

    protected Vector3 prevPos;
    /// <summary>
    /// Euler angles from the last movement update, restored when the projectile sticks so it keeps
    /// its flight pose rather than whatever a collision left.
    /// </summary>
    protected Vector3 prevRot;
    Vector3 startingPosition;

    public void Launch(Entity launcher, Vector3 velocity, Entity homingTarget = null,
        bool raycastFromEntity = false) {
        // Only the X part is tested for NaN; such a launch removes the object instead of moving
        // it.
        if (float.IsNaN(velocity.x)) {
            Destroy(gameObject);
            return;
        }

        // Casts from the launcher's XZ position at the projectile's own height toward the spawn
        // point, and pulls the projectile back to the first environment hit so it does not start
        // on the far side of a wall.
        if (raycastFromEntity) {
            RaycastHit hit;
            Vector3 entityPos = new Vector3(launcher.transform.position.x, transform.position.y,
                launcher.transform.position.z);
            if (Physics.Raycast(entityPos, transform.position - entityPos, out hit,
                    Vector3.Distance(entityPos, transform.position), GlobalSettings.settings.environmentLayers,
                    QueryTriggerInteraction.Ignore)) {
                transform.position = hit.point;
            }
        }

        rb.velocity = velocity;
        timeLaunched = Time.fixedTime;
        timeLaunchedFlexible = Time.fixedTime;
        // Must come after the optional raycast move but before startingPosition and prevPos are
        // taken, so range and sweeps measure from the corrected point.
        transform.forward = velocity;
        source = launcher;
        // Setting source and ignoring the launcher's collisions on every Launch is what lets a
        // parried shot hit its former owner.
        IgnoreCollisions(launcher);
        startingPosition = transform.position;
        prevPos = transform.position;
        prevRot = transform.eulerAngles;
        this.homingTarget = homingTarget;
    }

    public void Lob(Entity launcher, Entity target, float verticalVelocity, float minZDist, float maxZdist) {
        Lob(launcher, target, verticalVelocity, minZDist, maxZdist, 0, Vector3.zero);
    }

    public void Lob(Entity launcher, Entity target, float verticalVelocity, float minZDist, float maxZdist,
        float predictionTime) {
        Lob(launcher, target, verticalVelocity, minZDist, maxZdist, predictionTime, Vector3.zero);
    }

    public void Lob(Entity launcher, Entity target, float verticalVelocity, float minZDist, float maxZdist,
        float predictionTime, Vector3 velocityRandomization) {
        Vector3 targetPoint;
        if (target) {
            // The aim point leads a moving target by its rb velocity times predictionTime.
            targetPoint = target.GetCenter();
            if (target.rb) targetPoint += target.rb.velocity * predictionTime;
        }
        else {
            // With no target, aims straight ahead of the launcher at the midpoint of the allowed
            // distance range.
            targetPoint = launcher.transform.position + launcher.transform.forward * ((minZDist + maxZdist) / 2);
        }

        transform.LookAt(targetPoint, Vector3.up);
        // Zeroes pitch so the local velocity built below has its vertical part along true up and
        // its forward part flat.
        transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, transform.eulerAngles.z);
        Vector3 rigidbodyTargetPos = Util.ZeroY(targetPoint);
        float horizontalDist = Mathf.Clamp(Vector3.Distance(rigidbodyTargetPos, Util.ZeroY(transform.position)),
            minZDist, maxZdist);
        // Asks for the time to reach the target's height with the given upward speed; if that
        // fails, for example a target too high to reach, it falls back to the time to return to
        // launch height.
        var ttelCalc = Util.CalculateTimeToReachHeight(verticalVelocity, Physics.gravity.y,
            transform.position.y, targetPoint.y);
        if (!ttelCalc.success) ttelCalc = Util.CalculateTimeToReachHeight(verticalVelocity, Physics.gravity.y, 0, 0);
        float timeToTargetLevelHeight = ttelCalc.result;
        //I thought about this for a second. Basically, rather than imagining the vertical halts the horizontal force, find how long until it's at the horizontal place, and then make a speed that gets there on time. Same thing.
        float desiredZVelocity = horizontalDist / timeToTargetLevelHeight;

        float xVelRand = Random.Range(-velocityRandomization.x, velocityRandomization.x);
        float zVelRand = desiredZVelocity + Random.Range(-velocityRandomization.z, velocityRandomization.z);
        float yVelRand = verticalVelocity + Random.Range(-velocityRandomization.y, velocityRandomization.y);
        // Random offsets are in local space, so X is sideways spread, Y vertical and Z range; each
        // is drawn from minus to plus its component.
        Vector3 finalVelocity = transform.TransformVector(new Vector3(xVelRand, yVelRand, zVelRand));
        Launch(launcher, finalVelocity);
    }

    public override TEAM team {
        get {
            // A projectile with no launcher, or launched by itself, counts as neutral.
            if (source && source != this) return source.team;
            return TEAM.Neutral;
        }
    }

    public override bool isRangedAttackEntity => true;

    protected bool broken;

    protected virtual void FixedUpdate() {
        // The range and lifetime checks run even after breaking; BreakOnHit returns early once
        // broken, so repeats do nothing.
        if (maxRange > 0 && Vector3.Distance(transform.position, startingPosition) > maxRange) {
            BreakOnHit();
            return;
        }

        if (forcedDestroyTime > 0 && Time.fixedTime > timeLaunched + forcedDestroyTime) {
            BreakOnHit();
            return;
        }

        if (!broken) {
            // Drag and gravity switch on only after delayBeforeDrag has passed since launch, so a
            // projectile flies straight until then.
            if (Time.fixedTime > timeLaunched + delayBeforeDrag) {
                rb.drag = drag;
                if (enableGravityWithDrag) rb.useGravity = true;
            }

            // Homing runs only inside the window from homingWaitTime to homingTime after launch,
            // measured from the last Launch.
            if (homingTarget && Time.fixedTime < timeLaunchedFlexible + homingTime &&
                Time.fixedTime >= timeLaunchedFlexible + homingWaitTime) {
                Vector3 desiredDirection = (homingTarget.GetCenter() - transform.position).normalized *
                                           rb.velocity.magnitude;
                // Turns the velocity toward the target by at most homingRate degrees per second
                // without changing speed, since the desired vector keeps the current magnitude and
                // the magnitude delta is 0.
                rb.velocity = Vector3.RotateTowards(rb.velocity, desiredDirection,
                    Mathf.Deg2Rad * homingRate * Time.fixedDeltaTime, 0);
                if (aimTowardHomingVelocity) {
                    transform.forward = Vector3.Scale(rb.velocity.normalized, new Vector3(1, limitYHomingFactor, 1));
                }
            }

            // The curve, sampled at seconds since launch, gives the blend factor: 0 keeps the
            // current speed, 1 jumps straight to velocityForce in the current direction.
            if (gainVelocity) rb.velocity = Vector3.Lerp(rb.velocity, rb.velocity.normalized * velocityForce,
                velocityOverTimeCurve.Evaluate(Time.fixedTime - timeLaunchedFlexible));
            
            // The sweep must run before prevPos is overwritten, because it covers exactly the path
            // moved since the last step.
            if (sphereCastWhileTraveling) TrySpherecast();
            previousVelocity = rb.velocity;
            prevPos = transform.position;
            prevRot = transform.eulerAngles;
        }
    }

    public Vector3 previousVelocity { get; protected set; }

    /// <summary>
    /// Sweeps a sphere of the given radius from the last recorded position to the current one, so
    /// thin targets passed between physics steps are still hit, and feeds each hit collider to the
    /// hitbox as if it had entered its trigger.
    /// </summary>
    public void TrySpherecast() {
        Vector3 direction = transform.position - prevPos;
        RaycastHit[] hits = Physics.SphereCastAll(prevPos,
            radius, direction, direction.magnitude, layerMask);
        for (int i = 0; i < hits.Length; i++) {
            hitbox.ForceTriggerEnterEvent(hits[i].collider);
        }
    }

    [BoxGroup("Spherecasting")] public bool sphereCastWhileTraveling;
    [BoxGroup("Spherecasting")] [ShowIf("sphereCastWhileTraveling")] public Hitbox hitbox;
    [BoxGroup("Spherecasting")] [ShowIf("sphereCastWhileTraveling")] public float radius;
    [BoxGroup("Spherecasting")] [ShowIf("sphereCastWhileTraveling")] public LayerMask layerMask;

    protected virtual void OnCollisionEnter(Collision coll) {
        // True only when the collider's layer bit is already in the environment mask; for layer 8,
        // OR-ing in 256 leaves the mask unchanged only if bit 256 was set.
        if ((GlobalSettings.settings.environmentLayers == (GlobalSettings.settings.environmentLayers |
                                                           (1 << coll.gameObject.layer)))) {
            if (stick) {
                // Uses the first contact point; non-environment collisions are ignored here and
                // are left to HitSomething.
                StartCoroutine(StickIntoPoint(coll.GetContact(0).point, coll.GetContact(0).normal, coll.transform,
                    false, coll));
            }
            else if (destroyOnHit) {
                Impact();
                BreakOnHit();
            }
        }
    }

    public virtual void HitSomething(HitEvent e) {
        // Parry events are handled before stick or destroy logic, so a parried projectile never
        // sticks.
        if (e.damageType == HitEvent.DAMAGETYPE.PARRY) {
            GetParried(e);
            return;
        }

        if (stick) {
            // Sticks near the target's center with a random vertical offset of up to half a unit,
            // parented to the chest pivot for the player so it follows the body.
            Vector3 point = e.target.GetCenter() + Vector3.up * Random.Range(-0.5f, 0.5f);
            StartCoroutine(StickIntoPoint(point, prevPos - e.contactPoint,
                e.target is Player p ? p.chestPivotTransform : e.target.transform, true));
        }
        else if (destroyOnHit) {
            // Snaps to the contact point first so impact sound, shake and explosion happen where
            // the hit landed.
            transform.position = e.contactPoint;
            Impact();
            BreakOnHit();
        }
    }

    public override void GetParried(HitEvent e) {
        // When parrying is not allowed, nothing happens and the projectile keeps flying.
        if (canBeParried) {
            if (parryDeflectionType == ParryDeflectionType.ReturnDeflection) {
                ResetCollisionIgnores();
                // Sends the shot straight back, scaled by parryDeflectionSpeed, launched by the
                // parrier and homing on the original launcher.
                Launch(e.source, -rb.velocity * parryDeflectionSpeed, source);
            }
            else if (parryDeflectionType == ParryDeflectionType.BounceDeflection) {
                ResetCollisionIgnores();
                Entity launcher = e.source;
                Vector3 horizontalV = Util.ZeroY(rb.velocity);
                // Adds one unit of up to the flat direction, giving a 45 degree upward bounce: a
                // velocity of (10,0,0) becomes (0.71,0.71,0) times 10 times parryDeflectionSpeed.
                // With no horizontal motion it goes straight up.
                horizontalV = horizontalV.normalized + Vector3.up;
                Vector3 finalV = horizontalV.normalized * rb.velocity.magnitude * parryDeflectionSpeed;
                Launch(launcher, finalV, source);
            }
            else {
                Impact();
                BreakOnHit();
            }
        }
    }

    /// <summary>
    /// Idempotent through the broken flag, which also stops FixedUpdate from moving the projectile.
    /// </summary>
    protected virtual void BreakOnHit() {
        if (broken) return;
        broken = true;
        if (travelEventEmitter) travelEventEmitter.Stop();
        if (projectileObject) projectileObject.SetActive(false);
        // While the application quits, effects and the explosion are skipped so nothing new is
        // spawned during teardown.
        if (!isQuitting) {
            if (breakFX) {
                breakFX.SetActive(true);
                // Unparented so the effect keeps playing after this object is destroyed one second
                // later.
                breakFX.transform.SetParent(null);
            }

            Explode();
        }

        Destroy(gameObject, 1f);
    }

    protected virtual void Impact() {
        if (lingeringTrailRendererFX) lingeringTrailRendererFX.emitting = false;
        if (lingeringTrailFX) lingeringTrailFX.Stop();
        CameraController.instance.ProximityShake(shake, transform.position, 1f);
        // Zeroing velocity here keeps the projectile from carrying on while its break or stick is
        // processed.
        rb.velocity = Vector3.zero;
        AudioManager.PlayOneShot(impactEvent, transform.position);
    }

    protected virtual void Explode() {
        if (explosionOnImpact) {
            // A neutral explosion gets no source, so it is not credited to the launcher.
            Explosion.Create(explosionOnImpact.gameObject, neutralExplosion ? null : source, transform.position);
        }
    }

    IEnumerator StickIntoPoint(Vector3 point, Vector3 normal, Transform parent, bool stuckInEntity = false,
        Collision coll = null) {
        // A projectile already broken can still stick into an entity, but not into the
        // environment.
        if (broken && !stuckInEntity) yield break;
        // Waits one frame and then a physics step before sticking, and gives up if the struck
        // collider was disabled meanwhile.
        yield return null;
        yield return new WaitForFixedUpdate();
        if (coll != null && coll.collider && !coll.collider.enabled) yield break;
        // The physical shutdown happens only the first time: the child hitbox is destroyed so it
        // stops dealing hits, and the body turns kinematic so it stays where it is placed.
        if (!broken) {
            Impact();
            Hitbox removeFromPlayer = GetComponentInChildren<Hitbox>();
            if (removeFromPlayer) Destroy(removeFromPlayer.gameObject);
            if (travelEventEmitter) travelEventEmitter.Stop();
            SetPhysicalCollidersActive(false);
            rb.drag = drag;
            rb.isKinematic = true;
            rb.interpolation = RigidbodyInterpolation.None;
        }

        if (stickPoint) {
            // Offsets the body so stickPoint, not the pivot, lands on the hit point: if stickPoint
            // is 0.3 ahead of the pivot, the pivot ends up 0.3 behind the point.
            transform.position = point + (transform.position - stickPoint.position);
        }
        else {
            transform.position = point;
        }

        if (stickFX && !broken) {
            stickFX.SetActive(true);
            stickFX.transform.SetParent(null);
        }

        // Keeps world placement while parenting, so the projectile moves with what it stuck in.
        transform.SetParent(parent, true);
        transform.eulerAngles = prevRot;
        broken = true;
        Destroy(gameObject, 60);
        // Removing this component ends FixedUpdate and further hit handling, leaving only the
        // visual, which is destroyed after 60 seconds.
        Destroy(this);
    }

    public static ProjectileEntity Create(ProjectileEntity prefab, Entity source, Vector3 position,
        Quaternion rotation, Vector3 velocity) {
        ProjectileEntity e = Instantiate(prefab, position, rotation);
        e.source = source;
        e.Launch(source, velocity);
        return e;
    }
    
    protected bool isQuitting;
    /// <summary>
    /// Set when the application quits so BreakOnHit skips spawning effects during shutdown.
    /// </summary>
    void OnApplicationQuit() {
        isQuitting = true;
    }
}
