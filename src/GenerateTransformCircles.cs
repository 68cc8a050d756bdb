using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;

public class GenerateTransformCircles : MonoBehaviour
{
    List<Vector3> spots = new List<Vector3>();
    public int nodeCount;
    public float radius;

    /// <summary>
    /// Editor button: adds nodeCount empty children spaced evenly on a horizontal circle around
    /// this object.
    /// </summary>
    [Button("Generate")]
    void Generate()
    {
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
        // E.g. 4 nodes give 90 degree steps; nodeCount 0 yields no nodes.
        float interval = 360.0f / nodeCount;

        for (int i = 0; i < nodeCount; i++)
        {
            // Rotates this transform itself to get each direction, so its Y rotation is left at
            // the last step.
            transform.eulerAngles = new Vector3(0, interval * i, 0);
            Vector3 newSpot = transform.position + (transform.forward * radius);
            spots.Add(newSpot);
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        // Recomputed every gizmo draw so edits to count or radius show at once.
        CalculateSpots();
        foreach (Vector3 p in spots)
        {
            Gizmos.DrawSphere(p, 1);
            Gizmos.DrawLine(transform.position, p);
        }
    }
}
