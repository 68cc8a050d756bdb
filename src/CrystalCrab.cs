/*
 * A crab that raises temporary crystals from the ground. Slam and pre-throw triggers pick ground
 * points in a ring or in three straight lines, each found by a downward ray. Every crystal
 * shatters after a random lifetime through a coroutine run on GameManager. Death bypasses the base
 * routine: it spawns break effects and drops, then destroys the object at once.
 */
using System.Collections;
using UnityEngine;
using NaughtyAttributes;

public class CrystalCrab : Crab
{
	[BoxGroup("Crystal Crab")]
	public GameObject crystalSummon;
	[BoxGroup("Crystal Crab")]
	public int crystalSlam_Count;
	[BoxGroup("Crystal Crab")]
	public float crystalSlam_Radius;
	[BoxGroup("Crystal Crab")]
	public Vector2 crystalLifetime;
	[BoxGroup("Crystal Crab")]
	public float crystalLine_Distance;
	[BoxGroup("Crystal Crab")]
	public GameObject crystalBreakParticle;
	private RaycastHit raycastHit;

	public void SlamTrigger()
	{
		SummonCrystalCircle(crystalSlam_Radius);
	}

	public void PreThrowTrigger()
	{
		int number = Random.Range(0, 3);
		bool direction = Util.Coinflip();
		switch(number)
		{
			case (0):
				SummonCrystalLines(crystalLine_Distance, 1f, true);
				break;
			case (1):
				SummonCrystalLines(crystalLine_Distance, 1f, true);
				break;
			case (2):
				SummonCrystalLines(crystalLine_Distance, 1f, true);
				break;
		}
	}

	public void SummonCrystalLines(float distance, float relativeAngle, bool horizontalLines)
	{
		for (int i = -1; i <= 1; ++i)
		{
			// With relativeAngle 1 and horizontalLines true, i = -1, 0, 1 gives local left,
			// forward and right; with horizontalLines false, all three have z 1 and fan forward.
			Vector3 direction = new Vector3(i * relativeAngle, 0, horizontalLines ? 1 - Mathf.Abs(i) : 1);
			// Samples start 4 units out and step by 3, so a distance of 12 gives points at 4, 7
			// and 10.
			for (float j = 4; j <= distance; j += 3)
			{
				// The ray starts 6 above the sample and reaches 15 down, so it finds ground
				// between 6 above and 9 below the point; points with no ground get no crystal.
				if(Physics.Raycast(transform.TransformPoint(direction * j) + Vector3.up * 6f, Vector3.down, out raycastHit, 15f, GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore))
				{
					SummonCrystal(raycastHit.point);
				}
			}
		}
	}

	public void SummonCrystalCircle(float radius)
	{
		// A count of 4 places crystals at 0, 90, 180 and 270 degrees around the circle.
		float angleStep = Mathf.PI * 2f / crystalSlam_Count;
		float angle = angleStep;
		for (int i = 0; i < crystalSlam_Count; i++)
		{
			Vector3 direction = new Vector3(Mathf.Cos(i * angle) * radius, 6f, Mathf.Sin(i * angle) * radius);
			if(Physics.Raycast(transform.position + direction, Vector3.down, out raycastHit, 15f, GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore))
			{
				SummonCrystal(raycastHit.point);
			}
		}
	}

	public void SummonCrystal(Vector3 position)
	{
		GameObject crystal = Instantiate(crystalSummon, position, Quaternion.identity);
		// Running the coroutine on GameManager lets the shatter finish after this crab is
		// destroyed; the lifetime is picked between crystalLifetime x and y.
		GameManager.instance.StartCoroutine(ShatterCrystal(crystal, Random.Range(crystalLifetime.x, crystalLifetime.y), crystalBreakParticle));
	}

	IEnumerator ShatterCrystal(GameObject crystal, float lifetime, GameObject breakParticle)
	{
		yield return new WaitForSeconds(lifetime);
		Instantiate(breakParticle, crystal.transform.position, Quaternion.identity);
		AudioManager.PlayOneShot("BreakGlass", crystal.transform.position);
		Destroy(crystal);
	}

	public override void Die(HitEvent killEvent)
	{
		state = CHARACTERSTATE.Dead;
		// Three break effects are stacked one unit apart up the body before the object is
		// destroyed.
		Instantiate(crystalBreakParticle, transform.position, Quaternion.identity);
		Instantiate(crystalBreakParticle, transform.position + Vector3.up, Quaternion.identity);
		Instantiate(crystalBreakParticle, transform.position + Vector3.up * 2, Quaternion.identity);
		CameraController.instance.Shake(3f);
		SpawnDrops();
		DropUmami();
		view.PlaySound("BreakGlass");
		Destroy(gameObject);
	}
}
