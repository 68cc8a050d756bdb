/*
 * Short effect lasting 0.1 s. On apply, it spawns an explosion at the target's center, aims it
 * along the character's look direction, and sets the target's velocity from the jump force and
 * knockback.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class ExplosionStatusEffect : StatusEffect
{
    private GameObject explosion;
    public float jumpForce;
    public float knockback;

    public ExplosionStatusEffect(GameObject explosion, float jumpForce = 0f, float knockback = 0f) : base(-1f)
    {
        totalDecayTime = 0.1f;
        decayOverTime = totalDecayTime != -1f;
        totalDecayTime = totalDecayTime;
        decayTime = totalDecayTime;

        this.explosion = explosion;
        this.jumpForce = jumpForce;
        this.knockback = knockback;
    }

    public override void OnApplied(Entity target)
    {
        var exp = Explosion.Create(explosion, target, target.GetCenter(), 1);
        // The cast requires the target to be a Character.
        exp.transform.forward = ((Character)target).lookVector;
        // Replaces the velocity outright. For example, jumpForce 5, knockback 10 and forward
        // (0,0,1) give (0,5,10).
        target.rb.velocity = new Vector3(0, jumpForce, 0) + exp.transform.forward * knockback;
    }

    public override void UpdateEffect(Entity target)
    {
        
    }

    public override void OnRemoved(Entity target)
    {

    }
}
