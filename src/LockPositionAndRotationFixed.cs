using UnityEngine;

public class LockPositionAndRotationFixed : MonoBehaviour
{
    /// <summary>
    /// Not read by FixedUpdate.
    /// </summary>
    public bool locked = true;

    /// <summary>Position to lock to (world-space).</summary>
    public Vector3 lockedPosition;

    /// <summary>Rotation to lock to (world-space).</summary>
    public Quaternion lockedRotation;

    /// <summary>
    /// Instantly copies the locked position and rotation onto the transform.
    /// </summary>
    public void FixedUpdate()
    {
        // Writes run every physics step whatever the value of locked, so this field has no effect
        // here.
        transform.position = lockedPosition;
        transform.rotation = lockedRotation;
    }
}
