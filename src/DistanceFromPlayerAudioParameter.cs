/*
 * Each frame, sets a named FMOD parameter on the emitter to the player's distance, mapped onto 0
 * to 1 across distanceRange.
 */
using FMODUnity;
using UnityEngine;

public class DistanceFromPlayerAudioParameter : MonoBehaviour
{
	public StudioEventEmitter emitter;

	public string paramName;

	public bool yDistanceOnly;

	public Vector2 distanceRange = new Vector2(10f, 30f);

	private void Update()
	{
		if (this.yDistanceOnly)
		{
			// InverseLerp clamps its result. With the range (10, 30), a gap of 20 gives 0.5, under
			// 10 gives 0 and over 30 gives 1.
			this.emitter.SetParameter(this.paramName, Mathf.InverseLerp(this.distanceRange.x, this.distanceRange.y, Mathf.Abs(Player.singlePlayer.transform.position.y - base.transform.position.y)), false);
			return;
		}
		this.emitter.SetParameter(this.paramName, Mathf.InverseLerp(this.distanceRange.x, this.distanceRange.y, Vector3.Distance(Player.singlePlayer.transform.position, base.transform.position)), false);
	}
}
