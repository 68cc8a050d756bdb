/*
 * On state entry, moves the enemy to positionRelativeToPlayer taken in the player's local space,
 * so the player's rotation and scale apply.
 */
using UnityEngine;

public class WarpOnEntry : AIStateHelper
{
    public Vector3 positionRelativeToPlayer;
    
    protected override void OnStateEntered()
    {
        Vector3 position = Player.singlePlayer.transform.TransformPoint(positionRelativeToPlayer);

        state.enemy.transform.position = position;
    }
}
