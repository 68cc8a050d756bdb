/*
 * Every late frame, turns this object so its forward points against the camera's forward; if
 * undulate is set, it also bobs along local up on a sine wave between -undulateHeight and
 * +undulateHeight, overwriting its local position.
 */
using UnityEngine;

public class AlwaysFaceCamera : MonoBehaviour {

	public bool undulate;

	public float undulateSpeed = 1;
	public float undulateHeight = 1;
	
	void LateUpdate () {
		transform.forward = -CameraController.instance.cam.transform.forward;

		if (undulate) {
			transform.localPosition = Vector3.up * Mathf.Sin(Time.time * undulateSpeed) * undulateHeight;
		}
	}
}
