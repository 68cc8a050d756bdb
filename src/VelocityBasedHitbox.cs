/// <summary>
/// Makes a static hitbox depend on the owning entity's rigidbody speed. A trigger entry counts only
/// at or above minimumVelocityToHit, and damage comes from Util.RangeLerp over minMaxDamage,
/// minMaxVelocity, the speed and damageCurve. Hit weight scans velocityWeightThresholds from the
/// last index down and takes the first threshold the speed reaches: index 0 gives Default, 1 Heavy,
/// 2 UltraHeavy, 3 or more FalconPunch, and none gives Phantom. With thresholds {5, 10, 20}, a
/// speed of 12 fails 20, passes 10 and gives Heavy. The setters store into damage and hitWeight.
/// </summary>
public class VelocityBasedHitbox : StaticHitbox
{
    public float minimumVelocityToHit;
    public UnityEngine.Vector2 minMaxVelocity;
    public UnityEngine.Vector2 minMaxDamage;
    public UnityEngine.AnimationCurve damageCurve;
    public float[] velocityWeightThresholds;
    public override float damageData
    { 
        get
        {
            return Util.RangeLerp(minMaxDamage.x, minMaxDamage.y, 
                minMaxVelocity.x, minMaxVelocity.y, 
                entity.rb.velocity.magnitude, damageCurve);
        }
        set 
        {
            damage = value;
        }
    }
    public override HITWEIGHT hitWeightData
    {
        get
        {
            for (int i = velocityWeightThresholds.Length - 1; i >= 0; i--)
            {
                if (entity.rb.velocity.magnitude >= velocityWeightThresholds[i])
                {
                    if (i >= 3)
                    {
                        return HITWEIGHT.FalconPunch;
                    }
                    else if (i == 2)
                    {
                        return HITWEIGHT.UltraHeavy;
                    }
                    else if (i == 1)
                    {
                        return HITWEIGHT.Heavy;
                    }
                    else if (i == 0)
                    {
                        return HITWEIGHT.Default;
                    }
                }
            }
            return HITWEIGHT.Phantom;
        }
        set 
        {
            hitWeight = value;
        } 
    }
    protected override void OnTriggerEnter(UnityEngine.Collider coll)
    {
        if (entity.rb.velocity.magnitude >= minimumVelocityToHit)
        {
            base.OnTriggerEnter(coll);
        }
    }
}
