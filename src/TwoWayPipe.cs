/*
 * Carries the player from this pipe to a linked pipe in a timed coroutine. It locks the player,
 * plays the entry animation, can fade to black, then teleports to the other pipe's exit and
 * launches the player out with a hit event. Both pipes stay traveling, and so not interactable,
 * for the whole trip, then each returns to its exitOnly value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;
using PelbeLia;

public class TwoWayPipe : InteractableEntity
{
    [BoxGroup("References")]
    public string enterPipeState;
    [BoxGroup("References")]
    public string exitPipeState;
    [BoxGroup("References")]
    public Transform pipeEntryCam;
    [BoxGroup("References")]
    public Transform enterTransform;
    [BoxGroup("References")]
    public Transform exitTransform;

    [BoxGroup("Variables")]
    public TwoWayPipe otherPipe;

    [BoxGroup("Variables")]
    public bool exitOnly;
    [BoxGroup("Variables")]
    public bool fadeToBlack;

    [BoxGroup("Variables")]
    public float exitVelocity;

    [HideInInspector]
    public bool traveling;

    protected override void Awake()
    {
        base.Awake();

        // An exit-only pipe starts out traveling, so it can be arrived at but never entered.
        if (exitOnly)
        {
            traveling = true;
        }
    }

    public override void Interact()
    {
        // Without a partner there is no exit, so the interaction stops before base.Interact runs.
        if (otherPipe == null)
        {
            Teltavex.LogError("NO OTHER PIPE ASSIGNED");
            return;
        }

        base.Interact();

        StartCoroutine(EnterPipe());
    }

    public override bool interactable
    {
        get { return !traveling; }
    }

    IEnumerator EnterPipe()
    {
        // Both ends are marked busy first, so neither accepts a second entry during the sequence.
        traveling = true;
        otherPipe.traveling = true;

        Player.singlePlayer.transform.position = enterTransform.position;
        Player.singlePlayer.swappingShell = true;
        Player.singlePlayer.SnapLook(Util.ZeroY(enterTransform.forward).normalized);
        Player.singlePlayer.LockMovement(true, true);
        Player.singlePlayer.velocity = Vector3.zero;
        Player.singlePlayer.ForceKinematic(true);
        view.PlaySound("PlayerBlock");

        Player.singlePlayer.anim.Play(enterPipeState);
        Player.singlePlayer.isEmoting = true;

        Player.singlePlayer.RemoveShell();
        Player.singlePlayer.RemoveShellHammer();

        yield return new WaitForSeconds(1f);

        // The trip takes 3 seconds of waits, or 6 with the fade, which hides the teleport behind
        // the black screen.
        if (fadeToBlack)
        {
            // Yield supplies a coroutine that only waits 0.01 seconds.
            GUIManager.instance.Load(GUIManager.instance.blackFadeLoader, Yield());
            yield return new WaitForSeconds(3f);
        }

        Player.singlePlayer.SnapLook(Util.ZeroY(otherPipe.exitTransform.forward).normalized);
        Player.singlePlayer.transform.position = otherPipe.exitTransform.position;

        yield return new WaitForSeconds(1f);

        Player.singlePlayer.swappingShell = false;
        Player.singlePlayer.LockMovement(false, false);
        Player.singlePlayer.ForceKinematic(false);
        Player.singlePlayer.isEmoting = false;

        CameraController.instance.Shake(3f);

        // The launch force is the exit's forward direction times exitVelocity.
        Player.singlePlayer.RegisterHitEvent(new HitEvent(Player.singlePlayer, null, 0, otherPipe.exitTransform.forward * exitVelocity, otherPipe.exitTransform.position, HITWEIGHT.UltraHeavy, HitEvent.DAMAGETYPE.MELEE, null, null, HitEvent.AFFLICTIONTYPE.NONE));

        yield return new WaitForSeconds(1f);

        // Restoring exitOnly rather than false keeps exit-only pipes locked.
        traveling = exitOnly;
        otherPipe.traveling = otherPipe.exitOnly;
    }

    IEnumerator Yield()
    {
        yield return new WaitForSeconds(.01f);
    }
}
