/*
 * Hitbox whose confirmed hits also make the player crash-roll at the contact point.
 */
using UnityEngine;


public class KrilRolloutHitbox : Hitbox
{
    public override void ConfirmHit(HitEvent e)
    {
        base.ConfirmHit(e);
        Player.singlePlayer.CrashRolling(e.contactPoint, false);
    }
}
