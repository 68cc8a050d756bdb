/*
 * Hides the player; non-player targets are ignored on apply. Applying sets the stealth flag,
 * spawns a smokescreen particle, makes enemies drop teltavex when their target is stealthed, and
 * starts a watch that ends stealth when the player rolls or attacks. Removal clears the flag and
 * destroys the decoy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StealthEffect : StatusEffect {
    public StealthEffect(float totalDecayTime = -1f) : base() {
        this.decayOverTime = (totalDecayTime != -1f);
        this.totalDecayTime = totalDecayTime;
        this.decayTime = totalDecayTime;
    }
    public override void OnApplied(Entity target) {
        if (!(target is Player)) {
            return;
        }

        target.statusEffects.stealth = true;
        InstantiateParticle(target, GlobalSettings.settings.statusEffects.smokescreenParticlePrefab);

        // Runs after stealth is set so enemies targeting this player drop teltavex.
        for (int i = 0; i < Enemy.activeEnemies.Count; i++) {
            if (Enemy.activeEnemies[i].teltavex && Enemy.activeEnemies[i].teltavexTarget && Enemy.activeEnemies[i].teltavexTarget.statusEffects.stealth) {
                Enemy.activeEnemies[i].DropTeltavex();
            }
        }
        GameManager.instance.StartCoroutine(StealthRoutine());
    }
    IEnumerator StealthRoutine() {
        // One second of grace before rolling or attacking ends stealth; the loop stops once the
        // stealth flag is cleared.
        yield return new WaitForSeconds(1);
        while (Player.singlePlayer.statusEffects.stealth) {
            if (Player.singlePlayer.rolling || Player.singlePlayer.attacking) {
                Debug.LogError("Stealth over");
                Destroy();
            }
            yield return null;
        }
    }
    public override void OnRemoved(Entity target) {
        target.statusEffects.stealth = false;
        target.statusEffects.DestroyDecoy();
    }
}
