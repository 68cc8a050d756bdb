/*
 * Records a trail of a tracked transform's positions for gizmo drawing. Each Update while
 * tracking, once the transform is more than trackingDistance from the last recorded position, the
 * new position and the displacement since then are appended, and the oldest pair is dropped when
 * maxTrackPoints is reached. The two lists stay index-aligned, which the gizmo pass relies on.
 */
using System.Collections.Generic;
using UnityEngine;

public class MotionTrack : MonoBehaviour
{
    public Transform trackedTransform;
    public bool showTrackPoints = true;
    public bool showTrackVectors = true;
    public float trackVectorDistMult = 1;
    public Color gizmoColor = Color.yellow;
    public bool isTracking = true;
    public float trackPointSize = 0.1f;
    public float trackingDistance = 0.1f;
    public int maxTrackPoints = 40;
    List<Vector3> trackPoints = new List<Vector3>();
    List<Vector3> trackVectors = new List<Vector3>();

    Vector3 currentPos;
    Vector3 lastPos;

    void Start()
    {
        // Seeding lastPos here makes the first point wait for real movement instead of recording
        // the whole offset from the origin.
        currentPos = trackedTransform.position;
        lastPos = currentPos;
    }

    void Update()
    {
        currentPos = trackedTransform.position;
        if(isTracking)
        {
            if(Vector3.Distance(currentPos, lastPos) > trackingDistance)
            {
                Vector3 diff = currentPos - lastPos;
                addTrackPoint(currentPos, diff);
                lastPos = currentPos;
            }
        }
    }

    public void clearTrackPoints()
    {
        trackPoints.Clear();
        trackVectors.Clear();
    }

    public void addTrackPoint(Vector3 point, Vector3 velocity)
    {
        if(trackPoints.Count >= maxTrackPoints)
        {
            trackPoints.RemoveAt(0);
            trackVectors.RemoveAt(0);
        }
        trackPoints.Add(point);
        trackVectors.Add(velocity);
    }

    void OnDrawGizmos()
    {
        if(showTrackPoints)
        {
            for(int i = 0; i < trackPoints.Count; i++)
            {
                Gizmos.color = gizmoColor;
                Gizmos.DrawSphere(trackPoints[i], trackPointSize);
            }   
        }
        if(showTrackVectors)
        {
            for(int i = 0; i < trackVectors.Count; i++)
            {
                Gizmos.color = gizmoColor;
                // Line length scales with the squared displacement: a 0.2 step with multiplier 1
                // gives a 0.04-long line along the step.
                Gizmos.DrawLine(trackPoints[i], trackPoints[i] + (trackVectors[i] * trackVectors[i].magnitude) * trackVectorDistMult);
            }
        }
    }
}
