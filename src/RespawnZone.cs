/*
 * Turns its respawn point on while the player stands inside this trigger and off when they leave.
 */
using UnityEngine;
using NaughtyAttributes;

public class RespawnZone : MonoBehaviour
{
    public RespawnSpawnPoint respawnPoint;
    [ReadOnly]
    public bool isActive = false;

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            SetRespawnZone(true);
        };
    }
    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            SetRespawnZone(false);
        }
    }

    public void SetRespawnZone(bool state)
    {
        // Changes are skipped while the player is dead, a level loads or a respawn is underway,
        // leaving the point as it was.
        if (Player.singlePlayer.dead || LevelDirector.instance.isLoading || GameManager.instance.respawningPlayer) { return; }
        isActive = state;
        respawnPoint.SetPointActive(state);
    }

}
