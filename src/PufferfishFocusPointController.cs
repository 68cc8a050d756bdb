/*
 * Places the focus point between root and torso each LateUpdate: accuracy 0 puts it at the root
 * and 1 at the torso.
 */
using UnityEngine;

public class PufferfishFocusPointController : MonoBehaviour
{
    public Transform focusTF;
    public Transform focusTFTorso;
    public Transform focusTFRoot;
    public float focusTFAccuracy;

    void LateUpdate()
    {
        focusTF.transform.position = Vector3.Lerp(focusTFRoot.position, focusTFTorso.position, focusTFAccuracy);
    }
}
