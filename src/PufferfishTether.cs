/*
 * Each LateUpdate, draws the pufferfish's tether in this object's local space, either as a sagging
 * curve of chainCount segments or as a straight two-point line.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class PufferfishTether : MonoBehaviour
{

    public Pufferfish pufferfish;
    public LineRenderer tether;
    Vector3 tetherStartPos;
    public Vector3 tetherEndOffset;

    public int chainCount = 10;
    // Start is called before the first frame update
    void Start()
    {
        tether.positionCount = chainCount + 1;
    }

    protected void LateUpdate()
    {
        Vector3 tetherEndPos = pufferfish.tetherEnd.position + tetherEndOffset;
        tetherStartPos = pufferfish.tetherStart.position;
        List<Vector3> positions = new List<Vector3>();

        // saggyness is the segment count: 1 for a straight line, and chainCount when the curve is
        // drawn.
        int saggyness = 1;

        if (pufferfish.teltavex)
        {
            saggyness = chainCount;
            for (int i = 0;i <= saggyness; i++) {
                // The sag peaks mid-line at 0.25 × (10 − distance) and vanishes at 10 units or
                // more, so ends 6 apart dip 1 unit at the middle.
                Vector3 pos = Vector3.Lerp(tetherStartPos, tetherEndPos, (float) i/ (float) saggyness) - Vector3.up * Mathf.Sin(Mathf.PI * i / saggyness) * 0.25f * Mathf.Max(0, 10 - Vector3.Distance(tetherStartPos, tetherEndPos));

                // In both branches, inserting at the front leaves the list ordered from the end
                // point to the start point.
                positions.Insert(0, transform.InverseTransformPoint(pos));
            }
        }
        else
        {
            positions.Insert(0, transform.InverseTransformPoint(tetherStartPos));
            positions.Insert(0, transform.InverseTransformPoint(tetherEndPos));
        }

        // Must match the list size: chainCount+1 when teltavex, 2 otherwise.
        tether.positionCount = saggyness + 1;
        tether.SetPositions(positions.ToArray());
    }
}
