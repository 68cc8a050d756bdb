/*
 * Animator state behaviour that sets the player's drinking flag on entry and clears it on exit,
 * also calling SetEggActive(0) on exit. The player is found from the animator's parents.
 */
using UnityEngine;

public class PlayerDrinkBehavior : StateMachineBehaviour {
    protected Player player;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (!player)
            player = animator.GetComponentInParent<Player>();
        player.drinking = true;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (!player)
            player = animator.GetComponentInParent<Player>();
        player.view.SetEggActive(0);
        player.drinking = false;
    }
}
