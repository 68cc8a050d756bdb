/*
 * While enabled, this listens to global entity-hit events. When this object's Hitbox hits the
 * player while they block with a shell equipped, it triggers pagurus's GrabShell animation and
 * starts a grab on the player through the hitbox.
 */
using UnityEngine;

public class StealShellOnHit : MonoBehaviour
{
    public Pagurus pagurus;
    public Transform shellParentTransform;
    Hitbox hitbox;

    private void OnEnable()
    {
        hitbox = GetComponent<Hitbox>();
        GameManager.events.OnEntityHit += ProcessEntityHit;
    }
    private void OnDisable()
    {
        GameManager.events.OnEntityHit -= ProcessEntityHit;
    }

    void ProcessEntityHit(HitEvent e)
    {
        if (e.hitbox == hitbox && e.target is Player && Player.singlePlayer.blocking && Player.singlePlayer.HasEquippedShell)
        {
            pagurus.view.anim.SetTrigger("GrabShell");
            hitbox.ActivateGrab(Player.singlePlayer, true);
        }
    }
}
