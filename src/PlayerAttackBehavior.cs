using UnityEngine;

public class PlayerAttackBehavior : CharacterAttackBehavior {
    public string nextAttackChain;
    public string heavyAlternate;
    private Player _player;
    public float lungeForceMultiplier = 1;
    public float lungeForceTime = 0.5f;

    public bool allowNonAttackCancelingByDefault;
    public int umamiCostOverride = -1;
    [SerializeField] protected bool fullMoveWhileAttacking;
    [SerializeField] protected bool customMoveWhileAttacking;
    [SerializeField] protected bool fullLookWhileAttacking;
    [SerializeField] protected float customMoveSpeedWhileAttacking;

    /// <summary>
    /// True if the player can't do anything while in this attack.
    /// </summary>
    public override bool blocksMovement => !fullMoveWhileAttacking && !customMoveWhileAttacking;

    /// <summary>
    /// True if the player can't look in a different direction than the one they're facing in this attack.
    /// </summary>
    public override bool blocksLook => !fullLookWhileAttacking;

    /// <summary>
    /// If true, the player is allowed to turn and strafe in this attack, only at a custom move speed.
    /// </summary>
    public override bool customMovement => customMoveWhileAttacking;
    public override float customMoveSpeed => customMoveSpeedWhileAttacking;

    /// <summary>
    /// Resolved lazily from character, so it stays null until character is set.
    /// </summary>
    public Player player {
        get {
            if (_player == null && character) {
                _player = character as Player;
            }
            return _player;
        }
        set => _player = value;
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // OnStateEnter also sets chargingAttack and registers itself as currentAttackBehavior,
        // which lets a chained attack's exit tell that a newer attack has taken over.
        if (!character) { //in case this is being run before Character's awake does this, which rarely happens. dumb, but works
            character = animator.GetComponentInParent<Character>();
        }
        player.DisableAllHitboxes();
        character.attacking = true;
        character.chargingAttack = true;
        player.nextAttackChain = nextAttackChain;
        player.heavyAlternateAttack = heavyAlternate;
        player.currentLungeForceMultiplier = lungeForceMultiplier;
        player.currentLungeTime = lungeForceTime;

        if (allowNonAttackCancelingByDefault)
            player.view.AllowNonAttackCancelling();

        character.currentAttackBehavior = this;
    }

    /// <summary>
    /// Reapplies the chain and lunge values every frame because an overlapping state's enter or
    /// exit can overwrite them during transitions.
    /// </summary>
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (!character)
            character = animator.GetComponentInParent<Character>();
        character.attacking = true;
        player.nextAttackChain = nextAttackChain;
        player.heavyAlternateAttack = heavyAlternate;
        player.currentLungeForceMultiplier = lungeForceMultiplier;
        player.currentLungeTime = lungeForceTime;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (!character)
            character = animator.GetComponentInParent<Character>();
        // Only clears attack state if no other attack has claimed the character, so leaving A
        // after entering B doesn't cancel B.
        if (character.currentAttackBehavior == null || character.currentAttackBehavior == this) {
            character.attacking = false;
            player.DisableAllHitboxes();
            player.UpdateHammerState();
            player.nextAttackChain = "";
            player.heavyAlternateAttack = "";
        }
    }
}
