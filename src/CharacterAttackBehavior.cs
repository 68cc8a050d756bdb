/*
 * Animator state behaviour that flags the owning Character as attacking while an attack state
 * plays. On entry it registers itself as the character's current attack behaviour, starts an
 * optional loop sound, can end a stun and can restart an active lunge. Each update reasserts the
 * attacking flag. On exit it turns hitboxes off, stops the loop and clears attacking unless
 * another attack behaviour has taken over. Virtual properties give subclasses a way to report
 * grabs and movement or look rules.
 */
using UnityEngine;
using NaughtyAttributes;

public class CharacterAttackBehavior : StateMachineBehaviour
{
    protected Character character;

    [BoxGroup("Lunge")]
    public bool stopLungeOnCollision;
    [BoxGroup("Lunge")]
    public bool stopLungeIfFacingCliff = true;
    [BoxGroup("Lunge")]
    public bool stopLungeIfHitEnemy = true;
    public float stopLungeAtDistance;
    public bool scaleLungeWithDistanceFromPlayer;
    public float defaultDistance;
    public bool lungeControlsVelocity = true;
    public bool lungeControlsRotation;

    public bool noUmamiGain;

    [BoxGroup("etc weird stuff")]
    public bool maintainHitboxesOnExit;
    public bool hasSuperArmor;
    public bool hasMantisSuperArmor;
    public float damageReduction;

    [HideInInspector]
    public int hash;
    [ReadOnly]
    public int n;

    public string impactSound;

    public bool endStunOnEntry;
    public bool resistParry;

    public string loopSound;

    public virtual bool isGrab { get { return false; } }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // The Character is found once and cached; GetComponentInParent also searches the
        // animator's own GameObject.
        if (!character) character = animator.GetComponentInParent<Character>();
        character.attacking = true;
        // Registering here lets OnStateExit tell whether a newer attack state has replaced this
        // one before it clears the attacking flag.
        character.currentAttackBehavior = this;

        AudioManager.StartLoop(loopSound, character.transform, false);

        if (endStunOnEntry) character.EndStun();

        if (scaleLungeWithDistanceFromPlayer) {
            // Lunge setup is only re-run when a lunge is already under way; otherwise the flag has
            // no effect here.
            if (character.lunging) character.InitLunge();
        }

        hash = stateInfo.fullPathHash;
        // During a transition the layer can still report the outgoing state, so n may differ from
        // hash.
        n = animator.GetCurrentAnimatorStateInfo(layerIndex).fullPathHash;
    }
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (!character) character = animator.GetComponentInParent<Character>();
        if (!maintainHitboxesOnExit) character.DisableAllHitboxes();
        AudioManager.StopLoop(loopSound, character.transform);

        // Unity can enter the next attack state before this one exits, and that state will already
        // have registered itself; in that case attacking is left true.
        if (!character.currentAttackBehavior || character.currentAttackBehavior == this) {
            character.attacking = false;
        }
    }
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (!character) character = animator.GetComponentInParent<Character>();
        // Reasserted every frame, so any reset of the flag by other code during the state lasts at
        // most one frame.
        character.attacking = true;
    }
    public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (!character) character = animator.GetComponentInParent<Character>();
    }
    public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (!character) character = animator.GetComponentInParent<Character>();
    }

    /// <summary>
    /// Defaults for plain attacks; subclasses override these to restrict or customise movement.
    /// </summary>
    public virtual bool blocksMovement { get { return false; } }
    public virtual bool blocksLook { get { return false; } }
    public virtual bool customMovement { get { return false; } }
    public virtual float customMoveSpeed { get { return 1; } }
}
