/*
 * Attack behaviour that reports itself as a grab and can let go of the grabbed entity when its
 * animator state exits.
 */
using UnityEngine;

public class CharacterGrabBehavior : CharacterAttackBehavior
{
    public bool releaseGrabOnEnd;
    public bool dealTrueDamage;
    public float deathDelayOverride = -1;
    public int[] grabDamage;
    public bool dealDamageOnStart;
    public float releaseForce;
    public Vector3 releaseDirection;

    public HitEvent.AFFLICTIONTYPE afflictionType;
    public float afflictionDamage;
    public float hitPause;

    public bool preventDeathScreenUntilExecute;
    public bool raycastToGroundOnRelease;
    public bool raycastFromGrabberOnRelease;

    public override bool isGrab => true;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        base.OnStateExit(animator, stateInfo, layerIndex);
        // The release only happens while this grab is still the current attack, so a follow-up
        // state that has already registered keeps hold of the entity.
        if (releaseGrabOnEnd && character.currentAttackBehavior == this) {
            character.ReleaseGrabbedEntity();
        }
    }
}
