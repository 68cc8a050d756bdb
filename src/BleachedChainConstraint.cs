using UnityEngine;

[ExecuteAlways]
public class BleachedChainConstraint : MonoBehaviour
{
    public Transform pivot;

    void LateUpdate()
    {
        // Reset to identity first so the yaw below is applied to an upright, unyawed pivot, not stacked
        // onto last frame's rotation.
        pivot.transform.rotation = Quaternion.identity;

        // Yaws the pivot to match this object's forward flattened onto the horizontal plane.
        pivot.transform.rotation = Quaternion.FromToRotation(Vector3.forward, Util.ZeroY(transform.forward)) * pivot.transform.rotation;
    }
}
