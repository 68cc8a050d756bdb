/*
 * Drives a ground-bound wizard enemy with a NavMeshAgent. While pathfinding is on,
 * UpdateNavigation sends the agent to the single player each update, turns the body toward the
 * player, and checks whether to attack or jump. The pathfinding setter stops or resumes the agent.
 * JumpRoutine clears pathfinding for the length of a physics-driven jump and then sets it again.
 * An agent that has dropped off the NavMesh while grounded is reattached by toggling its enabled
 * flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using NaughtyAttributes;

public class GroundedWizardOLD : Wizard
{
    /// <summary>
    /// False as soon as any check fails: no agent, disabled, off the NavMesh, or stopped. Because a
    /// stopped agent counts as inactive, setting pathfinding to false also sends UpdateNavigation
    /// into its else branch, and that branch does nothing without pathfinding.
    /// </summary>
    [ShowNativeProperty] protected bool navAgentActive
    {
        get
        {
            if (navAgent == null)
                return false;
            else if (!navAgent.enabled)
                return false;
            else if (!navAgent.isOnNavMesh)
                return false;
            else if (navAgent.isStopped)
                return false;

            return true;
        }
    }

    private NavMeshAgent navAgent;

    protected override void Start()
    {
        // Get Componenets
        navAgent = GetComponent<NavMeshAgent>();

        // The agent is fetched before base.Start, so the base setup already finds it in place.
        base.Start();
    }

    protected override bool pathfinding
    {
        get { return _pathfinding; }
        // Stopping the agent is tied to this flag. The null check lets the setter run before Start
        // has fetched the agent.
        set
        {
            _pathfinding = value;

            // Update NavMeshAgent
            if (navAgent != null)
                navAgent.isStopped = !_pathfinding;
        }
    }

    protected override void UpdateNavigation()
    {
        if (navAgentActive)
        {
            // Death Check
            if (dead)
            {
                // Disabling the agent keeps navAgentActive false from now on, and the reconnect
                // below skips dead wizards.
                navAgent.enabled = false;
                return;
            }

            // Use Nav Agent for Pathfinding
            if (pathfinding)
            {
                // The destination is reset every update, so the path follows the player as they
                // move.
                navAgent.destination = Player.singlePlayer.transform.position;
                if (navAgent.pathStatus != NavMeshPathStatus.PathInvalid)
                    transform.forward = Vector3.ProjectOnPlane(vectorToPlayer, Vector3.up);
                TestAttack();
                TestJumpUp();
            }
        }
        else
        {
            // Reconnect NavMeshAgent if disconnected by falling off Navmesh
            // Note: Enemy can still fall off the world and completely disappear.
            if (pathfinding && navAgent != null)
            {
                if (!navAgent.isOnNavMesh && !dead && onGround)
                {
                    // Switching the agent off and on makes it try to place itself on a NavMesh
                    // again. This is only tried while alive and grounded.
                    navAgent.enabled = false;
                    navAgent.enabled = true;
                }
            }
        }
    }

    public float jumpForce = 1000;
    public float jumpForceForward = 1000;

    protected virtual void TestJumpUp()
    {
        if (obstacleInFace)
        {
            // A jump can't restart mid-air: JumpRoutine clears pathfinding, and TestJumpUp is only
            // reached while pathfinding is on.
            StartCoroutine(JumpRoutine());
        }
    }

    protected override void UpdateFacing()
    {
        if (pathfinding && navAgentActive && navAgent.pathStatus != NavMeshPathStatus.PathInvalid)
        {
            view.transform.forward = Vector3.ProjectOnPlane(vectorToPlayer, Vector3.up);
        }
    }

    protected virtual IEnumerator JumpRoutine()
    {
        // Going through the setter also stops the agent for the whole jump.
        pathfinding = false;
        rb.AddForce(Vector3.up * jumpForce, ForceMode.Impulse);
        float t = 0;
        while (true)
        {
            t += Time.deltaTime;
            // For the first 0.5 s the horizontal velocity is set to forward × jumpForceForward
            // each frame while the vertical velocity is kept. onGround isn't checked in that
            // window, so being grounded at take-off doesn't end the loop.
            if (t < 0.5f)
            {
                Vector3 forward = transform.forward * jumpForceForward;
                rb.velocity = new Vector3(forward.x, rb.velocity.y, forward.z);
            }
            else if (onGround)
            {
                break;
            }
            yield return null;
        }
        // The wizard waits another half second after landing before the agent resumes.
        yield return new WaitForSeconds(0.5f);
        pathfinding = true;
    }
}
