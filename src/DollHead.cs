/*
 * Every frame, in edit mode too, turns the eyelid to face this object's up direction after a 90°
 * turn about its right axis, with world up kept as up.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DollHead : MonoBehaviour
{
	public Transform eyelid;

	private void Update()
	{
		this.eyelid.transform.rotation = Quaternion.LookRotation(Quaternion.AngleAxis(90f, base.transform.right) * Vector3.up, Vector3.up);
	}
}
