/*
 * Plays a looping audio event on this object and, each physics step, sets a parameter from its
 * speed, taken from the Rigidbody or from the change in position. velocityRange maps the speed to
 * 0–1: with a range of 0 to 10, a speed of 5 gives 0.5 and 15 gives 1.
 */
using UnityEngine;
using NaughtyAttributes;

[RequireComponent(typeof(Rigidbody))]
public class VelocityParametizedAudioLoop : MonoBehaviour
{
	public string audioLoopString = "Enemy/Cuttlefish/Cuttle_Idle_Loop";
	public string velocityParam = "Velocity";
	public bool useRigidbodyVelocity = true;
	public bool playAutomatically = true;
	public Vector2 velocityRange;
	Rigidbody rb;
	FMOD.Studio.EventInstance audioLoopInstance;
	bool playing;
	Vector3 prevPosition;
	Vector3 velocity;
	[ReadOnly] public float velocityMagnitude;
	public bool enabledInCutscenes;

	void OnEnable()
	{
		if (useRigidbodyVelocity)
			rb = GetComponent<Rigidbody>();

		// Automatic loops start on enable and stop on disable; otherwise other code must call
		// StartLoop and StopLoop.
		if (playAutomatically)
			StartLoop();

		prevPosition = transform.position;
	}

	void OnDisable()
	{
		if (playAutomatically)
			StopLoop();
	}

	public void StartLoop()
	{
		audioLoopInstance = AudioManager.StartLoop(audioLoopString, transform);
		audioLoopInstance.setParameterByName(velocityParam, 0f);
		playing = true;
	}

	public void StopLoop()
	{
		// Stops the loop by event path and transform, not through the stored instance.
		AudioManager.StopLoop(audioLoopString, transform);
		playing = false;
	}

	void FixedUpdate()
	{
		Vector3 newVelocity = Vector3.zero;
		// Outside gameplay (while loading, during a cutscene, or with no camera controller) speed
		// counts as 0, unless enabledInCutscenes is set.
		if ((!GUIManager.instance.IsLoading() && CameraController.instance && !CameraController.instance.inCutscene) || enabledInCutscenes)
		{
			if (useRigidbodyVelocity)
			{
				newVelocity = rb.velocity;
			}
			else
			{
				newVelocity = Vector3.zero;
				if (Time.deltaTime > 0)
					newVelocity = (transform.position - prevPosition) / Time.fixedDeltaTime;
				prevPosition = transform.position;
			}

			if (playing)
			{
				velocityMagnitude = newVelocity.magnitude;
				audioLoopInstance.setParameterByName(velocityParam, Mathf.InverseLerp(velocityRange.x, velocityRange.y, velocityMagnitude));
			}
		}

		else
		{
			velocityMagnitude = 0f;
			audioLoopInstance.setParameterByName(velocityParam, Mathf.InverseLerp(velocityRange.x, velocityRange.y, velocityMagnitude));
		}
	}
}
