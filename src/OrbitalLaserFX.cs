/*
 * Each frame, casts 100 units down onto ground layers and moves the trail effect to the hit; on a
 * miss it stays put.
 */
using UnityEngine;

public class OrbitalLaserFX : MonoBehaviour
{
    public GameObject trailFX;

    private RaycastHit hitInfo;

    void Update()
    {
        if (Physics.Raycast(transform.position, Vector3.down, out hitInfo, 100f, GlobalSettings.settings.groundLayers.value))
        {
            trailFX.transform.position = hitInfo.point;
        }
    }
}
