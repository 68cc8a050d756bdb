/*
 * Key item whose unlock hands its animation and removal to the player view's map piece coroutine.
 */
using UnityEngine;

public class MapPieceItem : KeyItem
{
    public override void Unlocked()
    {
        GameManager.instance.StartCoroutine(Player.singlePlayer.view.ObtainMapPieceRoutine(transform.position));
    }

    protected override void PlayPickupAnimation()
    {
        //Animation and destruction in Player/PlayerView
    }
}
