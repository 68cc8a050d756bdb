/*
 * At start, sets the Animator's Length and Speed from where the distance marker sits between the
 * min and max markers on the local Y axis.
 */
using UnityEngine;

public class DropNetting : MonoBehaviour
{
	public Transform minDistance;

	public Transform maxDistance;

	public Transform distance;

	public Animator anim;

	private void Start()
	{
		// The result is clamped to 0..1 along the min to max range.
		float num = Mathf.InverseLerp(this.minDistance.localPosition.y, this.maxDistance.localPosition.y, this.distance.localPosition.y);
		this.anim.SetFloat("Length", num);
		// A Length of 0 gives a speed of 3, 0.5 gives 2 and 1 gives 1, so longer drops play more
		// slowly.
		this.anim.SetFloat("Speed", 3f - num * 2f);
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere(this.minDistance.position, 1f);
		Gizmos.DrawSphere(this.maxDistance.position, 1f);
		Gizmos.color = Color.green;
		Gizmos.DrawSphere(this.distance.position, 1f);
	}
}
