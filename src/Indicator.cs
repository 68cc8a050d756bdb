/*
 * Places a bobbing screen-space marker over an interactable entity. The marker hides when the
 * entity is missing, dead, inactive, or neither interactable nor destroyable. Otherwise it shows
 * only within 50 units of the camera, in front of it, with no environment geometry between entity
 * and player. Each time it reappears it scales up through the GUI manager.
 */
using UnityEngine;

public class Indicator : MonoBehaviour
{
    public RectTransform rect;
    [NaughtyAttributes.ReadOnly]
    public bool visible;
    [NaughtyAttributes.ReadOnly]
    public InteractableEntity entity;
    float cullDistance = 50;
    float time;
    public void UpdateVisibility()
    {
        // Drives the cosine bob; at rate 2 one full bob takes about 3.1 seconds.
        time += Time.deltaTime * 2;
        if (entity == null || entity.dead || !entity.isActiveAndEnabled || (!entity.interactable && !entity.destroyable))
        { 
            if (gameObject.activeSelf)
                gameObject.SetActive(false);
            visible = false;
            return;
        }
        var dist = Vector3.Distance(entity.cachedSelfTransform.position, CameraController.instance.cam.transform.position);
        var newPosition = Vector3.zero;
        bool viableDist = dist < cullDistance;
        if (viableDist)
        {
            newPosition = CameraController.instance.cam.WorldToScreenPoint(entity.view.GetCachedCenterTop()) + Vector3.up * Mathf.Cos(time) * 10f;
            // Negative z means the point lies behind the camera, so its screen position is
            // meaningless.
            if (newPosition.z < 0)
                viableDist = false;
        }
        // Only an already visible marker is moved, so one turning visible now gets positioned on
        // the next call.
        if (visible)
        {
            rect.position = newPosition;
            if (!viableDist || Physics.Linecast(entity.GetCenter(), Player.singlePlayer.GetCenter(), GlobalSettings.settings.environmentLayers))
            {
                visible = false;
            }
        }
        else
        {
            if (viableDist && !Physics.Linecast(entity.GetCenter(), Player.singlePlayer.GetCenter(), GlobalSettings.settings.environmentLayers))
            {
                visible = true;
            }
        }
        if (!gameObject.activeSelf && visible)
        {
            GUIManager.instance.StartCoroutine(GUIManager.instance.ApplyScaleCurve(transform, GUIManager.instance.scaleUpCurve, 1));
            // Restarts the bob at its top, since cos(0) = 1 gives 10 pixels up.
            time = 0;
        }
        if (gameObject.activeSelf != visible)
        {
            gameObject.SetActive(visible);
        }
    }
}
