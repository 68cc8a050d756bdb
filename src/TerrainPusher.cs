/*
 * Lifts a rigidbody off terrain while its trigger is touching something. FixedUpdate clears the
 * pushing flag and OnTriggerStay sets it, so after each physics step it shows whether contact
 * happened; the coroutine, run on the GameManager, reads it after WaitForFixedUpdate and raises
 * upward velocity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;
#pragma warning disable
public class TerrainPusher : MonoBehaviour {
    public float pushVelocity;
    public float pusherRadius;
    bool pushing;
    public bool debug;
    [SerializeField, ReadOnly, Required]
    private Rigidbody rb;

    [Button("Assign Rigidbody")]
    void AssignRB() {
        rb = GetComponentInParent<Rigidbody>();
    }
    void Awake() {
        GameManager.instance.StartCoroutine(TryPushRoutine());
    }

    void FixedUpdate() {
        pushing = false;
    }

    void OnTriggerStay(Collider coll) {
        pushing = true;
    }

    RaycastHit hitInfo;
    bool destroyed;
    void OnDestroy() {
        destroyed = true;
    }
    /// <summary>
    /// Ends once OnDestroy has set destroyed, since the GameManager hosts this coroutine rather
    /// than this object.
    /// </summary>
    IEnumerator TryPushRoutine() {
        while (true) {
            yield return new WaitForFixedUpdate();
            if (destroyed) {
                yield break;
            }
            if (this && gameObject.activeInHierarchy) {
                if (pushing) {
                    if (Physics.Raycast(transform.position, -Vector3.up, out hitInfo, pusherRadius, GlobalSettings.settings.groundLayers, QueryTriggerInteraction.Ignore)) {
                        // Push grows as the ground gets closer: with pushVelocity 10 and radius 2,
                        // ground at 0.5 gives 10 * (1 - 0.25) = 7.5.
                        float dist = pushVelocity * (1 - hitInfo.distance / pusherRadius);
                        // Only raises vertical speed and never slows an object already rising
                        // faster.
                        if (rb.velocity.y < dist) {
                            rb.velocity = new Vector3(rb.velocity.x, dist, rb.velocity.z);
                        }
                    }
                }
            }
        }
    }
}
