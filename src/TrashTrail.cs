/*
 * Attaches a particle trail to the player or to the assigned character. The trail emits only while
 * that owner is on ground tagged TrashPile. Start parents it and centres it on the owner, and
 * Update switches emission every frame.
 */
using UnityEngine;

public class TrashTrail : MonoBehaviour
{
    public bool isPlayerTrail;
    public Character firth;
    public ParticleSystem particle;

    ParticleSystem.EmissionModule emissionModule;

    void Start()
    {
        // The module is a struct, but setting its enabled field acts on the particle system
        // itself.
        emissionModule = particle.emission;

        if (isPlayerTrail)
        {
            transform.SetParent(Player.singlePlayer.transform);
        }
        else
        {
            transform.SetParent(firth.transform);
        }
        
        transform.localPosition = Vector3.zero;
    }

    void Update()
    {
        if (isPlayerTrail)
        {
            if (Player.singlePlayer.onGround && Player.singlePlayer.groundDetector.groundTag.Equals("TrashPile"))
            {
                // Play is called only when the system is stopped; after that only emission is
                // toggled, so live particles finish when it turns off.
                if (!particle.isPlaying) particle.Play();
                emissionModule.enabled = true;
            }
            else
            {
                emissionModule.enabled = false;
            }

            // Player trails never look at firth.
            return;
        }

        if (firth.onGround && firth.groundDetector.groundTag.Equals("TrashPile"))
        {
            if (!particle.isPlaying) particle.Play();
            emissionModule.enabled = true;
        }
        else
        {
            emissionModule.enabled = false;
        }
    }
}
