/*
 * Shows a status popup that turns to match the camera's facing each frame and destroys itself
 * three seconds after starting.
 */
using TMPro;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

#pragma warning disable CS1591

#region FIELDS

public class StatusPopup : MonoBehaviour
{
	public  LocalizedText text;

#endregion

#region METHODS

	void Start()
	{
		Destroy( gameObject, 3 );
	}

	private void Update()
	{
		// Copying the camera's forward keeps it parallel to the screen.
		transform.forward = CameraController.instance.cam.transform.forward;
	}

#endregion
}
