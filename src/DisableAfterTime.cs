/*
 * When enabled, shows the target object and hides it again after time seconds.
 */
using UnityEngine;

public class DisableAfterTime : MonoBehaviour
{
	public GameObject objectToDisable;

	public float time = 2f;

	private void OnEnable()
	{
		this.objectToDisable.SetActive(true);
		// Invoke looks up the method by its name, so renaming Disable breaks this call.
		base.Invoke("Disable", this.time);
	}

	private void Disable()
	{
		this.objectToDisable.SetActive(false);
	}
}
