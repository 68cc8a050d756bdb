/*
 * Aims a bowman's laser at its target. Activate snaps the aim direction straight at the target's
 * center. LateUpdate then eases that direction toward the target and the pointer's up axis toward
 * the direction, mirrors laserFollow's active state onto the laser, and, while the laser shows,
 * raycasts against environment and player layers to set the line's two endpoints.
 */
using UnityEngine;

public class BowmanLaserPointer : MonoBehaviour
{

    public Transform laserPointer;

    public GameObject laser;
    public GameObject laserFollow;
    public Enemy bowman;

    public LineRenderer lineRenderer;
    private RaycastHit hitInfo;
    private Vector3[] positions = new Vector3[2];

    private Vector3 dir;

    public AnimationCurve curveX;
    public AnimationCurve curveY;
    public float offsetAmplitude;
    public float offsetFrequency;

    public void Activate()
    {
        if (bowman.teltavexTarget)
        {
            dir = (bowman.teltavexTarget.GetCenter() - laserPointer.position).normalized;
        }
    }

    void LateUpdate()
    {
        laser.SetActive(laserFollow.activeSelf);

        if (bowman.teltavexTarget)
        {
            // Two-stage smoothing: dir follows the target at rate 8 and the pointer follows dir at
            // rate 3, so the visible pointer lags the beam.
            dir = Vector3.Lerp(dir, (bowman.teltavexTarget.GetCenter() - laserPointer.position).normalized, Time.deltaTime * 8);
            laserPointer.up = Vector3.Lerp(laserPointer.up, dir, Time.deltaTime * 3);

            if (laser.activeSelf)
            {
                Physics.Raycast(laser.transform.position, dir, out hitInfo, 1000, GlobalSettings.settings.environmentLayers | GlobalSettings.settings.playerLayer);

                positions[0] = laser.transform.position;
                positions[1] = hitInfo.point;

                lineRenderer.SetPositions(positions);
            }

        }

    }
}
