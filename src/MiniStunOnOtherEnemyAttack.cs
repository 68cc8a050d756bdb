/*
 * Lets an enemy briefly stun itself when another enemy attacks nearby, using the global
 * enemy-attacked event for as long as it is enabled.
 */
using UnityEngine;

public class MiniStunOnOtherEnemyAttack : MonoBehaviour
{
    public Vector2 stunTime;
    public float radius;
    Enemy enemy;
    private void OnEnable()
    {
        GameManager.events.OnEnemyAttacked += TryMiniStun;
    }

    private void OnDisable()
    {
        GameManager.events.OnEnemyAttacked -= TryMiniStun;
    }

    private void TryMiniStun(Enemy e)
    {
        if (enemy == null)
        {
            // The Enemy is looked up lazily on the first event rather than at enable time.
            enemy = GetComponent<Enemy>();
        }
        if (e != enemy)
        {
            if (Vector3.Distance(e.transform.position, transform.position) < radius)
            {
                // Stun length is random in the range stunTime.x to stunTime.y.
                enemy.SetMiniStun(Random.Range(stunTime.x, stunTime.y));
            }
        }
    }
}
