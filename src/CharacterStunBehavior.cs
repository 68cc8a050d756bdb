/*
 * Animator state behaviour that keeps the owning Character stunned while its state plays. On entry
 * it clears hitboxes, VFX, lunge and AI, then stamps the character with this behaviour's instance
 * ID. Each update forces the Stunned state again and keeps hitboxes off. On exit the character
 * returns to Normal only if this behaviour still owns the stun. If no Character exists in the
 * animator's parents, the behaviour destroys itself in any callback.
 */
using UnityEngine;

public class CharacterStunBehavior : StateMachineBehaviour
{
    protected Character character;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (!character) {
            character = animator.GetComponentInParent<Character>();
            // Removing the behaviour and returning stops it from dereferencing a missing Character
            // on later callbacks.
            if (!character) { Destroy(this); return; }
        }

        character.state = Character.CHARACTERSTATE.Stunned;
        character.DisableAllHitboxes();
        character.view.ClearVFX();
        character.DisableLunge();
        character.BreakAI();

        // The instance ID marks which stun state owns the stun, so overlapping stun states do not
        // end each other early.
        character.currentStunID = GetInstanceID();
    }
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (!character) {
            character = animator.GetComponentInParent<Character>();
            if (!character) { Destroy(this); return; }
        }

        // Nothing is reset if a newer stun replaced the ID, if other code already changed the
        // state, or while the character is electrocuted; the character then stays stunned.
        if (character.currentStunID == GetInstanceID() && character.state == Character.CHARACTERSTATE.Stunned && !character.electrocuted) {
            character.state = Character.CHARACTERSTATE.Normal;
            animator.SetBool("Parried", false);
            // Crabs also get their procedural legs reset when they recover.
            if (character is Crab) ProceduralLegController.ResetLegs(((Crab)character).legController);
            character.currentStunID = -1;
        }
        
    }
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (!character) {
            character = animator.GetComponentInParent<Character>();
            if (!character) { Destroy(this); return; }
        }
        character.DisableAllHitboxes();
        // Enforced every frame so that nothing can leave the stun state while this animation runs.
        character.state = Character.CHARACTERSTATE.Stunned;
    }
    public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (!character) {
            character = animator.GetComponentInParent<Character>();
            if (!character) { Destroy(this); return; }
        }
    }
    public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (!character) {
            character = animator.GetComponentInParent<Character>();
            if (!character) { Destroy(this); return; }
        }
    }
}
