/*
 * While active, sets the elusivePrey flag, spawns a particle, loops a sound on the target, and
 * half-flashes the view every update. On the player, the effect ends as soon as the player is
 * attacking or fishing. Removal clears the flag and stops the loop.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class ElusivePrey : StatusEffect
{
    public ElusivePrey(float totalDecayTime = -1f) : base(-1f)
    {
        decayOverTime = totalDecayTime != -1f;
        this.totalDecayTime = totalDecayTime;
        decayTime = totalDecayTime;
    }

    public override void OnApplied(Entity target)
    {
        target.statusEffects.elusivePrey = true;
        InstantiateParticle(target, GlobalSettings.settings.statusEffects.elusivePreyParticlePrefab);

        AudioManager.StartLoop("Player/Skills/InvincibilityLoop", target.transform);
    }

    public override void UpdateEffect(Entity target)
    {
        target.view.FlashHalfIfNotFlashing();
        if (target is Player)
        {
            // Checked every frame, so any attack or fishing action ends the effect on the next
            // update.
            if (Player.singlePlayer.attacking || Player.singlePlayer.fishing)
                Destroy();
        }
    }

    public override void OnRemoved(Entity target)
    {
        target.statusEffects.elusivePrey = false;

        AudioManager.StopLoop("Player/Skills/InvincibilityLoop", target.transform);
    }
}
