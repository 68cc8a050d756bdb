/*
 * A grab hitbox and a worm enemy that grabs targets. When the hitbox grabs, a player without a
 * shell is killed outright with a 5-second death delay. The camera parent then turns horizontally
 * toward the current camera, the owning character grabs the entity, the Execution trigger fires
 * and the hitbox switches off. The worm only processes hits in physics and cannot be damaged or
 * focused while burrowed. On an escape attempt by a shelled player, it releases the player and
 * grabs their shell a frame later. ExecuteGrabbedEntity kills and hides the grabbed entity,
 * blacking out the screen for a player.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class BobbitGrabHitbox : Hitbox
{
    public Transform grabCameraParent;
    public override void ActivateGrab(Entity grabbedEntity, bool forceStealShell = false)
    {
        // GrabEntity is called through the owning entity cast to Character.
        Character yankee = entity as Character;
        Player player = grabbedEntity as Player;

        if (player && !player.HasEquippedShell)
        {
            GameManager.instance.deathDelayOverride = 5f;
            player.Die((new HitEvent(grabbedEntity, entity, 9999f, Vector3.zero, transform.position, HITWEIGHT.GrabPummel, HitEvent.DAMAGETYPE.MELEE, null)));
        }

        // ZeroY keeps the camera parent level while it faces the camera.
        grabCameraParent.transform.forward = (CameraController.instance.cam.transform.position - grabCameraParent.transform.position).ZeroY(); 

        yankee.GrabEntity(grabbedEntity, grabTransform, grabCameraTransform);
        entity.view.anim.SetTrigger("Execution");

        // The hitbox disables itself after a grab so it cannot grab again while holding.
        hitboxEnabled = false;

        PlayFX();
    }
}

public class BobbitWorm : Enemy
{
    [HideInInspector] public bool burrowed;
    public Transform grabTransform;
    public float animatorSpeed = 1;

    protected override void Start()
    {
        base.Start();

        view.animatorSpeed = animatorSpeed;
    }

    private void ExecuteGrabbedEntity()
    {
        if (grabbedEntity)
        {
            // Phantom hit weight is used for the execution kill, whereas the hitbox's shell-less
            // kill uses GrabPummel.
            grabbedEntity.Die((new HitEvent(grabbedEntity, this, 9999f, Vector3.zero, transform.position, HITWEIGHT.Phantom, HitEvent.DAMAGETYPE.MELEE, null)));

            grabbedEntity.gameObject.SetActive(false);

            if (grabbedEntity.isPlayer)
            {
                // A grabbed player is released before the blackout starts; other entities are only
                // hidden.
                ReleaseGrabbedEntity();
                GUIManager.instance.Blackout(true);
            }
        }
    }

    public override IEnumerator GetSpearYankedRoutine(Player yanker)
    {
        GetDowned();
        LookAtPlayer();
        yield return null;
    }

    private void LookAtPlayer()
    {
        Debug.LogError("Bobbit look!!");
        Vector3 lookDirection;
        lookDirection = (Player.singlePlayer.transform.position - transform.position).ZeroY();
        SetLook(lookDirection);
        // SetLook sets the facing at once, while DOTween eases the transform to the same rotation
        // over one second.
        transform.DORotateQuaternion(Quaternion.LookRotation(lookDirection, Vector3.up), 1f).SetEase(Ease.OutCubic);
    }

    public override bool canBeDamaged => !burrowed;

    public override bool canBeFocused
    {
        get
        {
            // Burrowed worms are never focusable; otherwise base focus rules apply.
            if (burrowed) return false;
            else return base.canBeFocused;
        }
    }

    protected override void PhysicsUpdate()
    {
        ProcessHitEvents();
        ProcessHitPause();
    }

    public override bool onGround => true;

    private void PlayerTryEscape()
    {
        if (grabbedEntity)
        {
            Player player = grabbedEntity as Player;

            // A live player with a shell escapes by losing the shell. Otherwise only the execution
            // sound plays.
            if (!player.dead && player.HasEquippedShell)
            {
                StartCoroutine(TakePlayerShellRoutine(player));
            }
            else
            {
                view.PlaySound("Enemy/BobbitWorm/bobbitworm_attackexecution_kril");
            }
        }
    }

    private IEnumerator TakePlayerShellRoutine(Player p)
    {
        if (p.HasEquippedShell)
        {
            Shell shell = p.equippedShell;
            ReleaseGrabbedEntity();
            p.SwapShell(null, false, false);
            // Waits one frame after the shell is removed before grabbing it at grabTransform.
            yield return null;
            GrabEntity(shell, grabTransform, null);
        }
    }
}
