/*
 * Sets the global HUD boss-skip flag when a Player-tagged collider enters.
 */
using UnityEngine;

public class BossSkipEnabler : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            HUDManager.enableBossSkip = true;
        }
    }
}
