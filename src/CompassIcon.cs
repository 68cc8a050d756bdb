/*
 * Turns a compass marker toward a target on the ground plane, measured against the camera's
 * facing, and hides it when the target is missing, inactive or farther than a positive
 * maxDistanceBeforeHiding.
 */
using UnityEngine;
using UnityEngine.UI;

public class CompassIcon : MonoBehaviour
{
    public Image icon;
    public RectTransform iconTransform;
    public GameObject target;
    public float defaultIconDistance;

    public float maxTargetDistance = 40;

    [HideInInspector]
    public float maxDistanceBeforeHiding;

    bool targetActive => target != null && target.activeInHierarchy;

    void LateUpdate()
    {
        if (targetActive)
        {
            icon.enabled = true;
        }
        else
        {
            icon.enabled = false;
            return;
        }
        var dir = target.transform.position - Player.singlePlayer.transform.position;

        if (maxDistanceBeforeHiding > 0 && dir.magnitude > maxDistanceBeforeHiding)
        {
            icon.enabled = false;
            return;
        }
        icon.transform.up = Vector3.up;

        transform.eulerAngles = new Vector3(0, 0, -Vector3.SignedAngle(CameraController.instance.cam.transform.forward.ZeroY(), dir.ZeroY(), Vector3.up));


        // The icon slides outward with distance, up to defaultIconDistance at maxTargetDistance: a
        // target 20 units away with the default 40 sits halfway.
        float distanceLerp = Mathf.Min(dir.magnitude / maxTargetDistance, 1);

        iconTransform.anchoredPosition = new Vector3(0, (1 * defaultIconDistance) * distanceLerp, 0);
    }
}
