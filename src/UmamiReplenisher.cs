/*
 * Spins while the player stands in the trigger and periodically flashes the player and grants 100
 * umami. Contact sets a short timer that Update decays, the spin eases toward full or stopped from
 * it, and the spin value drives the Velocity parameter of a looping sound started on enable.
 */
using UnityEngine;
using FMOD.Studio;

public class UmamiReplenisher : MonoBehaviour
{
    public float maxFlashTime = 2;
    float flashTime = 1;

    [ColorUsageAttribute(false, true)]
    public Color flashColor;

    public float rotateSpeed = 50f;

    float rotateTime;
    float rotation;

    private EventInstance audioLoopInstance;

    string velocityParam = "Velocity";

    void OnTriggerStay(Collider coll)
    {
        if (Entity.DoesColliderMapToEntity(coll, Player.singlePlayer))
        {
            // Contact refreshes this timer, which decays at 5 per second, so effects last about
            // 0.22 s after the player leaves.
            rotateTime = 1.1f;
        }
    }

    void Update()
    {
        // The spin factor eases toward 1 or 0 at about 5 per second, so it changes over a few
        // tenths of a second.
        rotation = Mathf.Lerp(rotation, rotateTime > 0 ? 1 : 0, Time.deltaTime * 5f);

        transform.Rotate(0, rotation * Time.deltaTime * rotateSpeed, 0);

        if (rotateTime > 0)
        {
            // flashTime starts at 1, so the first reward comes after about a second of contact,
            // then every maxFlashTime. The countdown pauses but is not reset between visits.
            if (flashTime <= 0)
            {
                flashTime = maxFlashTime;
                Player.singlePlayer.view.Flash(flashColor, 2f);
                Player.singlePlayer.GainUmami(100f);
            }
            else
            {
                flashTime -= Time.deltaTime;
            }

            rotateTime -= Time.deltaTime * 5;
        }

        audioLoopInstance.setParameterByName(velocityParam, rotation);
    }

    void OnEnable()
    {
        audioLoopInstance = AudioManager.StartLoop("Environment/Umami_Replenisher", this.transform);
    }

    void OnDisable()
    {
        AudioManager.StopLoop("Environment/Umami_Replenisher", this.transform);
    }
}
