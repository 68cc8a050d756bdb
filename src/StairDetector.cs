/*
 * Detects a step ahead using three casts against the ground layers. A low forward ray must hit a
 * near-vertical face, a forward line at the maximum step height must be clear, and a downward ray
 * from that line's end must land on a surface within 40 degrees of flat. Looser height and angle
 * limits apply when the low hit's collider has a StairsBehavior. A success records the physics
 * time in lastOnStairs. The gizmo method draws each cast green or red, and in edit mode it runs
 * the test itself so the drawing follows the current settings.
 */
using UnityEngine;
using NaughtyAttributes;

public class StairDetector : MonoBehaviour {
    public float minStairHeight;
    public float maxStairHeight;
    public float maxStairHeightGenerous;
    public float maxStairDistance;
    public float maxStairVerticalAngle;
    public float maxStairVerticalAngleGenerous;
    public float raiseRate;
    public bool previewGenerous;

    /// <summary>
    /// Time.fixedTime of the last successful test. It is never cleared on failure.
    /// </summary>
    [HideInInspector] public float lastOnStairs;

    Vector3 forwardCastHighOrigin, forwardCastHighEnd, forwardCastLowOrigin;
    RaycastHit downCastHit, forwardCastHitLow;
    /// <summary>
    /// Results of the latest test, kept between calls so OnDrawGizmosSelected can draw them.
    /// </summary>
    bool forwardHitLow, forwardHitHigh, downHit, downHitValid, forwardHitLowValid, stairsValid;

    private void OnDrawGizmosSelected() {
        if (!Application.isPlaying) {
            TestStair();
        }
        Gizmos.color = forwardHitHigh ? Color.red : Color.green;
        Gizmos.DrawLine(forwardCastHighOrigin, forwardCastHighEnd);
        if (forwardHitLow) {
            Gizmos.color = forwardHitLowValid ? Color.green : Color.red;
            Gizmos.DrawLine(forwardCastLowOrigin, forwardCastHitLow.point);
            if (forwardHitLowValid) {
                if (!forwardHitHigh) {
                    if (downHit) {
                        Gizmos.color = downHitValid ? Color.green : Color.red;
                        Gizmos.DrawLine(forwardCastHighEnd, downCastHit.point);
                    } else {
                        Gizmos.color = Color.red;
                        Gizmos.DrawLine(forwardCastHighEnd, forwardCastHighEnd + Vector3.down * maxStairHeight);
                    }
                }
            }
        } else {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(forwardCastLowOrigin, forwardCastLowOrigin + transform.forward * maxStairDistance);
        }
    }

    public bool TestStair() {
        if (!gameObject.activeInHierarchy) {
            return false;
        }
        forwardCastLowOrigin = transform.position + Vector3.up * minStairHeight;
        forwardHitLow = Physics.Raycast(forwardCastLowOrigin, transform.forward, out forwardCastHitLow, maxStairDistance, GlobalSettings.settings.groundLayers, QueryTriggerInteraction.Ignore);

        stairsValid = false;
        if (forwardHitLow) {
            bool stairsAreGenerous = StairsBehavior.GetBehavior(forwardCastHitLow.collider) != null;
            // In edit mode there is no live stair behaviour lookup to rely on, so previewGenerous
            // decides which limits are drawn.
            if (!Application.isPlaying) {
                stairsAreGenerous = previewGenerous;
            }
            float trueMaxHeight = stairsAreGenerous ? maxStairHeightGenerous : maxStairHeight;
            forwardCastHighOrigin = transform.position + Vector3.up * trueMaxHeight;
            forwardCastHighEnd = forwardCastHighOrigin + transform.forward * maxStairDistance;
            float normalAngle = Vector3.Angle(forwardCastHitLow.normal, transform.up);
            float trueMaxStairVerticalAngle = stairsAreGenerous ? maxStairVerticalAngleGenerous : maxStairVerticalAngle;
            // Valid when the face overhangs (normal pointing down) or is within the angle limit of
            // vertical. A normal 80 degrees from up gives |80 - 90| = 10, which passes with a
            // limit of 10 or more.
            forwardHitLowValid = forwardCastHitLow.normal.y < 0 || Mathf.Abs(normalAngle - 90) <= trueMaxStairVerticalAngle;
            if (forwardHitLowValid) {
                forwardHitHigh = Physics.Linecast(forwardCastHighOrigin, forwardCastHighEnd, GlobalSettings.settings.groundLayers);
                if (!forwardHitHigh) {
                    // The ray length equals the step height, so it reaches down to the detector's
                    // own height and no further.
                    downHit = Physics.Raycast(forwardCastHighEnd, Vector3.down, out downCastHit, trueMaxHeight, GlobalSettings.settings.groundLayers, QueryTriggerInteraction.Ignore);
                    if (downHit) {
                        // The landing surface must be under 40 degrees from flat for the step to
                        // count.
                        downHitValid = Vector3.Angle(downCastHit.normal, Vector3.up) < 40;
                        stairsValid = downHitValid;
                    }
                }
            }
        }

        if (stairsValid) {
            lastOnStairs = Time.fixedTime;
        }
        return stairsValid;
    }
}
