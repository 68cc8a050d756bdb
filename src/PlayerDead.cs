/*
 * Tracks a "visually grounded" state from ground distance and time since the player was last sent
 * flying. It calls LandOnGround on each change into that state, drives the animator's Grounded
 * bool, and points the pivot along velocity while spinning.
 */
using UnityEngine;

public class PlayerDead : MonoBehaviour {
    public bool visuallyGrounded => p.groundDetector.groundDistance < 1 && Time.time - p.lastSentFlyingTime > 0.3f;

    Player p;
    bool wasOnGround;

    void Start() {
        p = GetComponent<Player>();
    }

    void Update() {
        if (visuallyGrounded != wasOnGround) {
            if (visuallyGrounded) {
                p.LandOnGround();
            }
        }
        wasOnGround = visuallyGrounded;
        if (p.anim) p.anim.SetBool("Grounded", visuallyGrounded);

        if (p.spinning) p.pivotTransform.transform.up = p.rb.velocity;
    }
}
