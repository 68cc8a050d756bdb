/*
 * Animator state behaviour that keeps grabbingItem true for pickupTime seconds after the state is
 * entered. The flag clears once that time passes or the state exits, and exit also calls
 * SetEggActive(0) and SetItemActive(0).
 */
using UnityEngine;

public class PlayerGrabItemBehavior : StateMachineBehaviour {
    protected Player player;
    public float pickupTime;
    private float timePickedUp;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (!player)
            player = animator.GetComponentInParent<Player>();
        timePickedUp = Time.time;
        // A pickupTime of zero or less never raises the flag.
        if (pickupTime > 0)
            player.grabbingItem = true;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // With pickupTime 0.6 and entry at t = 10, the first update after t = 10.6 clears the
        // flag. This relies on OnStateEnter having already found player.
        if (Time.time > timePickedUp + pickupTime)
            player.grabbingItem = false;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (!player)
            player = animator.GetComponentInParent<Player>();
        player.view.SetEggActive(0);
        player.view.SetItemActive(0);
        player.grabbingItem = false;
    }
}
