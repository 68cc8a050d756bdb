/*
 * Draws a line through the given transforms on every update, in edit mode too, and can trigger the
 * grapple point's first drop.
 */
using NaughtyAttributes;
using UnityEngine;

[ExecuteAlways]
public class FishingReel : MonoBehaviour
{
    public LineRenderer lineRenderer;
    public Transform[] pointTFs;
    public GrapplePointEntity grapplePoint;

    void Update()
    {
        if (lineRenderer)
        {
            // Resizes the line to match the transform count before copying each world position.
            lineRenderer.positionCount = pointTFs.Length;
            Vector3[] linePoints = new Vector3[pointTFs.Length];
            for (int i = 0; i < pointTFs.Length; i++)
            {
                linePoints[i] = pointTFs[i].position;
            }
            lineRenderer.SetPositions(linePoints);
        }
    }

    public void DropGrapplePoint()
    {
        grapplePoint.FirstDrop();
    }
}
