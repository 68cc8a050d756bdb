/*
 * A Wizard that walks straight at the player on the ground, turning toward them at a capped rate.
 * On each movement update it pushes forward and checks for an attack. A jump coroutine handles
 * obstacles in front of it.
 */
using System.Collections;
using System.Collections.Generic;
using Dreamteck.Splines;
using UnityEngine;

public class GroundedWizard : Wizard {

    public float jumpForce = 1000;
    public float jumpForceForward = 1000;
    public float moveForce = 100;

    protected override void Start() {
        base.Start();
    }

    protected override bool pathfinding {
        get {
            return _pathfinding;
        }
        set {
            _pathfinding = value;
        }
    }

    protected override void UpdateNavigation() {
        
    }

    protected override void UpdateMovement() {
        // The look vector is a flat direction toward the player, and the facing turns toward it
        // at lookRate.
        lookVector = vectorToPlayer.ZeroY();
        transform.forward = Vector3.RotateTowards(transform.forward, lookVector, lookRate * Mathf.Deg2Rad * Time.fixedDeltaTime, 0);
        rb.AddForce(transform.forward.normalized * moveForce);
        TestAttack();
    }

    protected virtual void TestJumpUp() {
        if (obstacleInFace) {
            StartCoroutine(JumpRoutine());
        }
    }

    protected override void UpdateFacing() {
        // Only while pathfinding, so the facing is left alone during a jump.
        if (pathfinding) {
            transform.forward = Vector3.ProjectOnPlane(vectorToPlayer, Vector3.up);
        }
    }

    /// <summary>
    /// Pauses pathfinding and kicks upward. For the first half second it forces the horizontal
    /// velocity to forward times jumpForceForward while keeping the vertical part. After that it
    /// waits for onGround, then another 0.5 s, before pathfinding resumes.
    /// </summary>
    protected virtual IEnumerator JumpRoutine() {
        pathfinding = false;
        rb.AddForce(Vector3.up * jumpForce, ForceMode.Impulse);
        float jumpTime = 0;
        while (true) {
            jumpTime += Time.deltaTime;
            if (jumpTime < 0.5f) {
                var velo = transform.forward * jumpForceForward;
                rb.velocity = new Vector3(velo.x, rb.velocity.y, velo.z);
            } else if (onGround) {
                break;
            }
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);
        pathfinding = true;
    }
}
