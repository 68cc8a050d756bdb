/*
 * Listens to global entity-hit events while enabled and freezes an Enemy struck by the Hitbox on
 * this same GameObject. Hits from other hitboxes, or on targets that are not enemies, are ignored.
 */
using UnityEngine;

/// <summary>
/// Component for freezing on hit.
/// </summary>
public class FreezeOnHit : MonoBehaviour
{
	Hitbox hitbox;

	void OnEnable()
	{
		hitbox = GetComponent<Hitbox>();
		GameManager.events.OnEntityHit += ProcessEntityHit;
	}

	void OnDisable()
	{
		GameManager.events.OnEntityHit -= ProcessEntityHit;
	}

	void ProcessEntityHit(HitEvent e)
	{
		if (e.hitbox == hitbox && e.target is Enemy)
		{
			Enemy enemy = e.target as Enemy;
			if (enemy)
			{
				enemy.Freeze(1f, 1f, 0.5f);
			}
		}
	}
}
