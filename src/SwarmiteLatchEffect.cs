/*
 * Deals true damage every frame while a swarmite is latched and shifts the player's walk speed
 * modifier while stacked. It does not decay and ends when the swarmite dies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SwarmiteLatchEffect : StatusEffect {
    float damagePerSecond;
    float speedModifier;
    Entity swarmite;
    public SwarmiteLatchEffect(float damagePerSecond, float speedModifier, Entity swarmite) : base() {
        this.decayOverTime = false;
        this.damagePerSecond = damagePerSecond;
        this.speedModifier = speedModifier;
        this.swarmite = swarmite;
    }

    public override void UpdateEffect(Entity target) {
        if (swarmite.dead) {
            Destroy();
            return;
        }
        target.RegisterHitEvent(new HitEvent(target, null, damagePerSecond * Time.deltaTime, Vector3.zero, Vector3.zero, HITWEIGHT.Phantom, HitEvent.DAMAGETYPE.TRUE));
    }

    /// <summary>
    /// Stack adds speedModifier and Unstack subtracts the same amount, so latches combine
    /// additively; two latches at -0.2 each move the modifier by -0.4.
    /// </summary>
    public override void Stack(Entity target) {
        Player p = target as Player;
        if (p) {
            p.currentStatusEffectWalkSpeedModifier += speedModifier;
        }
    }

    public override void Unstack(Entity target) {
        Player p = target as Player;
        if (p) {
            p.currentStatusEffectWalkSpeedModifier -= speedModifier;
        }
    }
}
