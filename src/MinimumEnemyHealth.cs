/*
 * Stops damage from taking an entity below a set floor by capping every damage event aimed at it.
 */
using UnityEngine;

public class MinimumEnemyHealth : MonoBehaviour
{
    public int minimumHealth;
    Entity e;
    private void OnEnable()
    {
        GameManager.events.OnEntityDamaged += TestEntityDamage;
        e = GetComponent<Entity>();
    }

    private void OnDisable()
    {
        GameManager.events.OnEntityDamaged -= TestEntityDamage;
    }

    private void TestEntityDamage(HitEvent hitEvent)
    {
        if (hitEvent.target == e)
        {
            // Allowed damage is floored health minus the floor. At health 37.6 and minimumHealth
            // 10 the cap is 27, so a 40-damage hit leaves 10.6.
            int health = Mathf.FloorToInt(e.health) - minimumHealth;
            hitEvent.SetDamageCap(Mathf.Min(hitEvent.damage, health));
        }
    }
}
