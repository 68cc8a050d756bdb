/*
 * When a non-trigger collider on the player layer enters while the player is alive, calls Teltavex
 * on the linked enemy. It then deactivates this trigger object.
 */
using UnityEngine;

public class EnemyTeltavexTrigger : MonoBehaviour
{
    public Enemy enemy;
    /// <summary>
    /// Private and initialised to true, so the trigger deactivates itself after its first firing.
    /// </summary>
    bool disableAfterTrigger = true;
    void OnTriggerEnter(Collider coll)
    {
        // Ignores other trigger volumes, so only solid colliders count.
        if (!coll.isTrigger)
        {
            if (coll.gameObject.layer == Player.LAYER && !Player.singlePlayer.dead)
            {
                enemy.Teltavex();
                if (disableAfterTrigger)
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
