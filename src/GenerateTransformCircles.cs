/*
 * An inspector button creates nodeCount child GameObjects, evenly spaced on a horizontal circle of
 * the given radius around this transform. The selected-object gizmos preview the same spots.
 */
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;

public class GenerateTransformCircles : MonoBehaviour
{
    List<Vector3> spots = new List<Vector3>();
    public int nodeCount;
    public float radius;

    [Button("Generate")]
    void Generate()
    {
        // Each press adds new children and leaves earlier ones in place.
        CalculateSpots();

        foreach(var v in spots)
        {
            GameObject node = new GameObject("Node");
            node.transform.SetParent(transform);
            node.transform.position = v;
        }

    }

    void CalculateSpots()
    {
        spots.Clear();
        // With nodeCount 4 the interval is 90, giving points forward, right, back and left of the
        // centre; with 0 the loop never runs.
        float interval = 360.0f / nodeCount;

        for (int i = 0; i < nodeCount; i++)
        {
            // Builds each direction from a Y rotation, leaving this transform's own rotation as it
            // was.
            Vector3 newSpot = transform.position + (Quaternion.Euler(0, interval * i, 0) * Vector3.forward * radius);
            spots.Add(newSpot);
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        // Recomputed on every gizmo draw, so the preview follows edits to nodeCount, radius and
        // position.
        CalculateSpots();
        foreach (Vector3 p in spots)
        {
            Gizmos.DrawSphere(p, 1);
            Gizmos.DrawLine(transform.position, p);
        }
    }
}
