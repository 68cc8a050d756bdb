/*
 * Adds drifting physics to a rigidbody: one coroutine nudges it at random intervals, the other
 * applies custom gravity. While Player.inAirPocket is set, nudges are skipped and Unity's own
 * gravity is used.
 */
using System.Collections;
using UnityEngine;

public class RandomForces : MonoBehaviour
{
	public Rigidbody rb;
	public float randomForce = 3;
	public float positionRange = 0.1f;
	public bool useGravity;
	public float gravity = 1;

	void OnEnable ()
	{
		if (randomForce > 0)
			StartCoroutine(RandomForceRoutine());
		if (useGravity)
			StartCoroutine(GravityRoutine());
	}

	IEnumerator RandomForceRoutine ()
	{
		if (!rb)
			yield break;

		while (true)
		{
			Vector3 randomDirection = UnityEngine.Random.insideUnitSphere;
			Vector3 randomPosition = UnityEngine.Random.insideUnitSphere * positionRange;
			// Each nudge waits 1 to 5 seconds, then for the physics step, before applying force.
			float waitTime = UnityEngine.Random.Range(1f, 5f);
			yield return new WaitForSeconds(waitTime);
			yield return new WaitForFixedUpdate();
			if (!rb)
				yield break;
			if (!rb.isKinematic)
			{
				if (!Player.inAirPocket)
					rb.AddForceAtPosition(randomForce * randomDirection, transform.TransformPoint(rb.centerOfMass) + randomPosition);
			}
		}
	}

	IEnumerator GravityRoutine ()
	{
		while (rb)
		{
			if (Player.inAirPocket)
				rb.useGravity = true;
			else
			{
				rb.useGravity = false;
				// Scaling by mass makes gravity an acceleration, independent of the body's weight.
				rb.AddForce(Vector3.down * gravity * rb.mass);
			}
			yield return new WaitForFixedUpdate();
		}
	}
}
