/*
 * Makes this object follow the target's position and rotation smoothly.
 */
using UnityEngine;

public class SardineCameraScript : MonoBehaviour
{
    public GameObject target;
    public float turnSpeed = 0.2f;

    private void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime is the fixed step; at 0.02 this closes 2% of the gap
        // in position and 0.4% in rotation each step.
        transform.position = Vector3.Lerp(transform.position, target.transform.position, Time.deltaTime);
        transform.rotation = Quaternion.Lerp(transform.rotation, target.transform.rotation, Time.deltaTime * turnSpeed);
    }
}
