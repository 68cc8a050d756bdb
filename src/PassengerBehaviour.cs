/*
 * Drives a passenger's switch between following, riding the equipped shell and being dropped.
 * ChangeState first restores full scale and moves to the shell position when leaving OnShell, then
 * reparents: under the PassengerManager instance for Follow and Dropped, or onto the player's
 * equipped shell at its origin for OnShell. Losing a shell calls OnRemovedFromShell, which
 * subclasses can override, and destruction also calls it.
 */
using UnityEngine;
using NaughtyAttributes;
using UnityEngine.Serialization;

public class PassengerBehaviour : MonoBehaviour
{

    private Vector3 smallScale = Vector3.one / 2;
    private Vector3 largeScale = Vector3.one;
    private float scaleTime = 1;
    private float scaleFloat = 1;

    [FormerlySerializedAs("data")] [HideInInspector] public StowawayCollectable collectable;
    public PassengerState state;

    public int managerIndex = 0;
    public Shell shell;

    public Animator anim;

    private void Start()
    {
        // Each passenger gets a random value in 0 to 1 for the animator's CycleOffset parameter.
        anim.SetFloat("CycleOffset", Random.value);
    }


    protected virtual void Update()
    {
        
    }

    public void ChangeState(PassengerState newState)
    {
        // Checked before state is overwritten, so it reacts to the state being left, including
        // OnShell to OnShell.
        if(state == PassengerState.OnShell)
        {
            SetSizeLarge();
            transform.position = Player.singlePlayer.shellTransform.position;
        }
        state = newState;
        switch(newState)
        {
            case PassengerState.Follow:
                SetPassengerParent(PassengerManager.instance.transform, false);
                if(shell)
                {
                    shell = null;
                    OnRemovedFromShell();
                }
                break;
            case PassengerState.OnShell:
                anim.SetBool("Anchored", true);
                shell = Player.singlePlayer.equippedShell;
                SetPassengerParent(shell.transform, true);
                OnAppliedToShell();
                break;
            case PassengerState.Dropped:
                SetPassengerParent(PassengerManager.instance.transform, false);
                SetSizeLarge();
                if(shell)
                {
                    shell = null;
                    OnRemovedFromShell();
                }
                break;
        }
    }

    protected virtual void OnAppliedToShell()
    {

    }
    /// <summary>
    /// The base version sends the passenger to Follow unless it was dropped; since shell is nulled
    /// before this call, the nested ChangeState does not recurse back here.
    /// </summary>
    protected virtual void OnRemovedFromShell()
    {
        if(state != PassengerState.Dropped)
        {
            ChangeState(PassengerState.Follow);
        }
    }
    private void OnDestroy()
    {
        // On destruction a passenger that isn't Dropped runs ChangeState(Follow), reparenting
        // itself under the PassengerManager instance.
        OnRemovedFromShell();
    }
    public void SetPassengerParent(Transform choice, bool setOrigin)
    {
        transform.parent = choice;
        if(setOrigin)
        {
            // setOrigin snaps the passenger to the new parent's pivot with identity rotation;
            // without it the parent assignment keeps the world position and rotation.
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
    }
    [Button()]
    public void SetSizeLarge()
    {
        anim.SetBool("Anchored", false);
        transform.localScale = Vector3.one;
    }
}
