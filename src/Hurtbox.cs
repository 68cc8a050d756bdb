/*
 * Marks a trigger collider on layer 10 as a damageable area for an Entity and says whether a given
 * attacker may hit it. The public fields carry hit settings such as weak point, damage values,
 * multipliers, knockback and hit-pause skipping. Only the enable hook and the direction test act
 * on them here.
 */
using NaughtyAttributes;
using UnityEngine;

public class Hurtbox : MonoBehaviour {
    public const int LAYER = 10;
    [HideInInspector]
    public Collider coll;
    public bool isWeakPoint;
    public bool restrictHitDirection;
    [ShowIf("restrictHitDirection")]
    public float maxHitAngle;
    public bool skipHitPause;
    public bool flatDamage;
    [ShowIf("flatDamage")]
    public int damageValue;
    public float attackerKnockback;
    [HideInInspector]
    public Entity lockedEntity;
    public float damageMultiplier = 1;
    
    public float physicalDamageMultiplier = 1;
    public float umamiDamageMultiplier = 1;
    private bool hurtboxActive = true;

    public virtual bool blocksAttacks =>false;

    public void LockEntity(Entity e) {
        lockedEntity = e;
    }

    /// <summary>
    /// Setup runs only while coll is still unset, so the layer and trigger flag are applied on the
    /// first enable and kept afterwards. A missing Collider leaves coll null, so the lookup and
    /// layer assignment repeat on later enables.
    /// </summary>
    void OnEnable() {
        if (coll == null) {
            coll = GetComponent<Collider>();
            gameObject.layer = LAYER;
            if (coll != null) {
                coll.isTrigger = true;
            }
        }
    }

    public bool HitAllowed(Entity other)
    {
        if (!hurtboxActive)
        {
            return false;
        }
        // The vector runs from the attacker's flattened center to this hurtbox, so hits count from
        // behind. With maxHitAngle 60, an attacker straight behind gives 0° and is allowed, and
        // one straight in front gives 180° and is refused.
        if (restrictHitDirection) {
            float angle = Vector3.Angle(transform.forward, Util.ZeroY(transform.position - other.GetCenter()));
            if (angle > maxHitAngle) {
                return false;
            }
        }
        return true;
    }
}
