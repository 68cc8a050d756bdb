/*
 * Marks an entity as juggernaut while it lasts: applying sets the flag, plays a sound, starts a
 * pulse loop and spawns a particle, and removal stops the loop and clears the flag. For a Player
 * target the effect ends itself once no shell is equipped.
 */
using UnityEngine;

public class Juggernaut : StatusEffect {
    Player player;
    public Juggernaut(float totalDecayTime = -1f) : base() {
        this.decayOverTime = (totalDecayTime != -1f);
        this.totalDecayTime = totalDecayTime;
        this.decayTime = totalDecayTime;
    }
    public override void OnApplied(Entity target) {
        target.statusEffects.juggernaut = true;
        target.view.PlaySound("ShellAbilities/Juggernaut");
        AudioManager.StartLoop("ShellAbilities/JuggernautPulse", target.transform);
        InstantiateParticle(target, GlobalSettings.settings.statusEffects.juggernautParticlePrefab);
    }

    public override void UpdateEffect(Entity target) {
        if (player == null) {
            // Cached on the first update; stays null for non-player targets, so the shell check
            // below is skipped for them.
            player = target as Player;
        }
        if (player && !player.HasEquippedShell) {
            Destroy();
        }
    }

    public override void OnRemoved(Entity target) {
        AudioManager.StopLoop("ShellAbilities/JuggernautPulse", target.transform, FMOD.Studio.STOP_MODE.IMMEDIATE);
        target.statusEffects.juggernaut = false;
    }
}
