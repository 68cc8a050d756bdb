/*
 * On Awake, gives this object's Animator a random cycle offset and a rave set. The rave set is
 * either the serialized value or a random one. A speed value is also passed to the Animator.
 */
using System;
using UnityEngine;

public class CycleOffsetRave : MonoBehaviour
{
	[SerializeField]
	private int raveSet;

	private float offset;

	[SerializeField]
	private bool animOverride;

	private Animator anim;

	[SerializeField]
	private float speed = 1f;

	private void Awake()
	{
		this.anim = base.gameObject.GetComponent<Animator>();
		this.offset = UnityEngine.Random.Range(-1f, 1f);
		this.anim.SetFloat("CycleOffset", this.offset);
		if (this.animOverride)
		{
			this.anim.SetInteger("RaveSet", this.raveSet);
		}
		else
		{
			// The integer overload excludes its maximum, so this picks 1 or 2.
			this.raveSet = UnityEngine.Random.Range(1, 3);
			this.anim.SetInteger("RaveSet", this.raveSet);
		}
		this.anim.SetFloat("speed", this.speed);
	}

	private void Update()
	{
	}
}
