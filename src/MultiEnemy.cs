/*
 * Presents a list of enemies as one enemy whose health is their combined health. Any damage event
 * flags a recount in the next update. In that update teltavex is taken from the members first,
 * then the flagged recount turns the health difference into TakeDamage or Heal on this object, and
 * base update runs last.
 */
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

public class MultiEnemy : Enemy {
    [BoxGroup("Multi Enemy")]
    public List<Enemy> enemies;

    protected override void OnEnable() {
        base.OnEnable();
        // The flag is set for damage to any entity, not only members, so a recount is cheap to
        // trigger but only happens on the next update.
        GameManager.events.OnEntityDamaged += TestEntityDamaged;
    }

    void TestEntityDamaged(HitEvent e) {
        willUpdateHealth = true;
    }

    bool willUpdateHealth = false;
    protected override void UpdateEntity() {
        // Teltavex is worked out before health so the combined state follows the members.
        UpdateTeltavex();
        if (willUpdateHealth) {
            UpdateHealth();
        }
        base.UpdateEntity();
        willUpdateHealth = false;
    }

    public override void InitializeHealth() {
        // Starting health is the sum of member starting health, with null slots skipped.
        float totalHealth = 0;
        for (int i = 0; i < enemies.Count; i++) {
            if (enemies[i]) {
                totalHealth += enemies[i].startingHealth;
            }
        }
        startingHealth = totalHealth;
        health = totalHealth;
    }

    private void UpdateHealth() {
        float curHealth = 0;
        for (int i = 0; i < enemies.Count; i++) {
            if (enemies[i] && !enemies[i].dead) {
                curHealth += enemies[i].health;
            }
        }
        // The gap is applied as damage or healing so this enemy's own damage and heal paths run.
        // At health 100 and living members summing 70, TakeDamage(30) is called.
        if (curHealth < health) {
            TakeDamage(health - curHealth);
        } else if (curHealth > health) {
            Heal(curHealth - health, false);
        }
    }

    private void UpdateTeltavex() {
        for (int i = 0; i < enemies.Count; i++) {
            // Teltavex while any living member is teltavex; the first match ends the check.
            if (enemies[i] && !enemies[i].dead && enemies[i].teltavex) {
                if (!teltavex) {
                    teltavex = true;
                    TriggerTeltavex();
                }
                return;
            }
        }
        // With no living teltavex member the flag is cleared without raising any event.
        if (teltavex) {
            teltavex = false;
        }
    }

    /// <summary>
    /// Raises only the teltavex event.
    /// </summary>
    protected override void TriggerTeltavex() {
        GameManager.events.TriggerEnemyAggroed(this);
    }
}
