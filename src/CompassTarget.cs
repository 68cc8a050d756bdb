/*
 * Shows a HUD compass icon for this object while it is enabled, and destroys that icon when it is
 * disabled.
 */
using UnityEngine;

public class CompassTarget : MonoBehaviour
{
	public Sprite sprite;
	public float maxDistance;
	private CompassIcon compassIcon;
	private void OnEnable()
	{
		if (!compassIcon)
		{
			compassIcon = GUIManager.instance.HUD.AddCompassIcon(gameObject, sprite, maxDistance);
		}
	}
	private void OnDisable()
	{
		if (compassIcon)
		{
			Destroy(compassIcon.gameObject);
		}
	}
}
