/*
 * Moves two followers toward this object each frame, one by Vector3.Lerp and one by
 * Util.FollowLerp, for side-by-side comparison.
 */
using UnityEngine;

public class LerpTest : MonoBehaviour
{
    public Transform lerpObjectOld;
    public Transform lerpObjectNew;
    public float oldSpeed = 5;
    public float newSpeed = 5;

    void Update()
    {
        lerpObjectOld.transform.position = Vector3.Lerp(lerpObjectOld.transform.position, transform.position, Time.deltaTime * oldSpeed);
        lerpObjectNew.transform.position = Util.FollowLerp(lerpObjectNew.transform.position, transform.position, newSpeed);
    }
}
