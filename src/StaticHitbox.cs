/*
 * Turns trigger contacts with hurtboxes into hit events or grabs for the Entity that owns it. The
 * owner is found in the parents or set with LinkEntity. OnEnable makes the collider a trigger,
 * sets the layer and clears the per-target cooldowns. OnTriggerEnter resolves targets from the
 * hurtbox and filters them through CanHit and HitAllowed, then either calls ActivateGrab or builds
 * a HitEvent with scaled damage and a knockback vector. After a hit, the target is cached on this
 * hitbox and on those the owning Character reports as active, so sibling hitboxes skip it. Cached
 * hitboxes join a static linked list that UpdateAllStaticHitboxes ticks down by Time.deltaTime and
 * prunes once a hitbox's cache empties.
 */
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;

/// <summary>
/// General purpose script for anything that hits something else.
/// Must be placed on the same layer as 'Hitboxes'.
/// </summary>
public class StaticHitbox : MonoBehaviour
{
    //this data can be overridden, and is exposed for spawned projectiles, for example.

    public const int LAYER = 13;

    /// <summary>
    /// Hides the inherited Component.collider with new; InitCollider fills it, so it stays null
    /// until the first OnEnable or the inspector button.
    /// </summary>
    [HideInInspector]
    public new Collider collider;

    /// <summary>
    /// Together with _entityRefIsNull, this lets the entity getter read _e's null state once; while
    /// it stays null, every access retries the parent search, and LinkEntity clears this flag to
    /// force a fresh check.
    /// </summary>
    bool _hasCheckedEntityRef;
    bool _entityRefIsNull;

    /// <summary>
    /// Owning entity, set by either LinkEntity overload or found lazily by the entity getter; the
    /// *Data properties read it directly.
    /// </summary>
    [ReadOnly, SerializeField]
    private Entity _e;

    /// <summary>
    /// Grab hitboxes call ActivateGrab instead of dealing damage, and CanHit skips the cooldown
    /// check for them.
    /// </summary>
    public bool isGrab = false;

    /// <summary>
    /// Lets hits and grabs through when target.IsHostile(entity) is false.
    /// </summary>
    public bool canHitFriendlies = false;
    /// <summary>
    /// Makes CanHit reject a target when environment geometry blocks a line from this transform to
    /// the target's center.
    /// </summary>
    public bool requireRaycastFromOrigin = false;

    [BoxGroup("Stats")]
    public HitEvent.DAMAGETYPE damageType;

    /// <summary>
    /// Persistent hitboxes cache targets for timeBetweenHits seconds so they can be struck again;
    /// others cache with Infinity, one hit per activation.
    /// </summary>
    public bool isPersistentHitbox = false;
    [ShowIf("isPersistentHitbox")]
    public float timeBetweenHits = 0f;
    /// <summary>
    /// Keeps the finite cooldown only for a Player target while the single player instance is
    /// blocking; every other target gets Infinity.
    /// </summary>
    [ShowIf("isPersistentHitbox")]
    public bool onlyPersistentIfBlocked = false;

    /// <summary>
    /// Remaining seconds before each entity may be hit again; Infinity minus deltaTime stays
    /// Infinity, so those entries leave only when OnEnable or OnDisable clears the dictionary. With
    /// timeBetweenHits 0, an entry is dropped on the first update pass.
    /// </summary>
    Dictionary<Entity, float> hitEntities = new Dictionary<Entity, float>();

    /// <summary>
    /// Makes GetPoiseDamage return poiseDamageOverride instead of the per-weight default.
    /// </summary>
    [BoxGroup("Poise")]
    [SerializeField] protected bool overridePoiseDamage = false;
    [BoxGroup("Poise")]
    [ShowIf("overridePoiseDamage")]
    [SerializeField] protected float poiseDamageOverride;

    [BoxGroup("Poise")]
    public bool cannotPoiseBreak = false;

    /// <summary>
    /// Played at this transform on a damaging hit; with an owner only when it is an NPC, without
    /// one for any player hit.
    /// </summary>
    [BoxGroup("Juice")]
    public string impactSoundOverride;

    /// <summary>
    /// Serialized stats used unless the owner is an Enemy with useHitboxData set; read them through
    /// damageData, knockbackData, knockbackYData and hitWeightData.
    /// </summary>
    [SerializeField]
    [BoxGroup("DataStats")]
    [HideIf(EConditionOperator.Or, "isGrab", "useHitboxData")]
    protected float damage;
    [SerializeField]
    [BoxGroup("DataStats")]
    [HideIf(EConditionOperator.Or, "isGrab", "useHitboxData")]
    protected float knockback;
    [SerializeField]
    [BoxGroup("DataStats")]
    [HideIf(EConditionOperator.Or, "isGrab", "useHitboxData")]
    protected float knockbackY;
    [BoxGroup("DataStats")]
    [HideIf(EConditionOperator.Or, "isGrab", "useHitboxData")]
    public HITWEIGHT hitWeight = HITWEIGHT.Default;

    /// <summary>
    /// For an Enemy owner, the *Data getters read e.stats.hitboxes[hitboxDataIndex], so the index
    /// must lie inside that table.
    /// </summary>
    [BoxGroup("HitboxData")]
    public bool useHitboxData;
    [ShowIf("useHitboxData")]
    [BoxGroup("HitboxData")]
    public int hitboxDataIndex;
    [BoxGroup("HitboxData")]
    [EnumFlags]
    public HitboxTag hitboxTag;

    [BoxGroup("Juice")]
    public bool skipHitPause = false;
    [BoxGroup("Juice")]
    public Entity overrideHitPauseReceiver;

    /// <summary>
    /// Pushes targets away from this transform's position in the horizontal plane instead of along
    /// the owner's facing.
    /// </summary>
    [BoxGroup("Knockback Settings")]
    [HideIf("knockbackFromEntityCenter")]
    public bool knockBackFromCenter = false;

    [BoxGroup("Knockback Settings")]
    public bool knockbackFromEntityCenter = false;
    /// <summary>
    /// Euler angles that rotate the owner-facing direction; (0,90,0) turns a forward (0,0,1) push
    /// into (1,0,0).
    /// </summary>
    [BoxGroup("Knockback Settings")]
    public Vector3 knockbackDirectionOffset;

    [BoxGroup("Knockback Settings")]
    public float selfKnockback;
    [BoxGroup("Knockback Settings")]
    public bool selfKnockbackCancelsLunge = false;

    [BoxGroup("Stats")]
    public HitEvent.AFFLICTIONTYPE afflictionType;
    [BoxGroup("Stats")]
    public float afflictionDamage;

    [BoxGroup("Stats")]
    public Transform setPlayerPositionTransform;

    [BoxGroup("Stats")]
    public bool ignoreParry = false;
    [BoxGroup("Stats")]
    public bool withstandParry = false;
    [BoxGroup("Stats")]
    public bool isCrushing = false;
    [BoxGroup("Stats")]
    public bool dontTakePoiseDamageIfParried = false;


    [BoxGroup("Stats")]
    public int bonusShellDamage = 0;




    //grab data
    [ShowIf("isGrab")]
    public Transform grabTransform;
    /// <summary>
    /// Passed to GrabEntity only on the normal grab path; the shell-steal path passes grabTransform
    /// alone.
    /// </summary>
    [ShowIf("isGrab")]
    public Transform grabCameraTransform;



    /// <summary>
    /// Calls view.DealGrabDamage; the shell-steal path does it before GrabEntity, the normal path
    /// after.
    /// </summary>
    [ShowIf("isGrab")]
    public bool dealGrabDamageOnStart;

    /// <summary>
    /// Lets a grab hitbox take a Shell entity, except the one the single player instance has
    /// equipped.
    /// </summary>
    [ShowIf("isGrab")]
    public bool canGrabShells;

    /// <summary>
    /// When false, a stunned owner keeps the hitbox off at enable and makes trigger contacts
    /// ignored.
    /// </summary>
    public bool activateWhenStunned = false;

    /// <summary>
    /// OnTriggerEnter does nothing while this is false; a successful grab turns it off until the
    /// next OnEnable.
    /// </summary>
    [SerializeField, ReadOnly]
    bool _hitboxEnabled;

    [BoxGroup("Juice")]
    public ParticleSystem vfx;
    [BoxGroup("Juice")]
    public Animator anim;
    [BoxGroup("Juice")]
    public string animToPlay;

    /// <summary>
    /// True while e is still cached, including entries waiting on an infinite cooldown.
    /// </summary>
    public bool HitEntity(Entity e)
    {
        return hitEntities.ContainsKey(e);
    }

    /// <summary>
    /// Only applied when the owner is a Player; zero or below, as with the default, adds no zoom.
    /// </summary>
    [BoxGroup("Juice")]
    public float impactZoom = -1f;

    /// <summary>
    /// Reads _e rather than the entity getter, so before the owner is resolved it returns the
    /// serialized field. The setter always writes that field, which the getter passes over while
    /// the Enemy table is in use.
    /// </summary>
    public virtual float damageData
    {
        get
        {
            Enemy e = _e as Enemy;
            return e == null ? damage : useHitboxData ? e.stats.hitboxes[hitboxDataIndex].damage : damage;
        }
        set
        {
            damage = value;
        }
    }

    public float knockbackData
    {
        get
        {
            Enemy e = _e as Enemy;
            return e == null ? knockback : useHitboxData ? e.stats.hitboxes[hitboxDataIndex].knockback : knockback;
        }
        set
        {
            knockback = value;
        }
    }

    public float knockbackYData
    {
        get
        {
            Enemy e = _e as Enemy;
            return e == null ? knockbackY : useHitboxData ? e.stats.hitboxes[hitboxDataIndex].knockbackY : knockbackY;
        }
        set
        {
            knockbackY = value;
        }
    }

    /// <summary>
    /// Same source rules as damageData; feeds both the HitEvent weight and GetPoiseDamage.
    /// </summary>
    public virtual HITWEIGHT hitWeightData
    {
        get
        {
            Enemy e = _e as Enemy;
            return e == null ? hitWeight : useHitboxData ? e.stats.hitboxes[hitboxDataIndex].hitWeight : hitWeight;
        }
        set
        {
            hitWeight = value;
        }
    }

    /// <summary>
    /// A Character owner multiplies by damageScalar; damage 10 with scalar 1.5 yields 15, any other
    /// owner or none yields 10.
    /// </summary>
    public float scaledDamage
    {
        get
        {
            return entity != null && entity is Character c ? damageData * c.damageScalar : damageData;
        }
    }

    /// <summary>
    /// Uses the same damageScalar; only the horizontal knockback is scaled, since knockbackYData is
    /// applied separately.
    /// </summary>
    public float scaledKnockback
    {
        get
        {
            return entity != null && entity is Character c ? knockbackData * c.damageScalar : knockbackData;
        }
    }

    public bool DEBUGTRIGGERENTER = false;

    public virtual bool hitboxEnabled
    {
        get
        {
            return _hitboxEnabled;
        }
        set
        {
            _hitboxEnabled = value;
        }
    }

    public Entity entity
    {
        get
        {
            // The first access records whether _e was set in the inspector or by LinkEntity.
            if (!_hasCheckedEntityRef)
            {
                _entityRefIsNull = _e == null;
                _hasCheckedEntityRef = true;
            }

            // While no owner has been found, every access searches the parents again; once one is
            // found, searching stops.
            if (_entityRefIsNull)
            {
                _e = GetComponentInParent<Entity>();
                _entityRefIsNull = _e == null;
            }

            return _e;
        }
    }

    private void Awake()
    {
    }

    /// <summary>
    /// Needs a Collider on this object; a trigger collider is what lets OnTriggerEnter fire without
    /// physical contact.
    /// </summary>
    [Button("Init Collider", EButtonEnableMode.Always)]
    void InitCollider()
    {
        collider = GetComponent<Collider>();
        collider.isTrigger = true;
    }

    /// <summary>
    /// Static list shared by all instances, holding hitboxes whose cache is non-empty, so a single
    /// UpdateAllStaticHitboxes call ticks them all.
    /// </summary>
    static LinkedList<StaticHitbox> ActiveStaticHitboxes = new LinkedList<StaticHitbox>();

    /// <summary>
    /// Re-searches the parents and clears the check flag, so the next entity access re-evaluates
    /// the result.
    /// </summary>
    [Button("Link Entity", EButtonEnableMode.Always)]
    public virtual void LinkEntity()
    {
        _e = GetComponentInParent<Entity>();
        _hasCheckedEntityRef = false;
    }

    /// <summary>
    /// Assigns an explicit owner, for hitboxes not parented under their entity.
    /// </summary>
    public virtual void LinkEntity(Entity e)
    {
        _e = e;
        _hasCheckedEntityRef = false;
    }

    /// <summary>
    /// Collider setup and layer assignment run only on the first enable.
    /// </summary>
    bool initialized;

    protected virtual void OnEnable()
    {
        if (!initialized)
        {
            initialized = true;

            InitCollider();
            gameObject.layer = LAYER;
        }

        hitboxEnabled = true;

        // Clearing the cache here lets targets struck in the previous activation be hit again.
        hitEntities.Clear();

        // An owner already stunned at enable leaves the hitbox off unless activateWhenStunned is
        // set.
        if (entity != null && entity.stunned && !activateWhenStunned)
        {
            hitboxEnabled = false;
        }

    }

    void OnDisable()
    {
        hitboxEnabled = false;

        hitEntities.Clear();
        // Removing it here keeps the update pass from ticking a disabled hitbox;
        // LinkedList.Remove(T) returns false when the item is absent.
        ActiveStaticHitboxes.Remove(this);
    }

    /// <summary>
    /// A non-Character owner caches the target only on this hitbox; otherwise every hitbox in
    /// GetActiveHitboxes plus this one is marked, so a multi-hitbox attack lands once.
    /// </summary>
    private void CacheEntityToAllHitboxes(Entity targetEntity)
    {
        List<StaticHitbox> others = new List<StaticHitbox>();

        if (entity is Character c)
        {
            others = c.GetActiveHitboxes();
        }

        if (!others.Contains(this))
        {
            others.Add(this);
        }

        for (int i = 0; i < others.Count; i++)
        {
            others[i].CacheHitEntity(targetEntity);
        }
    }

    public virtual Vector3 knockbackDirection
    {
        get
        {
            return Vector3.zero;
        }
        protected set
        {
        }
    }

    /// <summary>
    /// Produces a horizontal direction of length scaledKnockback, then sets y to knockbackYData.
    /// Facing (0,0,1) with knockback 10, scalar 1 and knockbackY 4 gives (0,4,10). With no owner
    /// and knockBackFromCenter off, the horizontal part stays zero.
    /// </summary>
    protected virtual Vector3 GetKnockbackVector(Vector3 target)
    {
        Vector3 direction = Vector3.zero;

        if (knockBackFromCenter)
        {
            direction = target - transform.position;

            direction = Util.ZeroY(direction);
        }
        else if (entity != null)
        {
            // Prefers the view's forward when the entity has one, since it can face differently
            // from the root transform.
            Vector3 dir = entity.hasView ? entity.view.transform.forward.normalized : entity.transform.forward.normalized;

            direction = Util.ZeroY(dir);

            direction = Quaternion.Euler(knockbackDirectionOffset) * direction;
        }

        direction = direction.normalized * scaledKnockback;

        // Overwrites y rather than adding, so any vertical tilt from the offset rotation is
        // dropped.
        direction.y = knockbackYData;

        return direction;
    }

    /// <summary>
    /// Zooms the camera for a Player owner, or otherwise forwards the hit to an ISpawned owner,
    /// then caches the target. Caching is harmless when OnTriggerEnter already did it, because
    /// CacheHitEntity ignores duplicates.
    /// </summary>
    public virtual void ConfirmHit(HitEvent e)
    {
        Entity target = e.target;
        if (entity is Player && impactZoom > 0f)
        {
            CameraController.instance.AddImpactZoom(impactZoom);
        }
        else if (entity as ISpawned is ISpawned spawned)
        {
            // A Dentures owner with biteHitbox set is not told about the hit.
            if(entity is Dentures d)
            {
                if (!d.biteHitbox)
                {
                    spawned.HitSomething(e);
                }
            } else
            {
                spawned.HitSomething(e);
            }
        }

        CacheEntityToAllHitboxes(target);
    }

    /// <summary>
    /// Duplicates return early, so an existing cooldown is never reset. The hitbox joins the static
    /// list on the transition from an empty cache.
    /// </summary>
    public void CacheHitEntity(Entity e)
    {
        if (hitEntities.ContainsKey(e))
        {
            return;
        }

        if (hitEntities.Count == 0)
        {
            ActiveStaticHitboxes.AddLast(this);
        }

        if (isPersistentHitbox)
        {
            if (onlyPersistentIfBlocked)
            {
                if (e is Player p && Player.singlePlayer.blocking)
                {
                    hitEntities.Add(e, timeBetweenHits);
                }
                else
                {
                    hitEntities.Add(e, Mathf.Infinity);
                }
            }
            else
            {
                hitEntities.Add(e, timeBetweenHits);
            }
        }
        else
        {
            hitEntities.Add(e, Mathf.Infinity);
        }
    }

    /// <summary>
    /// Expects regular calls, since the cooldowns tick by Time.deltaTime.
    /// </summary>
    public static void UpdateAllStaticHitboxes()
    {
        if (ActiveStaticHitboxes.Count > 0)
        {
            LinkedListNode<StaticHitbox> currNode = ActiveStaticHitboxes.First;
            LinkedListNode<StaticHitbox> nextNode;
            while (currNode != null)
            {
                StaticHitbox hitbox = currNode.Value;
                hitbox.UpdateCachedHits();

                // Next is read before removal, because LinkedList.Remove(node) detaches the node
                // and its Next becomes null.
                nextNode = currNode.Next;

                if (hitbox.hitEntities.Count == 0)
                {
                    ActiveStaticHitboxes.Remove(currNode);
                }

                currNode = nextNode;
            }
        }
    }

    /// <summary>
    /// Walks a snapshot of the keys so values can be written, and deferred removals made, without
    /// touching the dictionary's own enumerator. A 0.5 s cooldown at 0.2 s steps goes 0.3, 0.1,
    /// -0.1 and is removed on the third pass.
    /// </summary>
    void UpdateCachedHits()
    {
        List<Entity> entList = new List<Entity>(hitEntities.Keys);
        List<Entity> entToRemove = new List<Entity>();

        foreach (Entity e in entList)
        {
            if ((hitEntities[e] -= Time.deltaTime) <= 0)
            {
                entToRemove.Add(e);
            }
        }

        for (int i = 0; i < entToRemove.Count; i++)
        {
            hitEntities.Remove(entToRemove[i]);
        }
    }

    /// <summary>
    /// Casts the owner to Character and uses its view, so both must be present. A player target
    /// with an equipped shell that is slippery, or any shell when forceStealShell is set, has the
    /// shell removed, and the shell becomes the grabbed entity.
    /// </summary>
    public virtual void ActivateGrab(Entity grabbedEntity, bool forceStealShell = false)
    {
        //if shell, take shell out
        if (grabbedEntity is Player p && Player.singlePlayer.HasEquippedShell && (Player.singlePlayer.equippedShell.stats.slippery || forceStealShell))
        {
            grabbedEntity = Player.singlePlayer.RemoveShell();

            if (dealGrabDamageOnStart)
            {
                entity.view.DealGrabDamage();
            }

            ((Character)entity).GrabEntity(grabbedEntity, grabTransform);
            hitboxEnabled = false;
            PlayFX();
            entity.view.anim.SetTrigger("GrabSuccess");

            return;
        }

        // A forced steal with no shell to take does nothing further and leaves the hitbox enabled.
        if (forceStealShell)
        {
            return;
        }

        hitboxEnabled = false;
        PlayFX();
        entity.view.anim.SetTrigger("GrabSuccess");

        ((Character)entity).GrabEntity(grabbedEntity, grabTransform, grabCameraTransform);

        //the order of grabything grabbing you is intentional for the player, due to how limpit does driving

        if (dealGrabDamageOnStart)
        {
            entity.view.DealGrabDamage();
        }
    }

    /// <summary>
    /// Handles an owned hitbox by filtering targets through hostility, and an ownerless one by
    /// hitting only Player targets.
    /// </summary>
    protected virtual void OnTriggerEnter(Collider coll)
    {
        if (!hitboxEnabled)
        {
            return;
        }

        if (entity != null)
        {
            if (entity.stunned && !activateWhenStunned)
            {
                return;
            }

            Hurtbox hurtbox = coll.GetComponent<Hurtbox>();

            if (!hurtbox)
            {
                return;
            }

            List<Entity> enemyList = null;

            // A hurtbox's lockedEntity becomes the sole target; otherwise the entities registered
            // for the collider are copied, so changes to the returned list cannot disturb the
            // foreach.
            if (hurtbox.lockedEntity)
            {
                enemyList = new List<Entity>() { hurtbox.lockedEntity };
            }
            else if (Entity.TryGetEntityFromCollider(coll, out enemyList))
            {
                enemyList = new List<Entity>(enemyList);
            }

            if (enemyList != null && enemyList.Count > 0)
            {
                foreach (var target in enemyList)
                {
                    // Returns rather than continues, so the first target that fails CanHit or
                    // HitAllowed ends processing for the remaining targets of this contact.
                    if (!CanHit(target))
                    {
                        return;
                    }

#region Hurtbox Vs Hitbox Checks
                    if (hurtbox && !hurtbox.HitAllowed(entity))
                    {
                        return;
                    }
#endregion

#region Call Grabbing Events (if grab)
                    // A damageable Character that is hostile, or any one when canHitFriendlies is
                    // set, is grabbed if canBeGrabbed allows; when it can't be grabbed, it is
                    // skipped without reaching the shell check.
                    if (isGrab)
                    {
                        if (target is Character && target.canBeDamaged)
                        {
                            if (target.IsHostile(entity) || canHitFriendlies)
                            {
                                if (!target.canBeGrabbed)
                                {
                                    continue;
                                }

                                ActivateGrab(target);
                                continue;
                            }
                        }

                        if(canGrabShells && target is Shell)
                        {
                            if (Player.singlePlayer.equippedShell != target && target.canBeGrabbed)
                            {
                                ActivateGrab(target);
                            }
                        }
                    }
#endregion
                    else
                    {
                        // Takes the point on the struck collider nearest the owner's position.
                        Vector3 hitPoint = coll.ClosestPoint(entity.transform.position);
#region Call Hit Events (if not grab)
                        HitEvent hitEvent = new HitEvent(target, entity, scaledDamage, 
                            GetKnockbackVector(target.transform.position), 
                            hitPoint, hitWeightData, damageType, hurtbox, this, afflictionType, afflictionDamage);

                        // An undamageable or non-hostile target gets OnAvoidedDamage with the same
                        // event and isn't cached, so a later contact is evaluated again.
                        if (target.canBeDamaged)
                        {
                            if (target.IsHostile(entity) || canHitFriendlies)
                            {
                                if (impactSoundOverride.Equals("") == false)
                                {
                                    if (entity is NPC)
                                    {
                                        AudioManager.PlayOneShot(impactSoundOverride, transform.position);
                                    }
                                }

                                PlayFX();
                                target.RegisterHitEvent(hitEvent);
                                CacheEntityToAllHitboxes(target);

                                continue;
                            }
                        }

                        target.OnAvoidedDamage(hitEvent);
#endregion
                    }
                }
            }
        }
        else
        {
            Hurtbox hurtbox = coll.GetComponent<Hurtbox>();

            if (!hurtbox)
            {
                return;
            }

            // With no owner there is no hostility check, the HitEvent's source is null, and
            // knockback has a horizontal part only when knockBackFromCenter is set.
            List<Player> playerTarget;

            if (Entity.TryGetTypedEntityFromCollider(coll, out playerTarget))
            {
                foreach(Player p in playerTarget)
                {
                      if (p.canBeDamaged && CanHit(p))
                    {
                         if (impactSoundOverride.Equals("") == false)
                         {
                            AudioManager.PlayOneShot(impactSoundOverride, transform.position);
                        }

                        PlayFX();

                        // Uses the point halfway between the spot on the collider nearest this
                        // hitbox and the player's center.
                        Vector3 hitPoint = Vector3.Lerp(coll.ClosestPoint(transform.position), p.GetCenter(), 0.5f);

                        HitEvent hitEvent = new HitEvent(p, null, scaledDamage, 
                                GetKnockbackVector(p.transform.position), 
                                hitPoint, hitWeightData, damageType, hurtbox,
                                this, afflictionType, afflictionDamage);

                        p.RegisterHitEvent(hitEvent);
                        CacheEntityToAllHitboxes(p);
                    }
                }
                
            }
        }
    }

    /// <summary>
    /// Each effect is skipped when unassigned.
    /// </summary>
    protected void PlayFX()
    {
        if (vfx)
        {
            vfx.Play();
        }

        if (anim)
        {
            anim.Play(animToPlay);
        }
    }

    /// <summary>
    /// The owner can never hit itself. The Linecast ignores trigger colliders and tests only
    /// environmentLayers.
    /// </summary>
    public virtual bool CanHit(Entity otherEntity)
    {
        if (!isGrab && hitEntities.ContainsKey(otherEntity))
        {
            return false;
        }

        if (requireRaycastFromOrigin)
        {
            if (Physics.Linecast(transform.position, otherEntity.GetCenter(), (int)GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore))
            {
                return false;
            }
        }

        return !(otherEntity == entity);
    }


    /// <summary>
    /// Every weight not listed falls through to the ultra-colossal default.
    /// </summary>
    public float GetPoiseDamage()
    {
        if (overridePoiseDamage)
        {
            return poiseDamageOverride;
        }

        switch (hitWeightData)
        {
            case HITWEIGHT.Phantom:
                return GlobalSettings.settings.defaultPoiseDamagePhantom;
            case HITWEIGHT.Default:
                return GlobalSettings.settings.defaultPoiseDamageDefault;
            case HITWEIGHT.Heavy:
                return GlobalSettings.settings.defaultPoiseDamageHeavy;
            case HITWEIGHT.UltraHeavy:
                return GlobalSettings.settings.defaultPoiseDamageUltraHeavy;
            case HITWEIGHT.FalconPunch:
                return GlobalSettings.settings.defaultPoiseDamageFalconPunch;
            default:
                return GlobalSettings.settings.defaultEnemyPoiseUltraColossal;
        }
    }
}
