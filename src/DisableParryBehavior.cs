/*
 * Animator state behaviour that ends the owning Character's stun as soon as its state is entered,
 * caching the Character it finds in the animator's parents.
 */
using UnityEngine;

public class DisableParryBehavior : StateMachineBehaviour
{
    protected Character character;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (!character) character = animator.GetComponentInParent<Character>();
        character.EndStun();
    }
}
