/*
 * Stores its position as DemoManager's respawn point when any player collider enters its trigger,
 * and can move the player here directly.
 */
using NaughtyAttributes;
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    void OnTriggerEnter(Collider coll)
    {
        if (coll.GetComponentInParent<Player>())
        {
            // DemoManager.Start moves the player to this point after the next scene load.
            DemoManager.respawnPoint = transform.position;
        }
    }

    public void SetPlayerToCheckpoint()
    {
        Player.singlePlayer.transform.position = transform.position;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawSphere(transform.position, 0.5f);
    }
}
