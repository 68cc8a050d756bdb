/*
 * Runs a loan-shark NPC's rise, shell theft and descent through animator triggers. It grabs the
 * player, takes the equipped shell onto a grab point and stuns the player. Descending activates
 * the next loan shark in the chain and disables this one.
 */
using UnityEngine;
using FMODUnity;
using NaughtyAttributes;

public class NPC_LoanShark : NPC
{
    /// <summary>
    /// Fetched from this GameObject in OnEnable; the Submerged state and layer weight go through
    /// view.anim instead.
    /// </summary>
    Animator anim;

    public GameObject nextLoanShark;

    public bool ascendAutomatically;
    public GameObject fakeShell;
    public float ascendDelay;

    public Transform shellGrabPoint;
    public Collider dialogueCollider;
    private Shell shell;
    public Transform grabTransform, grabTransformCamera;

    /// <summary>
    /// With ascendAutomatically set, the NPC starts in Submerged, calls Emerge by name after
    /// ascendDelay seconds, shows the fake shell and gives layer 1 full weight.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        anim = GetComponent<Animator>();
        if (ascendAutomatically)
        {
            view.anim.Play("Submerged");
            Invoke("Emerge", ascendDelay);
            fakeShell.SetActive(true);
            view.anim.SetLayerWeight(1, 1); 
        }
    }

    public void Knock()
    {
        anim.SetTrigger("Knock");
    }

    public void Emerge()
    {
        anim.SetTrigger("Emerge");
    }

    /// <summary>
    /// Turns off the taken shell's collider and the dialogue trigger so neither can be touched
    /// during the descent.
    /// </summary>
    void PrepareToDescend()
    {
        if (shell)
        {
            if (shell.GetComponent<Collider>() is { } collider && collider)
                collider.enabled = false;
        }
        dialogueCollider.enabled = false;
    }

    void DisableObject()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Clearing enabled runs OnDisable, so this NPC leaves activeNPCs and stops getting dialogue
    /// events while its GameObject stays active for the animation.
    /// </summary>
    public void Descend()
    {
        if (nextLoanShark)
        {
            nextLoanShark.SetActive(true);
        }
        anim.SetBool("Talking",false);
        anim.SetTrigger("Descend");
        PrepareToDescend();
        enabled = false;
    }

    public void StealShell()
    {
        anim.SetTrigger("StealShell");
        LookAtPlayer();
    }

    public void GrabShell()
    {
        GrabEntity(Player.singlePlayer, grabTransform, grabTransformCamera);
    }

    /// <summary>
    /// Releases the grab first. If a shell is equipped, it is unequipped, made kinematic with its
    /// physical colliders off, and pinned to the grab point at zero offset. The player is stunned
    /// either way.
    /// </summary>
    public void TakeShell()
    {
        ReleaseGrabbedEntity();
        if (Player.singlePlayer.HasEquippedShell)
        {
            shell = Player.singlePlayer.equippedShell;
            Player.singlePlayer.SwapShell(null, false, false);
            shell.rb.isKinematic = true;
            shell.SetPhysicalCollidersActive(false);
            shell.transform.SetParent(shellGrabPoint);
            shell.transform.localPosition = Vector3.zero;
            shell.transform.localRotation = Quaternion.identity;
        }
        Player.singlePlayer.GetStunned();
    }
}
