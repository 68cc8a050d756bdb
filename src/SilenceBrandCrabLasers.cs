/*
 * In LateUpdate, while sbc's left laser line is enabled, this points both laser lines from sbc's
 * eyes to spots half a unit either side of beamAimTransform, along this object's right axis.
 */
using UnityEngine;

public class SilenceBrandCrabLasers : MonoBehaviour
{
    public SilenceBrandCrab sbc;

    void LateUpdate()
    {
        DrawLines();
    }

    private void DrawLines()
    {
        if (sbc.leftLaserLineRenderer.enabled)
        {
            Vector3[] leftPositions = new Vector3[2];
            Vector3[] rightPositions = new Vector3[2];

            leftPositions[0] = sbc.leftEye.transform.position;
            leftPositions[1] = sbc.beamAimTransform.position - transform.right*0.5f;

            rightPositions[0] = sbc.rightEye.transform.position;
            rightPositions[1] = sbc.beamAimTransform.position + transform.right*0.5f;

            sbc.leftLaserLineRenderer.SetPositions(leftPositions);
            sbc.rightLaserLineRenderer.SetPositions(rightPositions);
        }
    }
}
