/*
 * Heals the target over a configured time, with a particle and sound on apply; removal clears the
 * flag and stops the particle.
 */
using UnityEngine;

public class Probiotic : StatusEffect {
    public Probiotic() {
        decayOverTime = true;
        totalDecayTime = GlobalSettings.settings.statusEffects.probioticHealTime;
        decayTime = GlobalSettings.settings.statusEffects.probioticHealTime;
    }

    public override void OnApplied(Entity target) {
        target.statusEffects.probiotic = true;
        InstantiateParticle(target, GlobalSettings.settings.statusEffects.probioticParticlePrefab);
        target.view.PlaySound("ShellAbilities/ProBiotic_Activate");
    }

    public override void UpdateEffect(Entity target) {
        // Each frame heals amount * deltaTime / healTime, so the full heal arrives over healTime;
        // for example 30 over 3 seconds is 10 per second.
        target.Heal(GlobalSettings.settings.statusEffects.probioticHealAmount * Time.deltaTime / GlobalSettings.settings.statusEffects.probioticHealTime);
    }

    public override void OnRemoved(Entity target) {
        target.statusEffects.probiotic = false;
        // Stopped only if the particle still exists.
        if (particleSystem) {
            particleSystem.Stop();
        }
    }
}
