/*
 * Each physics step pushes the rigidbody downhill along the ground found by a downward raycast,
 * scaled by additionalRollForce.
 */
using UnityEngine;

public class RaceSnail : MonoBehaviour
{
    public Rigidbody rb;
    public Animator anim;
    public float additionalRollForce = 10f;
    public float startingForce = 1000f;

    private RaycastHit hitInfo;
    private Vector3 groundDir;

    private void FixedUpdate()
    {
        Physics.Raycast(transform.position + Vector3.up * 2f, -Vector3.up, out hitInfo, 4f, GlobalSettings.settings.groundLayers.value, QueryTriggerInteraction.Ignore);
        if (hitInfo.collider)
        {
            // On flat ground both cross products are zero, so no force is applied. On a slope,
            // groundDir points downhill with a length equal to the sine of the slope angle, so a
            // 30 degree slope gives half the force.
            Vector3 forward = Vector3.Cross(hitInfo.normal, Vector3.down);
            groundDir = Vector3.Cross(forward, hitInfo.normal);
            rb.AddForce(groundDir * additionalRollForce);
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawLine(transform.position, transform.position + groundDir * 5f);
    }
}
