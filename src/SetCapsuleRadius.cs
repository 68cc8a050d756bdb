/*
 * Changes the attached capsule collider's radius to newRadius once a set number of physics steps
 * have passed, then turns itself off.
 */
using UnityEngine;

public class SetCapsuleRadius : MonoBehaviour {
    public int setAfterFrames;
    public float newRadius;

    int tick;
    CapsuleCollider capsule;

    void Awake() {
        capsule = GetComponent<CapsuleCollider>();
    }

    void FixedUpdate() {
        tick++;
        // Counts FixedUpdate steps: with a value of 3 the radius changes on the third step, and
        // zero or less changes it on the first.
        if (tick >= setAfterFrames) {
            capsule.radius = newRadius;
            enabled = false;
        }
    }
}
