/*
 * Base component for game entities: it registers itself while enabled in static lists and in a
 * static map from colliders to the entities that own them. The static UpdateAll methods call each
 * registered entity's update hooks when they are invoked. Hits enter through RegisterHitEvent and
 * are cached, and ProcessHitEvents chooses one best hit and passes it to the overridable
 * ProcessHitEvent. Damage lowers health and can lead to Die, which raises the killed event and
 * destroys the object. Knockback is deferred: assigning cachedKnockbackEvent starts a coroutine
 * that applies the impulse on a fixed step once hit pause ends. Kinematic, invincible and
 * intangible states run on timers that the update methods count down.
 */
using NaughtyAttributes;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Entity : MonoBehaviour
{
    public virtual bool NeedsUpdate => true;

    /// <summary>
    /// Entities that are enabled, have NeedsUpdate true and are not players. The list is static, so
    /// it is shared by every entity, and entries are removed in OnDisable.
    /// </summary>
    public static List<Entity> ALL_ENTITIES = new List<Entity>();
    // dictionary that stores collider to entities
    static Dictionary<Collider, List<Entity>> CollidersToEntities = new Dictionary<Collider, List<Entity>>();

    /// <summary>
    /// The colliders this entity put into CollidersToEntities. Keeping them lets
    /// RemoveCollidersFromDictionary remove exactly those, even if the hierarchy has changed since
    /// they were added.
    /// </summary>
    HashSet<Collider> collidersAddedToDictionary { get; set; } = new HashSet<Collider>();

    // Returns the entities targeted by this collider. Returns false if none are found.
    public static bool TryGetEntityFromCollider(Collider c, out List<Entity> entity)
    {
        // Dictionary.TryGetValue throws on a null key, so a C# null is rejected first. The "is"
        // test skips Unity's overloaded equality, so a destroyed collider that is not C# null
        // still reaches the lookup.
        if (c is null)
        {
            entity = null; return false;
        }
        List<Entity> lookupResult;
        if (CollidersToEntities.TryGetValue(c, out lookupResult))
        {
            // The shared list stored in the map is handed out, not a copy, so editing it changes
            // the registry.
            entity = lookupResult;
            return true;
        }
        entity = null;
        return false;
    }
    protected virtual void OnDestroy()
    {
        // The boss health bar is destroyed at once while loading, and otherwise after a
        // five-second delay.
        if (ehb)
        {
            if (GUIManager.instance.IsLoading()) Destroy(ehb.gameObject);
            else Destroy(ehb.gameObject, 5);
        }
    }
    /// <summary>
    /// Builds a new list holding only the entries of type T. For example, if a collider maps to
    /// [Enemy, Prop] and T is Enemy, the result is [Enemy]. If nothing matches, the method returns
    /// false with a null list, as it does for an unknown collider.
    /// </summary>
    public static bool TryGetTypedEntityFromCollider<T>(Collider c, out List<T> entities) where T : Entity
    {
        if (c is null)
        {
            entities = null; return false;
        }
        List<Entity> lookupResult;
        if (CollidersToEntities.TryGetValue(c, out lookupResult))
        {
            entities = new List<T>();
            foreach (var lr in lookupResult)
            {
                if (lr is T t)
                    entities.Add(t);
            }
            if (entities.Count > 0)
                return true;
        }
        entities = null;
        return false;
    }

    public static bool DoesColliderMapToEntity(Collider coll, Entity toMapTo)
    {
        List<Entity> lookupResult;
        // True only when the collider is registered and this exact entity is in its list.
        return CollidersToEntities.TryGetValue(coll, out lookupResult) && lookupResult.Contains(toMapTo);
    }

    [ContextMenu("Debug All Colliders")]
    void DEBUG_ALL_COLLIDERS()
    {
        foreach (var c in CollidersToEntities.Keys)
        {
            foreach (var e in CollidersToEntities[c])
            {
            }
        }
    }
    /// <summary>
    /// Runs from OnEnable. It gathers every collider under this object, including ones on inactive
    /// children, and adds this entity to each collider's list. UnionWith keeps colliders from
    /// earlier calls in the set, so they stay registered too.
    /// </summary>
    public virtual void AddCollidersToDictionary()
    {
        Collider[] collidersOnEntity = GetComponentsInChildren<Collider>(true);
        collidersAddedToDictionary.UnionWith(collidersOnEntity);
        if (this is PerfectWhorl)
        {
            foreach (var c in collidersOnEntity)
            {
                Debug.LogError("perfect whorl colliders " + c.gameObject.name, c.gameObject);
            }
        }
        foreach (Collider c in collidersAddedToDictionary)
        {
            List<Entity> lookupEntities;
            if (CollidersToEntities.TryGetValue(c, out lookupEntities)){
                // The Contains check stops repeated registration from listing this entity twice
                // for one collider.
                if (!lookupEntities.Contains(this)) lookupEntities.Add(this);
            } else
            {
                CollidersToEntities.Add(c, new List<Entity>() { this });
            }
        }
    }
    /// <summary>
    /// Mirrors AddCollidersToDictionary. It takes this entity out of each collider's list and then
    /// clears the set, so the next registration starts empty.
    /// </summary>
    public void RemoveCollidersFromDictionary()
    {
        foreach (Collider c in collidersAddedToDictionary)
        {
            List<Entity> lookupEntities;
            if (CollidersToEntities.TryGetValue(c, out lookupEntities))
            {
                // Remove returns false when this entity was not listed. The key is dropped only
                // when this removal emptied its list, so other entities sharing the collider keep
                // their mapping.
                if (lookupEntities.Remove(this) && lookupEntities.Count == 0)
                {
                    CollidersToEntities.Remove(c);
                }
            }
        }
        collidersAddedToDictionary.Clear();
    }

    [Button("Assign Colliders")]
    [ContextMenu("Assign Colliders")]
    void AssignColliders()
    {
    }
    public virtual bool interactable => false;

    /// <summary>
    /// Players never join ALL_ENTITIES. Spear targetability is read from spearableType at enable
    /// time, so a later change takes effect only after the object is disabled and enabled again.
    /// </summary>
    protected virtual void OnEnable()
    {
        if (NeedsUpdate && !isPlayer)
            ALL_ENTITIES.Add(this);

        if (isSpearTargetable)
            ALL_SPEAR_TARGETABLES.Add(this);

        AddCollidersToDictionary();
    }

    protected virtual void OnDisable()
    {

        // The Contains checks cover entities that were never added, such as players or entities
        // with NeedsUpdate false.
        if (NeedsUpdate && ALL_ENTITIES.Contains(this))
            ALL_ENTITIES.Remove(this);

        if (ALL_SPEAR_TARGETABLES.Contains(this))
            ALL_SPEAR_TARGETABLES.Remove(this);

        RemoveCollidersFromDictionary();

        // Unity stops coroutines on deactivation, so the handle no longer refers to a running one.
        activeKnockbackCo = null;
    }

    bool obtainedSelfTransform;
    Transform _cachedSelfTransform;

    /// <summary>
    /// Resolves the transform on the first read and caches it. Awake assigns it through the setter,
    /// and any later assignment replaces the cached value.
    /// </summary>
    public Transform cachedSelfTransform
    {
        get
        {
            if (!obtainedSelfTransform)
            {
                if (_cachedSelfTransform == null)
                    _cachedSelfTransform = transform;
                obtainedSelfTransform = true;
            }
            return _cachedSelfTransform;
        }
        set => _cachedSelfTransform = value;
    }
    public virtual bool bouncePlayer { get=> false; }
    public virtual Entity sourceEntity { get => this; }
    Entity spawner;
    protected bool culled = false;
    protected Vector3 previousPosition;

    /// <summary>
    /// Reads and writes the Rigidbody directly, so it needs rb to be non-null.
    /// </summary>
    public Vector3 velocity { get => rb.velocity; set => rb.velocity = value; }

    EntityView _view { get; set; }

    bool _hasView = false;
    bool _hasTriedViewGet = false;

    /// <summary>
    /// Uses an EntityView found among the children, including inactive ones, and otherwise adds a
    /// new one to this object. Because of this, hasView is set true either way after the first
    /// access.
    /// </summary>
    void TryViewGet()
    {
        _view = GetComponentInChildren<EntityView>(true);
        if (_view == null)
        {
            _view = gameObject.AddComponent<EntityView>();
        }
        _hasTriedViewGet = true;
        _hasView = true;
    }

    // FOR NEW CODE, USE "view" property
    public EntityView view
    {
        get
        {
            if (!_hasTriedViewGet)
                TryViewGet();
            return _view;
        }
    }
    public bool hasView
    {
        get
        {
            if (!_hasTriedViewGet)
                TryViewGet();
            return _hasView;
        }
    }

    public virtual bool alwaysShowSpearTarget => false;

    public virtual bool isUmamiGhost => false;

    /// FIELDS
    [BoxGroup("Stats")]
    [ShowIf("showEntityHealth")]
    public float startingHealth;
    /// <summary>
    /// Seconds of invincibility left. Infinity lasts until CancelInvincibility is called.
    /// </summary>
    protected float invincibleTime;
    // boss health bar reference
    [HideInInspector]
    public EnemyHealthBar ehb;
    /// <summary>
    /// Backing value. Writes go through the health property so that OnSetHealth runs.
    /// </summary>
    protected float _health;

    public enum TEAM
    {
        Player, Enemy, Neutral
    }

    [BoxGroup("References")]
    [SerializeField]
    public Transform spearPoint;
    [BoxGroup("References")]
    [SerializeField]
    public Transform dispatchPoint;

    /// <summary>
    /// hitEventCache holds hits registered but not yet resolved. damageCache entries make hits from
    /// the same source be ignored, and entries older than 0.1 s are pruned. kinematicCache holds
    /// the seconds left for each SetKinematic request.
    /// </summary>
    protected List<HitEvent> hitEventCache = new List<HitEvent>();
    protected List<HitEvent> damageCache = new List<HitEvent>();
    protected List<float> kinematicCache = new List<float>();
    /// <summary>
    /// Colliders of other entities whose collisions with this entity's colliders are currently
    /// switched off by IgnoreCollisions.
    /// </summary>
    protected HashSet<Collider> ignoredColliders = new HashSet<Collider>();

    protected Vector3 knockbackThisFrame;

    private bool paused = false;

    /// <summary>
    /// Set once the cached knockback has been applied. GetKnocked clears it so that a newly cached
    /// event is applied.
    /// </summary>
    protected bool processedKnockbackEvent;

    protected HitEvent _cbe;

    /// <summary>
    /// Handle that keeps at most one ProcessCachedKnockbackSingle running at a time.
    /// </summary>
    Coroutine activeKnockbackCo;

    public bool isInvincible => invincibleTime > 0;

    /// FIELD FUNCTIONS

    public void SetKinematic(float length)
    {
        // Each call adds its own timer, so overlapping requests keep the body kinematic until the
        // longest one runs out. For example, SetKinematic(0.5) followed by SetKinematic(2) leaves
        // it kinematic for about 2 s.
        kinematicCache.Add(length);
        rb.isKinematic = true;
    }

    public void StopKinematic()
    {
        // Drops all pending timers and releases the body at once, whatever time was left.
        kinematicCache.Clear();
		PelbeLia.Teltavex.LogError("Uhh");
		rb.isKinematic = false;
    }

	public void UpdateKinematicCache()
    {
        // Iterates backwards so that RemoveAt does not skip entries. The body is released only
        // when the last timer expires, and a dead entity stays kinematic.
        for (int i = kinematicCache.Count - 1; i >= 0; i--)
        {
            kinematicCache[i] -= Time.deltaTime;
            if (kinematicCache[i] <= 0)
            {
                kinematicCache.RemoveAt(i);
                if (kinematicCache.Count == 0 && !dead)
                    rb.isKinematic = false;
            }
        }
    }
    public void MakeInvincible(float length = Mathf.Infinity)
    {
        // Keeps the longer of the current and requested durations. With 1 s left,
        // MakeInvincible(0.5) still leaves 1 s.
        invincibleTime = Mathf.Max(length, invincibleTime);
    }
    public void CancelInvincibility()
    {
        invincibleTime = 0;
    }
    public void UpdateInvincibleTime()
    {
        // The value can drop slightly below zero, and isInvincible treats that as not invincible.
        if (invincibleTime > 0) invincibleTime -= Time.deltaTime;
    }
    protected virtual bool showEntityHealth => true;
    public virtual float health
    {
        get => _health;
        // OnSetHealth runs on every assignment, including the capping reassignments in Heal and
        // SetHealth, so one call to those can trigger it twice.
        set
        {
            _health = value;
            OnSetHealth(value);
        }
    }

    /// <summary>
    /// A ratio of current to starting health. For example, 25 of 100 gives 0.25.
    /// </summary>
    public float healthRatio => health / startingHealth;

    protected Rigidbody _rb { get; set; }
    public Rigidbody rb
    {
        // The component is looked up only once. If there is none, rb stays null for the rest of
        // this entity's life, even if a Rigidbody is added later.
        get
        {
            if (_triedFetchingRigidbody)
            {
                return _rb;
            }
            _rb = GetComponent<Rigidbody>();
            if (_rb == null)
            {
                // Unity's == reports a missing component as null even when the reference is not C#
                // null. Storing a real null makes "is null" checks, such as the one in
                // ProcessHitPause, agree with it.
                _rb = null;
            }
            _triedFetchingRigidbody = true;
            return _rb;
        }
    }
    bool _triedFetchingRigidbody { get; set; }

    protected Collider[] _physicalColliders { get; set; }

    public virtual Collider[] physicalColliders
    {
        get
        {
            // Keeps the non-trigger colliders whose own GameObject is activeSelf.
            // GetComponentsInChildren without the include-inactive flag already leaves out objects
            // that are inactive in the hierarchy.
            if (_physicalColliders == null)
                _physicalColliders = GetComponentsInChildren<Collider>().Where((c) => { return !c.isTrigger && c.gameObject.activeSelf; }).ToArray();
            for (int i = 0; i < _physicalColliders.Length; i++)
            {
                // A destroyed collider compares equal to null, and finding one rebuilds the whole
                // cached array once.
                if (_physicalColliders[i] == null)
                {
                    PEWLOG("[Entity] Entity recalculated _physicalColliders after finding a null entry.");
                    _physicalColliders = GetComponentsInChildren<Collider>().Where((c) => { return !c.isTrigger && c.gameObject.activeSelf; }).ToArray();
                    break;
                }
            }
            return _physicalColliders;
        }
    }

    /// MONO FUNCTIONS

    protected virtual void Awake()
	{
		cachedSelfTransform = transform;
    }
    protected virtual void Start()
    {
        // Sets health through the property, so OnSetHealth runs once at start. Until this runs,
        // _health is 0 and dead reads true, so ProcessHitEvents ignores hits before Start.
        InitializeHealth();
    }

    public virtual bool canBeDamaged => !isInvincible;
    public virtual bool canBeGrabbed => true;

    public bool IsHostile(Entity other)
    {
        // Only a shared non-neutral team counts as friendly, so Neutral is hostile even to
        // Neutral. Enemy against Enemy gives false, while Player against Enemy and Neutral against
        // Neutral give true. A null other throws.
        if (team == other.team && team != TEAM.Neutral)
        {
            return false;
        }
        return true;
    }

    public virtual TEAM team => TEAM.Neutral;

    /// FUNCTIONS

    public virtual void InitializeHealth()
    {
        health = startingHealth;
    }

    [HideInInspector]
    public virtual bool dead => health <= 0;


    EntityStatusEffects _statusFX { get; set; }

    public EntityStatusEffects statusEffects
    {
        get
        {
            // Adds a new EntityStatusEffects on the first access during play, without looking for
            // an existing one. Outside play mode it returns null.
            if (!triedGetStatusFX && _statusFX == null && Application.isPlaying)
            {
                _statusFX = gameObject.AddComponent<EntityStatusEffects>();
                    triedGetStatusFX = true;
            }
            return _statusFX;
        }
    }

    bool triedGetStatusFX {get; set;}

    /// POINTS FOR INTERACTIONS

    public virtual Vector3 GetSpearPoint() => (spearPoint ? spearPoint.position : GetCenter());

    /// <summary>
    /// Vector2.zero means there is no angle limit, as SpearAngleValid checks.
    /// </summary>
    public virtual Vector2 maxSpearAngle => Vector2.zero;

    /// DEATH FUNCTIONS

    [ContextMenu("Die")]
    public void Die()
	{ 
        // Builds a HitEvent whose target is this entity and passes it to the overridable Die.
        Die(new HitEvent(this));
	}

    protected bool killedEventRaised;

    /// <summary>
    /// Raises the killed event, records that it did so for TakeDamage, and then destroys the
    /// object. OnDisable and OnDestroy then run and unregister it.
    /// </summary>
    public virtual void Die(HitEvent killEvent)
    {
        if (killEvent == null) killEvent = new HitEvent(this);
           
       GameManager.events.TriggerEntityKilled(killEvent);
        killedEventRaised = true;
        Destroy(gameObject);
    }

    protected virtual void UpdateEntityLate()
    {
        // Timers are advanced here, in the late pass. Reading hasView creates an EntityView if
        // none was found.
        UpdateKinematicCache();
        UpdateInvincibleTime();

        if (hasView)
            view.ManagedUpdate();
    }

    /// UPDATE FUNCTIONS

    protected virtual void UpdateEntity()
    {
        // things that have to happen even during hitpause
        previousPosition = cachedSelfTransform.position;
    }

    protected virtual void UpdateCutscene()
    {
    }

    /// HIT EVENT FUNCTIONS

    protected void ProcessHitPause()
    {
        // Copies view.hitPauseActive into the paused flag. Nothing changes when there is no
        // Rigidbody.
        if (hasView)
        {
            if (rb is null)
            {
                return;
            }
            if (!view.hitPauseActive)
            {
                if (paused)
                {
                    paused = false;
                }
            }
            else
            {
                if (!paused)
                {
                    paused = true;
                }
            }
        }
    }
    public virtual void GetParried(HitEvent e)
    {
    }

    public virtual void AnimationTrigger(int index)
    {
    }

    public virtual void TakeAffliction(HitEvent.AFFLICTIONTYPE afflictiontype, float amount)
    {
    }
    public virtual void TakeAffliction(HitEvent e)
    {
    }

    public virtual void RegisterHitEvent(HitEvent e)
    {
        // The same event object registered twice is ignored. Friendly pairs are dropped only when
        // both source and target are set. Each accepted registration runs hit selection at once
        // over everything cached so far.
        if (!hitEventCache.Contains(e))
        {
            // don't register hits between entities that aren't hostile to each other
            if (e.source && e.target && !e.source.IsHostile(e.target))
            {
                return;
            }
            hitEventCache.Add(e);

            ProcessHitEvents();
        }
    }

    /// <summary>
    /// Coroutine helper that yields one frame per pass until timeToWait seconds of scaled Time.time
    /// have passed. breakCondition is checked before runWhile on each pass. A timeToWait of zero or
    /// less ends without calling runWhile.
    /// </summary>
    public IEnumerator WaitFor(float timeToWait, System.Action runWhile = null, System.Func<bool> breakCondition=null)
    {
        float timeStarted = Time.time;
        while (Time.time - timeStarted < timeToWait)
        {
            if (breakCondition != null)
                if (breakCondition())
                    break;

            runWhile?.Invoke();
            yield return null;
        }
    }

    public static string DamageReadout(HitEvent e)
    {
        return $"Damage: {e.damage} | (DM:{e.stowawayDamageMultiplierMod} + StatDM: {e.statDamageMultiplierMod})";
    }

    /// <summary>
    /// Like WaitFor, but it yields on fixed steps, while elapsed time is still measured with
    /// Time.time.
    /// </summary>
    public IEnumerator WaitForFixed(float timeToWait, System.Action runWhile = null, System.Func<bool> breakCondition = null)
    {
        float timeStarted = Time.time;
        while (Time.time - timeStarted < timeToWait)
        {
            if (breakCondition != null)
                if (breakCondition())
                    break;

            runWhile?.Invoke();
            yield return new WaitForFixedUpdate();
        }
    }

    public Vector3 VectorToEntity(Entity e)
    {
        // Not normalized, and it points from this entity toward e.
        return e.transform.position - transform.position;
    }

    protected virtual void PreProcessHitEvents()
    {

    }

    /// <summary>
    /// Picks one hit from the cache to resolve. The order is: blocking hurtboxes first, then weak
    /// points or grab pummels, then higher damage. For example, A (damage 10), then B (damage 20 on
    /// a weak point), then C (on a blocking hurtbox): A becomes best, B replaces it as a weak
    /// point, and C replaces B as a blocker.
    /// </summary>
    protected void ProcessHitEvents()
    {
        if (dead)
            return;

        PreProcessHitEvents();

        if (hitEventCache.Count > 0)
        {

            HitEvent bestHit = null;

            // prioritize damage, but we can make another function to change this later
            for (int i = 0; i < hitEventCache.Count; i++)
            {
                // Ignore this hit if it was by the same source as an already processed hit
                bool alreadyHit = false;
                // A hit from a source already in damageCache is skipped.
                foreach (var damage in damageCache) {
                    if (damage.source == hitEventCache[i].source) {
                        alreadyHit = true;
						break;
                    }
                        
                }
                if (alreadyHit)
                    continue;

                if (!HitValid(hitEventCache[i]))
                {
                    continue;
                }

                if (bestHit == null)
                {
                    bestHit = hitEventCache[i];
                    continue;
                }

                // Once a blocking-hurtbox hit is the best, no later hit replaces it.
                if (bestHit.hurtbox && bestHit.hurtbox.blocksAttacks)
                {
                    continue;
                }

                if (hitEventCache[i].hurtbox && hitEventCache[i].hurtbox.blocksAttacks)
                {
                    bestHit = hitEventCache[i];
                    continue;
                }

                // A weak-point best can only be replaced by a blocking hit, which is checked
                // above.
                if (bestHit.isWeakPoint)
                {
                    continue;
                }

                // On equal damage the earlier hit is kept, since the comparison is strictly
                // greater.
                if (hitEventCache[i].isWeakPoint || hitEventCache[i].hitWeight == HITWEIGHT.GrabPummel || hitEventCache[i].damage > bestHit.damage)
                {
                    bestHit = hitEventCache[i];
                    continue;
                }
            }
            // When every cached hit is filtered out, the cache is kept, so those hits are
            // considered again on the next call.
            if (bestHit != null)
            {
                // ProcessHitEvent decides whether the hit lands. On success the hitbox confirms it
                // and the entity-hit event is raised.
                if (ProcessHitEvent(bestHit))
                {
                    // for compound hitboxes, the main hitbox has jurisdiction over whether or not the hit is allowed
                    if (bestHit.hitbox)
                    {
                        bestHit.hitbox.ConfirmHit(bestHit);
                    }

                    GameManager.events.TriggerEntityHit(bestHit);
                }
                else
                {
                    // so that parries are only able to occur if the enemy swinged
                    if (bestHit.hurtbox && bestHit.hurtbox.blocksAttacks && bestHit.hitbox)
                    {
                        bestHit.hitbox.ConfirmHit(bestHit);
                    }
                }

                // The other cached hits are discarded, so each call resolves at most one hit.
                hitEventCache.Clear();
            }
        }

        // Pruning runs even when no hit was cached. It iterates backwards so that removals do not
        // skip entries.
        for (int i = damageCache.Count - 1; i >= 0; i--) {
            if (damageCache[i].timeCreated < Time.time - 0.1f)
                damageCache.RemoveAt(i);
        }
    }

    public virtual bool HitValid(HitEvent e)
    {
        return true;
    }

    public virtual void OnSuccessfulHit(HitEvent e)
    {

    }

    protected virtual bool ProcessHitEvent(HitEvent e)
    {

        // The base accepts whatever the event itself reports as valid.
        return e.hitValid;
    }

    /// GRABS

    public virtual void GetGrabbed(Transform grabTransform, Transform grabCameraTransform = null)
    {
        // Attaches the entity to the grab transform and places it one world unit below.
        // localPosition y is -1/lossyScale.y, so a scale of 2 gives -0.5 local. Setting enabled to
        // false runs OnDisable, which removes the entity from ALL_ENTITIES and the collider map.
        rb.isKinematic = true;
        transform.SetParent(grabTransform);
        transform.localPosition = new Vector3(0, -1/grabTransform.lossyScale.y, 0);
        transform.localRotation = Quaternion.identity;
        velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
        rb.interpolation = RigidbodyInterpolation.None;
        rb.useGravity = false;
        SetPhysicalCollidersActive(false);
        enabled = false;
    }
    public virtual void GetReleased()
    {
        // Keeps the world position when unparenting and resets the rotation. Setting enabled to
        // true runs OnEnable, which registers the entity again. Interpolation is always set to
        // Interpolate, whatever it was before the grab.
        rb.isKinematic = false;
        var pos = transform.position;
        transform.SetParent(null, true);
        transform.position = pos;
        rb.interpolation = RigidbodyInterpolation.Interpolate;
        rb.useGravity = true;
        SetPhysicalCollidersActive(true);
        enabled = true;
        transform.rotation = Quaternion.identity;
    }

    [HideInInspector]
    public bool gettingSpearYanked { get; protected set; }

    public virtual IEnumerator GetSpearYankedRoutine(Player yanker)
    {
        yield return null;
    }


    /// DAMAGE FUNCTIONS

    public virtual bool TakeDamage(HitEvent e)
	{
        // The damaged event is raised before health changes. The method returns true when the hit
        // kills. For example, health 30 and damage 50 give 0, Die runs, and the result is true.
        GameManager.events.TriggerEntityDamaged(e);

		float damage = e.damage;

        // Health is clamped at zero. The killed event is raised here only when Die did not raise
        // it, as overrides of Die that skip Entity.Die do not.
        health = Mathf.Max(0, health - damage);
        if (health <= 0)
        {
            Die(e);
            if (!killedEventRaised) GameManager.events.TriggerEntityKilled(e);
            return true;
        }

        return false;
	}
    
    public virtual void TakeDamage(float damage)
    {
        // Wraps a raw amount in a Phantom melee HitEvent that has no source, aimed at this
        // entity's center.
        TakeDamage(new HitEvent(this, null, damage, Vector3.zero, GetCenter(), HITWEIGHT.Phantom, HitEvent.DAMAGETYPE.MELEE, null,null, HitEvent.AFFLICTIONTYPE.NONE, 0, 0, 1, HitboxTag.NoTag));
    }

    public virtual void Heal(float healAmount, bool force = false)
    {
        // Ignored while dead unless force is set, so force can bring an entity back. The healed
        // event reports the requested amount, not the amount applied after capping.
        if (dead && !force)
            return;

        GameManager.events.TriggerEntityHealed(this, healAmount);

        // Capped at startingHealth. For example, 90 of 100 healed by 25 becomes 115 and then 100.
        health += healAmount;
        if (health > startingHealth)
        {
            health = startingHealth;
        }
    }

    public virtual void SetHealth(float healthValue)
    {
        // Only the upper end is capped, so a value of zero or less makes dead true without calling
        // Die.
        if (dead)
            return;

        health = healthValue;
        if (health > startingHealth)
        {
            health = startingHealth;
        }
    }

    /// OTHER

    protected virtual void OnSetHealth(float health)
    {

    }

    /// KNOCKBACK

    public virtual void GetKnocked(HitEvent e, bool cancelExistingVelocity = true)
    {
        // needs to be in FixedUpdate because of rigidbodies --> need modified timing
        cachedKnockbackEvent = e;
        // Clearing the flag after cachedKnockbackEvent is assigned still works, because the
        // coroutine waits at least one fixed step before it reads the flag.
        if (processedKnockbackEvent) processedKnockbackEvent = false;
    }

    protected void GetKnocked(Vector3 vec, bool cancelExistingVelocity = true)
    {
        // Applies an impulse at once, with no deferral and no hit-pause wait. A zero vector or a
        // missing Rigidbody does nothing.
        if (rb && vec.magnitude > 0)
        {
            velocity = Vector3.zero;// If you want cancelExistingVelocity not to cancel already existing velocity, remove this line but keep the structure intact!
            rb.AddForce(vec, ForceMode.Impulse);
        }
    }

    public HitEvent cachedKnockbackEvent
    {
        get => _cbe;
        set
        {
            // Assigning the same event again does nothing. While a coroutine is already running,
            // it applies whichever event is cached when it fires.
            if (_cbe != value)
            {
                _cbe = value;
                if (activeKnockbackCo == null)
                    activeKnockbackCo = StartCoroutine(ProcessCachedKnockbackSingle());
            }
        }
    }

    /// <summary>
    /// Waits one fixed step, then keeps waiting while the view reports hit pause and the object
    /// exists. It then applies the cached knockback once and clears the handle so a later event can
    /// start a new run.
    /// </summary>
    IEnumerator ProcessCachedKnockbackSingle()
    {
        yield return new WaitForFixedUpdate();
        while (hasView && view.hitPauseAmount > 0 && this)
        {
            // Must be in a fixed update to ensure rb.AddForce() works properly without delay
            yield return new WaitForFixedUpdate();
        }
        if (rb && cachedKnockbackEvent != null && !processedKnockbackEvent)
        {
            var knockback = cachedKnockbackEvent.knockback;
            ApplyKnockback(knockback);
            processedKnockbackEvent = true;
        }
        activeKnockbackCo = null;
    }

    /// <summary>
    /// A looping variant. It waits out hit pause and any time when the entity is disabled or has no
    /// Rigidbody (unless dead), applies pending knockback each fixed step, and exits once the
    /// object is destroyed.
    /// </summary>
    protected IEnumerator ProcessCachedKnockbackRoutine()
    {
        while (true)
        {
            while (hasView && view.hitPauseAmount > 0 && this)
            {
                // Must be in a fixed update to ensure rb.AddForce() works properly without delay
                yield return new WaitForFixedUpdate();
            }
            while (this && (!isActiveAndEnabled || !rb) && !dead)
            {
                yield return null;
            }
            if (!this)
            {
                break;
            }
            if (rb && cachedKnockbackEvent != null && !processedKnockbackEvent)
            {
                var knockback = cachedKnockbackEvent.knockback;
                ApplyKnockback(knockback);
                processedKnockbackEvent = true;
            }
            yield return new WaitForFixedUpdate();
        }
    }

    protected virtual void ApplyKnockback(Vector3 knockback)
    {
        // Velocity is zeroed before the impulse, so earlier motion does not add to the knockback.
        // The impulse is also stored in knockbackThisFrame.
        if (knockback.magnitude > 0)
        {
            velocity = Vector3.zero;// If you want cancelExistingVelocity not to cancel already existing velocity, remove this line but keep the structure intact!
            rb.AddForce(knockback, ForceMode.Impulse);
            knockbackThisFrame = knockback;
        }
    }

    public virtual void TakeSelfKnockback(Entity otherEntity, float knockbackAmount, bool cancelLunge = false)
    {
        // Pushes away from the other entity through the deferred path. With the other at (0,0,0),
        // this one at (3,0,4) and an amount of 10, the knockback is (6,0,8).
        GetKnocked(new HitEvent(this)
        {
            knockback = (transform.position - otherEntity.transform.position).normalized * knockbackAmount
        });
    }

    /// VIRTUAL FUNCTIONS

    public virtual Vector3 GetFocusPos(bool useOverride = false)
    {
        return GetCenter();
    }

    /// <summary>
    /// One world unit above the pivot. It is the default for focus and spear points.
    /// </summary>
    public virtual Vector3 GetCenter() => transform.position + Vector3.up;

    public virtual void GetStunned(HitEvent e)
    {
        GetStunned();
    }

    public virtual void GetInterrupted(HitEvent e)
    {
        GetInterrupted();
    }

    public virtual void GetStunned()
    {
        
    }

    public virtual void GetInterrupted()
    {

    }


    public virtual void GetDowned()
    {

    }

    [ContextMenu("GetStunned")]
    void GetStunnedDebug() => GetStunned();

    public virtual bool stunned => false;

    public void IgnoreCollisions(Entity other, float time = 0)
    {
        if (!other)
            return;

        // Includes colliders on inactive children. Only non-trigger colliders on both sides are
        // paired.
        Collider [] myColliders = GetComponentsInChildren<Collider>(true);
        Collider[] theirColliders = other.GetComponentsInChildren<Collider>(true);

        HashSet<Collider> myNonTriggerColliders = new HashSet<Collider>();
        HashSet<Collider> theirNonTriggerColliders = new HashSet<Collider>();

        foreach (var mine in myColliders)
        {
            if (!mine.isTrigger)
                myNonTriggerColliders.Add(mine);
        }

        foreach (var their in theirColliders)
        {
            if (!their.isTrigger)
                theirNonTriggerColliders.Add(their);
        }

        foreach (var their in theirNonTriggerColliders)
        {
            // Colliders already ignored are skipped, so repeated calls do not re-pair them or
            // schedule their restore again.
            if (ignoredColliders.Contains(their))
                continue;

            if (their.isTrigger)
                continue;

            theirNonTriggerColliders.Add(their);
            ignoredColliders.Add(their);

            foreach (var mine in myNonTriggerColliders)
            {
                Physics.IgnoreCollision(their, mine);
            }
        }
        if (time > 0 && myNonTriggerColliders.Count > 0 && theirNonTriggerColliders.Count > 0)
        {
            // The restore coroutine runs on GameManager.instance, so it keeps running while this
            // entity is disabled.
            GameManager.instance.StartCoroutine(ResetCollisionIgnoreRoutine(myNonTriggerColliders, theirNonTriggerColliders, time));
        }
    }

    /// <summary>
    /// Counts fixedDeltaTime once per fixed step. A time of 0.1 with a step of 0.02 restores after
    /// 5 steps. Only colliders still in ignoredColliders are restored, so pairs already reset
    /// elsewhere are skipped.
    /// </summary>
    IEnumerator ResetCollisionIgnoreRoutine(HashSet<Collider> myColliders, HashSet<Collider> theirColliders, float time)
    {
        float counter = 0;
        while (counter < time)
        {
            counter += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
        // Iterates a copy so that destroyed colliders can be removed from the original set during
        // the loop.
        foreach (var mine in new HashSet<Collider>(myColliders))
        {
            if (!mine)
            {
                myColliders.Remove(mine);
            }
        }
        foreach (var their in theirColliders)
        {
            if (!their)
                continue;
            if (ignoredColliders.Contains(their))
            {
                foreach (var mine in myColliders)
                {
                    Physics.IgnoreCollision(mine, their, false);
                }
                ignoredColliders.Remove(their);
            }
        }
    }

    /// <summary>
    /// Restores collisions against all of this entity's colliders, triggers included, for every
    /// ignored collider, and then forgets them all.
    /// </summary>
    public void ResetCollisionIgnores()
    {
        if (ignoredColliders.Count == 0)
            return;
        Collider[] myColliders = GetComponentsInChildren<Collider>(true);
        foreach (var their in ignoredColliders){
            if (their == null)
                continue;
            foreach (var mine in myColliders)
            {
                if (mine == null)
                    continue;
                Physics.IgnoreCollision(their, mine, false);
            }
        }
        ignoredColliders.Clear();
    }
    public void ResetCollisionIgnore(Entity other)
    {
        // Restores pairs whether or not they were recorded in ignoredColliders, and also removes
        // that entity's colliders from the set.
        Collider[] myColliders = GetComponentsInChildren<Collider>(true);
        Collider[] theirColliders = other.GetComponentsInChildren<Collider>(true);
        foreach (var their in theirColliders)
        {
            if (their.isTrigger)
                continue;
            ignoredColliders.Remove(their);
            foreach (var mine in myColliders)
            {
                if (mine.isTrigger)
                    continue;
                Physics.IgnoreCollision(their, mine, false);
            }
        }
    }

    // logic for spear throw angles
    public bool SpearAngleValid(Vector3 throwerPosition)
    {
        if (maxSpearAngle != Vector2.zero)
        {
            // A horizontal angle, from 0 to 180, between this entity's facing and the direction to
            // the thrower. The throw is valid only inside [x, y]. For example, (0, 90) allows
            // throws from the front half and rejects throws from behind.
            float angleToThrower = Vector3.Angle(Util.ZeroY(throwerPosition-transform.position), Util.ZeroY(transform.forward));
            if (angleToThrower < maxSpearAngle.x || angleToThrower > maxSpearAngle.y)
            {
                return false;
            }
        }
        return true;
    }

    public void HitInRadius(Vector3 origin, float radius, float damage, float knockback, HITWEIGHT hitWeight, LayerMask mask)
    {
        // A zero-distance sphere cast that ignores triggers. Each Enemy found through
        // GetComponentInParent is hit once, even when several of its colliders overlap.
        RaycastHit[] hits = Physics.SphereCastAll(origin, radius, Vector3.up, 0f, mask, QueryTriggerInteraction.Ignore);
        List<Character> affectedEnemies = new List<Character>();
        for (int i = 0; i < hits.Length; i++)
        {
            Enemy enemy = hits[i].collider.GetComponentInParent<Enemy>();
            if (enemy && !affectedEnemies.Contains(enemy))
            {
                affectedEnemies.Add(enemy);
                // Knockback is flattened to the horizontal and points away from the origin. The
                // hit uses TRUE damage with this entity as its source.
                var kbVec = Util.ZeroY((enemy.GetCenter() - origin).normalized) * knockback;
                var hitEvent = new HitEvent(enemy, this, damage, kbVec, hits[i].point, hitWeight, HitEvent.DAMAGETYPE.TRUE, null, null, HitEvent.AFFLICTIONTYPE.NONE, 0f, 0f,1f, HitboxTag.NoTag);
                enemy.RegisterHitEvent(hitEvent);
            }
        }
    }

    public virtual bool currentlySpearable => false;
    public virtual bool forceOutOfSpearRange => false;
    
    /// <summary>
    /// Only read when the entity is enabled, to decide whether it joins ALL_SPEAR_TARGETABLES.
    /// </summary>
    public bool isSpearTargetable => spearableType != SpearTech.SPEARHITTYPE.NONE;

    public virtual SpearTech.SPEARHITTYPE spearableType => SpearTech.SPEARHITTYPE.NONE;

    public virtual void SetPhysicalCollidersActive(bool active)
    {
        for (int i = 0; i < physicalColliders.Length; i++)
        {
            // Toggles the enabled flag on each collider in the cached physicalColliders array.
            physicalColliders[i].enabled = active;
        }
    }

    protected virtual int entityColliderLayer => 0;
    protected virtual int entityIntangibleColliderLayer => 30;


    public void DisableEntityColliders()
    {
        for (int i = 0; i < physicalColliders.Length; i++)
        {
            // Only objects on entityColliderLayer move to the intangible layer.
            // EnableEntityColliders moves back only those on the intangible layer, and objects on
            // other layers are untouched.
            if (physicalColliders[i].gameObject.layer == entityColliderLayer)
                physicalColliders[i].gameObject.layer = entityIntangibleColliderLayer;
        }
    }
    public void EnableEntityColliders()
    {
        for (int i = 0; i < physicalColliders.Length; i++)
        {
            if (physicalColliders[i].gameObject.layer == entityIntangibleColliderLayer)
                physicalColliders[i].gameObject.layer = entityColliderLayer;
        }
    }

    int baseCollisionLayer = -1; 
    List<float> intangibleCounters = new List<float>();

    public void MakeIntangible(float time = Mathf.Infinity)
    {
        if (baseCollisionLayer == -1 && physicalColliders.Length > 0)
            baseCollisionLayer = physicalColliders[0].gameObject.layer;
        // Each call adds its own timer. The default of Infinity never expires, so it lasts until
        // the colliders are re-enabled directly.
        intangibleCounters.Add(time);
        DisableEntityColliders();
    }
    protected void UpdateIntangibility()
    {
        // Subtracts fixedDeltaTime, so it keeps correct time only when called once per physics
        // step. Colliders come back when the last timer ends, so timers of 0.3 and 1.0 restore
        // after 1.0.
        for (int i = intangibleCounters.Count - 1; i >= 0; i--)
        {
            intangibleCounters[i] -= Time.fixedDeltaTime;
            if (intangibleCounters[i] <= 0)
            {
                intangibleCounters.RemoveAt(i);
                if (intangibleCounters.Count == 0)
                {
                    EnableEntityColliders();
                }
            }
        }
    }
    
    public virtual void OnAvoidedDamage(HitEvent e)
    {

    }
    
    public virtual void UpdateStatusEffects()
    {

    }


    /// <summary>
    /// Uses an index loop, so entities added during the pass are updated in the same pass. The "is
    /// null" test catches only real nulls, because destroyed entities leave the list through
    /// OnDisable.
    /// </summary>
    public static void UpdateAllEntities()
    {
        for(int i = 0; i < ALL_ENTITIES.Count; i++)
        {
            Entity ent = ALL_ENTITIES[i];
            if (ent is null)
                continue;
            if (ent.isPlayer)
                continue;
            if (!ent.isActiveAndEnabled)
                continue;
            ent.UpdateEntity();
        }
    }

    /// <summary>
    /// Same filtering as UpdateAllEntities, but it calls the cutscene hook.
    /// </summary>
    public static void UpdateAllCutscene()
    {
        for (int i = 0; i < ALL_ENTITIES.Count; i++)
        {
            Entity ent = ALL_ENTITIES[i];
            if (ent is null)
                continue;
            if (ent.isPlayer)
                continue;
            if (!ent.isActiveAndEnabled)
                continue;
            ent.UpdateCutscene();
        }
    }

    /// <summary>
    /// Same filtering again, for the late pass that advances the timers and the view.
    /// </summary>
    public static void UpdateAllEntitiesLate()
    {
        for (int i = 0; i < ALL_ENTITIES.Count; i++)
        {
            Entity ent = ALL_ENTITIES[i];
            if (ent is null)
                continue;
            if (ent.isPlayer)
                continue;
            if (!ent.isActiveAndEnabled)
                continue;
            ent.UpdateEntityLate();
        }
    }
    /// <summary>
    /// Entities whose spearableType is not NONE at enable time. They are removed in OnDisable.
    /// </summary>
    public static List<Entity> ALL_SPEAR_TARGETABLES = new List<Entity>();

    public virtual bool isPlayer => false;
    public virtual bool isEnemy => false;
    public virtual bool isRangedAttackEntity => false;

    public virtual bool TryGetBouncedByBumper(Bumper bumper)
    {
        // Reflects the horizontal direction of travel off the bumper normal, keeps it in the plane
        // of the entity's up axis, and sets its speed to bounceForce. Moving along +x into a
        // normal of -x gives -x times bounceForce. The base version always reports a bounce.
        velocity = Vector3.ProjectOnPlane(Vector3.Reflect(Util.ZeroY(velocity.normalized), bumper.GetNormal(this)),transform.up).normalized * bumper.bounceForce;
        return true;
    }

    static void PEWLOG(string s)
    {
        // Wraps Debug.Log for this class's diagnostic messages.
        Debug.Log(s);
    }
}
