/*
 * Animator state behaviour that keeps the player prone and stunned while its state plays. Each
 * callback finds the Player lazily. Enter and Update reassert stun, prone and disabled hitboxes,
 * and enter also stamps this behaviour's instance ID as the current stun. Exit clears prone but
 * only restores control when that ID still matches, so an older stun state cannot end a newer one.
 */
using UnityEngine;

public class PlayerProneBehavior : CharacterStunBehavior
{
    public Player player;
    public bool isLoop;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!player) player = animator.GetComponentInParent<Player>();
        // An electrocuted player keeps its state, while prone and hitbox changes still apply.
        if(!player.electrocuted) player.state = Character.CHARACTERSTATE.Stunned;
        player.prone = true;
        player.DisableAllHitboxes();
        player.view.ClearVFX();
        player.currentStunID = GetInstanceID();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!player) player = animator.GetComponentInParent<Player>();
        // Skipped if another stun behaviour took over or the state is already Normal.
        if (player.currentStunID == GetInstanceID() && player.state != Character.CHARACTERSTATE.Normal)
        {
            // Dead stays dead. Only the buffered action is cleared.
            if(player.state != Character.CHARACTERSTATE.Dead) player.state = Character.CHARACTERSTATE.Normal;
            player.ClearBufferedAction();
        }
        player.prone = false;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!player) player = animator.GetComponentInParent<Player>();
        player.DisableAllHitboxes();
        if (!player.electrocuted) player.state = Character.CHARACTERSTATE.Stunned;
        player.prone = true;

        if (isLoop)
        {
            // Renewed each frame with a 0.2 duration, so looping prone states stay invincible
            // throughout and briefly after.
            player.MakeInvincible(0.2f);
        }
    }

    public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!player) player = animator.GetComponentInParent<Player>();
    }

    public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!player) player = animator.GetComponentInParent<Player>();
    }
}
