/*
 * Drags a rigidbody behind a transform like a ball on a chain, moving it horizontally only while
 * the chain is stretched.
 */
using UnityEngine;
using NaughtyAttributes;

public class DraggableBall : MonoBehaviour
{
	public Transform attachedTransform;
	public float chainLength;
	public float ballSpeed;
	[ReadOnly]
	public float currentVelocity;
	private Rigidbody rb;

	private void Awake()
	{
		rb = GetComponent<Rigidbody>();
	}

	protected void FixedUpdate()
	{
		if(attachedTransform)
		{
			Vector3 dir = VectorToPosition(attachedTransform.position);
			if(dir.magnitude > chainLength)
			{
				// Speed scales with the stretch beyond the chain: chainLength 3, distance 5 and
				// ballSpeed 4 give 8. The y velocity is kept so gravity still acts.
				Vector3 velocity = dir.normalized * (dir.magnitude - chainLength) * ballSpeed;
				rb.velocity = new Vector3(velocity.x, rb.velocity.y, velocity.z);

			}
			else
			{
				rb.velocity = new Vector3(0, rb.velocity.y, 0);
			}

			if(rb.velocity.magnitude < 0.001f)
			{
				rb.velocity = Vector3.zero;
			}
		}
		currentVelocity = rb.velocity.magnitude;
	}

	private Vector3 VectorToPosition(Vector3 pos)
	{
		return pos - transform.position;
	}
}
