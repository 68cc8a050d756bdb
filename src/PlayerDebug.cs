/*
 * Each frame, copies player state flags into read-only fields grouped by topic for the inspector.
 * It also tints the player's view by state and draws a marker line.
 */
using UnityEngine;
using NaughtyAttributes;

public class PlayerDebug : MonoBehaviour {
    Player _p;
    /// <summary>
    /// Looked up lazily from the same GameObject on first use.
    /// </summary>
    Player player {
        get {
            if (_p == null) {
                _p = GetComponent<Player>();
            }
            return _p;
        }
    }

    [ReadOnly, BoxGroup("Basics")] public bool stunned;
    [ReadOnly, BoxGroup("Basics")] public bool blocking;
    [ReadOnly, BoxGroup("Basics")] public bool nakedBlocking;
    [ReadOnly, BoxGroup("Basics")] public bool swappingShell;
    [ReadOnly, BoxGroup("Basics")] public bool prone;
    [ReadOnly, BoxGroup("Basics")] public bool canBlock;
    [ReadOnly, BoxGroup("Basics")] public bool controlsLocked;
    [ReadOnly, BoxGroup("Basics")] public bool inputEnabled;
    [ReadOnly, BoxGroup("Basics")] public bool drinking;
    [ReadOnly, BoxGroup("Basics")] public bool grabbingItem;

    [ReadOnly, BoxGroup("Buffering")] public Player.BufferedAction.ACTIONTYPE bufferedActionType;
    [ReadOnly, BoxGroup("Buffering")] public bool hasBufferedAction;

    [ReadOnly, BoxGroup("Dodging")] public bool dodging;
    [ReadOnly, BoxGroup("Dodging")] public bool isStepbackDodge;

    [ReadOnly, BoxGroup("Attacking")] public bool attacking;
    [ReadOnly, BoxGroup("Attacking")] public string nextAttackChain;

    [ReadOnly, BoxGroup("Spear")] public bool fishing;
    [ReadOnly, BoxGroup("Spear")] public bool throwingSpear;
    [ReadOnly, BoxGroup("Spear")] public bool retractingSpear;
    [ReadOnly, BoxGroup("Spear")] public bool grappling;
    [ReadOnly, BoxGroup("Spear")] public PlayerSpear currentSpear;
    private void Update() {
        attacking = player.attacking;
        dodging = player.dodging;
        stunned = player.stunned;
        blocking = player.blocking;
        nakedBlocking = player.nakedBlocking;
        swappingShell = player.swappingShell;
        fishing = player.fishing;
        prone = player.prone;
        drinking = player.drinking;
        canBlock = player.canBlock;
        controlsLocked = player.controlsLocked;
        inputEnabled = player.inputEnabled;
        grabbingItem = player.grabbingItem;
        isStepbackDodge = player.isStepBackDodge;
        throwingSpear = player.throwingSpear;
        retractingSpear = player.retractingSpear;
        currentSpear = player.currentSpear;
        grappling = player.grappling;
        nextAttackChain = player.nextAttackChain;
        hasBufferedAction = (player.bufferedAction != null);
        // When nothing is buffered, bufferedActionType keeps its last value; hasBufferedAction
        // tells whether that value is current.
        if (player.bufferedAction != null) {
            bufferedActionType = player.bufferedAction.actionType;
        }
        // Attacking red overrides unhittable cyan, which overrides white.
        Color c = Color.white;
        if (!player.canBeDamaged) {
            c = Color.cyan;
        }
        if (player.attacking) {
            c = Color.red;
        }
        // Uses Player.singlePlayer rather than this component's own player, so the tint and line
        // always follow that instance.
        Player.singlePlayer.view.SetProperty("_TintColor", c);
        // Each line lasts 3 s and one is drawn every frame, so they build up into a trail as the
        // player moves.
        Debug.DrawLine(Player.singlePlayer.transform.position, Player.singlePlayer.transform.position + Vector3.up, Color.yellow, 3);
    }
}
