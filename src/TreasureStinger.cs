/*
 * Plays the treasure music stinger when the player enters the trigger, then destroys the object so
 * it plays only once.
 */
using UnityEngine;

public class TreasureStinger : MonoBehaviour
{
    void OnTriggerEnter(Collider coll)
    {
        if (Entity.DoesColliderMapToEntity(coll, Player.singlePlayer))
        {
            AudioManager.PlayOneShot("MUSIC/Music_TreasureStinger", transform.position);
            Destroy(gameObject);
        }
    }
}
