/*
 * Flies until it rests on fairly flat ground, then replaces itself with a trap at its position.
 */
using UnityEngine;

public class BobbitTrapProjectile : ProjectileEntity
{
	public BobbitTrap trapPrefab;

	public Vector3 startingAngle;

	private RaycastHit hit;

	private void OnCollisionStay(Collision collision)
	{
		// Ground counts when a downward ray within 2 units hits environment geometry whose normal
		// is within 50° of straight up. Walls and steep slopes do not count.
		if (Physics.Raycast(base.transform.position, Vector3.down, out hit, 2f, GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore) && Vector3.Angle(Vector3.up, hit.normal) < 50f)
		{
			SpawnBobbitTrap();
		}
	}

	private void SpawnBobbitTrap()
	{
		BobbitTrap obj = Object.Instantiate(trapPrefab, base.transform.position, Quaternion.identity, base.transform);
		// Detaching keeps the trap alive when the projectile is destroyed on the next line.
		obj.transform.SetParent(null, worldPositionStays: true);
		Object.Destroy(base.gameObject);
	}
}
