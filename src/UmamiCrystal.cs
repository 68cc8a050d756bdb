/*
 * Currency crystal that picks a random yaw and mesh on Start. It limits zooping with a cooldown
 * that every crystal shares.
 */
using UnityEngine;
using NaughtyAttributes;

public class UmamiCrystal : CurrencyCollectable 
{
	public Mesh[] crystalMeshes;
	public MeshFilter mf;

	void Start()
	{
		transform.Rotate(0, Random.value * 360, 0);
		mf.mesh = crystalMeshes[Random.Range(0, crystalMeshes.Length)];
	}

	protected override bool canZoop
	{
		get
		{
			return (lastEnabled + zoopDelay < Time.time && Time.time > blockZoopUntil);
		}
	}

	protected override void StartZoop()
	{
		base.StartZoop();
		// Each zoop start holds all crystals off for 0.1 seconds, because blockZoopUntil is
		// static.
		blockZoopUntil = Time.time + 0.1f;
	}

    static float blockZoopUntil;
}
