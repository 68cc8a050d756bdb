/*
 * Pickup whose obtaining gives the player a fishing line through AddFishingline.
 */
using UnityEngine;

public class FishingLine : Item
{
    public override void ObtainItem()
    {
        Player.singlePlayer.AddFishingline();
    }
}
