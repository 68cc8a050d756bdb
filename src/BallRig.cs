/*
 * Leans the hips in the direction the object is accelerating, working out velocity and
 * acceleration each frame from position differences and easing the hip rotation toward the lean.
 */
using UnityEngine;

public class BallRig : MonoBehaviour
{
	[HideInInspector] public Character character;
	public Transform hips;
	public float rotationSpeed = 100;
	public float leanAmount = 10;
	public float lerpSpeed = 10;
	public Vector3 hipForwardVector = new Vector3(0, 0, 1);
	Vector3 oldPos;
	Vector3 velocity;
	Vector3 oldVelocity;
	Vector3 acceleration;
	Vector3 lerpedAcceleration;
	Vector3 startingHipLocalEulerAngles;

	void Start()
	{
		character = GetComponentInParent<Character>();
		oldPos = transform.position;
		startingHipLocalEulerAngles = hips.localEulerAngles;
	}

	private void LateUpdate()
	{
		// A zero frame time, as when the game is paused, would divide by zero, so only the
		// position is refreshed.
		if (Time.deltaTime <= 0)
		{
			oldPos = transform.position;
			return;
		}
		velocity = ((transform.position - oldPos) / Time.deltaTime);
		acceleration = (velocity - oldVelocity) / Time.deltaTime;
		lerpedAcceleration = Vector3.Lerp(lerpedAcceleration, acceleration, Time.deltaTime * 5);

		if (hips)
		{
			// Smoothed acceleration is scaled by 0.02 and clamped to length 1 in character space:
			// 30 units/s² gives 0.6, and 100 gives 1.
			Vector3 ballAcceleration = character.transform.InverseTransformDirection(Vector3.ClampMagnitude(lerpedAcceleration * 0.02f, 1));

			Debug.DrawLine(transform.position, transform.position + ballAcceleration * 10, Color.red, 0.01f);

			// Forward acceleration (z) leans around the x axis and sideways acceleration (x)
			// around z, scaled by leanAmount and turned by hipForwardVector.
			Vector3 correctiveEulerRotation = startingHipLocalEulerAngles + (Quaternion.LookRotation(hipForwardVector, Vector3.up) * (new Vector3(ballAcceleration.z, 0, ballAcceleration.x) * leanAmount));

			hips.transform.localRotation = Quaternion.Lerp(Quaternion.Euler(hips.transform.localEulerAngles), Quaternion.Euler(correctiveEulerRotation), Time.deltaTime * lerpSpeed);
		}
		oldPos = transform.position;
		oldVelocity = velocity;
	}
}
