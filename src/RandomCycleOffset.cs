/*
 * Sets the animator's CycleOffset parameter to a random 0–1 value on start.
 */
using UnityEngine;

public class RandomCycleOffset : MonoBehaviour
{
	public Animator anim;

	void Start ()
	{
		if (!anim)
			return;
		anim.SetFloat("CycleOffset", Random.value);
	}
}
