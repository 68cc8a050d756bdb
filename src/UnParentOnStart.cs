/*
 * Detaches the object to the scene root at Start while keeping its world pose. On the third Update
 * it locks and activates any assigned position and rotation constraints.
 */
using UnityEngine;
using UnityEngine.Animations;

public class UnParentOnStart : MonoBehaviour
{
    public RotationConstraint rotationConstraint;
    public PositionConstraint positionConstraint;

    void Start()
    {
        transform.SetParent(null, true);
    }

    int tick;
    private void Update()
    {
        // tick stops at 3, so the constraints are set up only once.
        if (tick < 3)
        {
            tick++;
            if (tick == 3)
            {
                if (positionConstraint) { positionConstraint.locked = true; positionConstraint.constraintActive = true;}
                if (rotationConstraint) {rotationConstraint.locked = true; rotationConstraint.constraintActive = true; }
            }
        }
    }
}
