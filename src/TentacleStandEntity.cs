/*
 * This stand randomizes its animation cycle offset on Awake. Each update it mirrors the player's
 * attacking state into the animator and copies the player's chest pivot rotation.
 */
using UnityEngine;

public class TentacleStandEntity : StandEntity
{
    public bool isBig;

    protected override void Awake()
    {
        base.Awake();
        view.anim.SetFloat("CycleOffset", Random.value);
    }

    protected override void UpdateEntity()
    {
        base.UpdateEntity();
        view.anim.SetBool("Attacking", Player.singlePlayer.attacking);

        // Runs after base snaps position to the source, giving a one-unit local-up offset while
        // tracking.
        transform.Translate(Vector3.up);
        transform.rotation = Player.singlePlayer.chestPivotVFXTransform.rotation;
    }

    public void PlaySlamSound()
    {
        view.PlaySound(isBig ? "Player/Tech/TacticalTentacle_Big_Ground" : "Player/Tech/TacticalTentacle_Ground");
    }
}
