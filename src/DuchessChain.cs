/*
 * Draws a sagging chain between two transforms with a LineRenderer, in play mode and in the
 * editor. In play mode the endpoints are sampled only in the LateUpdate after a FixedUpdate, so
 * they follow physics steps; in the editor they are sampled every frame.
 */
using NaughtyAttributes;
using UnityEngine;

[ExecuteInEditMode]
public class DuchessChain : MonoBehaviour
{
    public LineRenderer lr;
    public int points = 10;
    public Transform startPoint, endPoint;
    public Transform floorTransform;
    public float fullBendDistance = 5f;
    bool fixedUpdatePassed;
    private Vector3 startPointPos;
    private Vector3 endPointPos;
    private Vector3 endPointUp;


    void FixedUpdate()
    {
        // Marks that a physics step ran, so the next LateUpdate samples the endpoints again.
        fixedUpdatePassed = true;
    }

    void LateUpdate()
    {
        if (fixedUpdatePassed || !Application.isPlaying)
        {
            startPointPos = startPoint.position;
            endPointPos = endPoint.position;
            endPointUp = endPoint.up;
            fixedUpdatePassed = false;
        }
        Vector3[] vs = new Vector3[points];
        for (int i = 0; i < vs.Length; i++)
        {
            vs[i] = Vector3.Lerp(startPointPos, endPointPos, (float)i / (float)(vs.Length - 1));
            // The sine is 0 at both ends and near 1 mid-chain; with 10 points, i = 4 gives
            // sin(4π/9) ≈ 0.98.
            float sinup = Mathf.Sin(i * Mathf.PI / (vs.Length - 1));
            // The sag follows the end point's negative up axis, scaled by fullBendDistance.
            vs[i] += -endPointUp * fullBendDistance * sinup;
            if (floorTransform)
            {
                // Keeps every point at least 0.2 units above the floor transform.
                vs[i].y = Mathf.Max(vs[i].y, floorTransform.position.y + 0.2f);
            }
        }
        lr.positionCount = points;
        lr.SetPositions(vs);
    }
}
