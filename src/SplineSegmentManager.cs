/*
 * Edit-mode component holding a spline and a maximum segment length, limited to 1 to 500 in the
 * inspector.
 */
using Dreamteck.Splines;
using NaughtyAttributes;
using UnityEngine;

[ExecuteInEditMode]
public class SplineSegmentManager : MonoBehaviour
{
    public SplineComputer splineComputer;

    [Range(1f, 500f)]
    public float maxSegmentLength = 50f;
}
