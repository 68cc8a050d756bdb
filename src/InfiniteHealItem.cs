/*
 * Interaction calls TestDrink(true) on the player, then refills healthy eggs to the maximum.
 */
using UnityEngine;

public class InfiniteHealItem : InteractableEntity
{
    public override void Interact()
    {
        Player.singlePlayer.TestDrink(true);
        Player.singlePlayer.healthyEggCount = Player.singlePlayer.maxHealthyEggCount;
    }
}
