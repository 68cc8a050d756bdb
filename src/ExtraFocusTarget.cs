/*
 * An extra focus point tied to a parent enemy. It can't be damaged, reports a fixed large health,
 * and shares the parent's health bar. It destroys itself when a kill event targets the parent, and
 * registers no colliders and runs no physics step of its own.
 */
using NaughtyAttributes;
using UnityEngine;

public class ExtraFocusTarget : Enemy
{
    [Required]
    [SerializeField]
    private Enemy parentEnemy;

    public override float health => 99999;
    
    public override bool canBeDamaged => false;

    protected override void OnEnable() {
        base.OnEnable();

        // Added on enable and removed on disable, so a disabled target doesn't react to kills.
        GameManager.events.OnEntityKilled += CheckEntityDied;
    }

    protected override void OnDisable() {
        base.OnDisable();
        
        GameManager.events.OnEntityKilled -= CheckEntityDied;
    }

    protected override void SpawnEnemyHealthBar() {
        if (parentEnemy) {
            ehb = parentEnemy.ehb;
        } else {
            //You should not do this.
            Debug.LogError("ROBIN: THIS GUY DIDNT HAVE A PARENT ENEMY", gameObject);
            base.SpawnEnemyHealthBar();
        }
    }

    private void CheckEntityDied(HitEvent e) {
        if (e.target == parentEnemy) {
            Destroy(gameObject);
        }
    }

    public override void AddCollidersToDictionary() {
        
    }

    protected override void PhysicsUpdate() {
        
    }
}
