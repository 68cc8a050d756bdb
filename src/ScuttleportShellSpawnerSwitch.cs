/*
 * A switch that plays its flip animation when interacted with. A hit triggers the spawner when it
 * comes from a real hitbox that is not a dodge, and, if requireLOS is set, only when nothing
 * blocks the way to the player. Such a hit plays impact feedback, asks the shell spawner to spawn
 * and reports the hit to its source.
 */
using UnityEngine;

public class ScuttleportShellSpawnerSwitch : InteractableEntity
{
    public bool requireLOS;

    [SerializeField]
    private ScuttleportShellSpawner shellSpawner;

    [SerializeField]
    private Animator animator;

    public override void Interact()
    {
        base.Interact();

        animator.SetTrigger("Flip");
    }

    protected override bool ProcessHitEvent(HitEvent e)
    {
        if (!e.hitbox || e.hitbox is DodgeHitbox)
            return false;

        quadador.print(gameObject.name + "HIT");

        // Linecast is true when environment lies between the switch and the player's center, so a
        // blocked line rejects the hit.
        if (requireLOS && Physics.Linecast(transform.position, Player.singlePlayer.GetCenter(), GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore))
        {
            return false;
        }

        AudioManager.PlayOneShot("WeaponImpact", e.contactPoint);
        CameraController.instance.Shake(1);
        // Points the particles away from the source when there is one, otherwise straight up.
        ParticleManager.instance.SpawnHitEnemy(e.contactPoint, (e.source ? GetCenter() - e.source.GetCenter() : Vector3.zero) + Vector3.up);
        shellSpawner.TrySpawnShell();
        animator.SetTrigger("Flip");

        if(e.source)
            e.source.OnSuccessfulHit(e);

        return true;
    }
}
