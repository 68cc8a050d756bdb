/*
 * While the player's collider is inside this trigger, sets the Animator's "Active" bool and can
 * run an audio loop at this transform. GetComponentInParent lets the player's child colliders
 * count. OnDisable turns the effect off, so it doesn't stay on when the object is disabled with
 * the player still inside.
 */
using UnityEngine;

public class HeikeaFearHitboxEffect : MonoBehaviour
{
    public Animator fearHitboxEffect;
    public bool useAudioLoop;
    public string audioLoop;

    private void OnTriggerEnter(Collider coll)
    {
        var otherEntity = coll.GetComponentInParent<Entity>();
        if (otherEntity is Player)
        {
            EnableEffect(otherEntity);
        }
    }

    private void OnTriggerExit(Collider coll)
    {
        var otherEntity = coll.GetComponentInParent<Entity>();
        if (otherEntity is Player)
        {
            DisableEffect();
        }
    }

    private void OnDisable()
    {
        DisableEffect();
    }

    void EnableEffect(Entity otherEntity)
    {
        fearHitboxEffect.SetBool("Active", true);

        // Use Audio Loop
        if (useAudioLoop)
            AudioManager.StartLoop(audioLoop, transform);
    }

    void DisableEffect()
    {
        fearHitboxEffect.SetBool("Active", false);

        // Use Audio Loop
        if (useAudioLoop)
            AudioManager.StopLoop(audioLoop, transform);
    }
}
