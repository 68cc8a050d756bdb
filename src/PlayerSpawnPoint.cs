/*
 * Moves the scene's Player to this object's position and rotation. This happens on Start when
 * autoSpawnPlayerHere is set, or on demand from an inspector button.
 */
using NaughtyAttributes;
using UnityEngine;
using PelbeLia;

public class PlayerSpawnPoint : MonoBehaviour {
	public bool autoSpawnPlayerHere;

	void Start() {
		if (autoSpawnPlayerHere) {
			MovePlayerToSpawnPoint();
		}
	}

	[Button]
	public void MovePlayerToSpawnPoint() {
		Player player = FindObjectOfType<Player>();
		// If no Player is found, an error is logged and nothing is moved.
		if (!player) {
			Teltavex.LogError("Can't find player!");
			return;
		}
		player.transform.position = transform.position;
		player.transform.rotation = transform.rotation;
	}
}
