using UnityEngine;

/// <summary>
/// Marks a wall as climbable whatever its tag; canBeGrappled decides whether the grapple may
/// target it.
/// </summary>
public class ClimbingWallBehavior : MonoBehaviour
{
    public bool canBeGrappled = true;

    public static ClimbingWallBehavior GetBehavior(GameObject g)
    {
        return g.GetComponent<ClimbingWallBehavior>();
    }
}
