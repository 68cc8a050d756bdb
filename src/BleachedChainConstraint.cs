using UnityEngine;

[ExecuteAlways]
public class BleachedChainConstraint : MonoBehaviour
{
    public Transform pivot;

    void LateUpdate()
    {
        // Reset to world up first so the yaw below is applied to an upright pivot, not stacked
        // onto last frame's rotation.
        pivot.transform.up = Vector3.up;

        // Yaws the pivot to match this object's forward flattened onto the horizontal plane.
        pivot.transform.rotation = Quaternion.FromToRotation(Vector3.forward, Util.ZeroY(transform.forward)) * pivot.transform.rotation;
    }
}
