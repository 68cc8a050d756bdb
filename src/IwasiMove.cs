/*
 * Each frame, steers a Rigidbody toward a target by adding torque around Y toward the target's
 * side, and forces a constant forward velocity.
 */
using UnityEngine;

public class IwasiMove : MonoBehaviour
{
    public Transform target;
    public float speed = 1.5f;
    public float rotateSpeed = 1f;
    private Vector3 targetRelPos;

    private void Update()
    {
        targetRelPos = target.position - transform.position;
        Rigidbody rb = GetComponent<Rigidbody>();
        // The sign of this dot picks the turn direction; exactly zero, with the target dead ahead
        // or behind, adds no torque.
        float rightDot = Vector3.Dot(targetRelPos, transform.right);
        if (rightDot < 0f)
        {
            rb.AddTorque(-Vector3.up * rotateSpeed);
        }
        else if (rightDot > 0f)
        {
            rb.AddTorque(Vector3.up * rotateSpeed);
        }

        rb.velocity = transform.forward * speed;
    }
}
