/*
 * Destroys its own GameObject timeToDestroy seconds after Awake by scheduling the private Destroy
 * method through its string name.
 */
using UnityEngine;

public class DestroyAfterTime : MonoBehaviour {
	public float timeToDestroy;

	void Awake() {
		Invoke("Destroy", timeToDestroy);
	}

	void Destroy() {
		Destroy(gameObject);
	}
}
