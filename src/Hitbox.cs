/*
 * A hitbox that records its own movement each physics step and can blend that movement into its
 * knockback direction. Hits are processed from OnTriggerStay on every physics step of overlap, not
 * on enter. ForceTriggerEnterEvent gives callers a way to run the enter logic on demand.
 * hitboxAlwaysEnabled keeps it enabled whatever the base flag says.
 */
using UnityEngine;
using NaughtyAttributes;
using System;

public class Hitbox : StaticHitbox
{
    Vector3 previousPosition;
    Vector3 _kbd;

    public bool hitboxAlwaysEnabled;

    [BoxGroup("Knockback Settings")]
    [Range(0, 1)]
    [HideIf("hideDirectionalKnockback")]
    public float directionalKnockbackRatio;

    public override Vector3 knockbackDirection { get { return _kbd; } protected set { _kbd = value; } }

    public override bool hitboxEnabled
    {
        get
        {
            return base.hitboxEnabled || hitboxAlwaysEnabled;
        }
        set
        {
            base.hitboxEnabled = value;
        }
    }

    private void FixedUpdate()
    {
        // Unit direction of the last physics step's motion. A hitbox that didn't move gets a zero
        // vector.
        knockbackDirection = (transform.position - previousPosition).normalized;
        previousPosition = transform.position;
    }

    /// <summary>
    /// Read by HideIf: the ratio is only shown when knockback uses the facing/motion blend.
    /// </summary>
    private bool hideDirectionalKnockback
    {
        get
        {
            return knockBackFromCenter || knockbackFromEntityCenter || isGrab;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Resetting on enable keeps the first FixedUpdate from measuring motion from a stale
        // position.
        knockbackDirection = Vector3.zero;
        previousPosition = transform.position;
    }

    protected override Vector3 GetKnockbackVector(Vector3 target)
    {
        Vector3 knockbackVector = Vector3.zero;

        if (this == null || gameObject == null)
        {
            return Vector3.zero;
        }

        // Knockback comes from the hitbox centre when that is asked for or when there is no
        // entity. Otherwise it comes from the entity centre, or from a blend of facing and motion.
        if (knockBackFromCenter)
        {
            knockbackVector = (target - transform.position).ZeroY();
        }
        else if (entity == null)
        {
            knockbackVector = (target - transform.position).ZeroY();
        }
        else if (knockbackFromEntityCenter)
        {
            if(!entity)
            {
                return Vector3.zero;
            }

            knockbackVector = (target - entity.transform.position).ZeroY();
        }
        else
        {
            // Facing is taken from the view when there is one and rotated by
            // knockbackDirectionOffset. With a ratio of 0.25: facing (0,0,1)·0.75 + motion
            // (1,0,0)·0.25 = (0.25,0,0.75), before normalizing.
            Vector3 initialKb = ((entity.hasView ? entity.view.transform.forward : entity.transform.forward).normalized).ZeroY();
            initialKb = Quaternion.Euler(knockbackDirectionOffset) * initialKb;
            initialKb *= 1 - directionalKnockbackRatio;

            Vector3 realKb = (knockbackDirection.normalized) * directionalKnockbackRatio;
            knockbackVector = initialKb + realKb;
        }

        knockbackVector = knockbackVector.normalized * scaledKnockback;
        // The vertical part is set after scaling, so it is knockbackYData whatever scaledKnockback
        // is.
        knockbackVector.y = knockbackYData;
        return knockbackVector;
    }

    public void ForceTriggerEnterEvent(Collider coll)
    {
        base.OnTriggerEnter(coll);
    }

    /// <summary>
    /// Left empty so that hit handling runs from OnTriggerStay and ForceTriggerEnterEvent.
    /// </summary>
    protected override void OnTriggerEnter(Collider coll)
    {

    }

    protected virtual void OnTriggerStay(Collider coll)
    {
        base.OnTriggerEnter(coll);
    }
}
