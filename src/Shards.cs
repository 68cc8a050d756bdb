/*
 * A breakable glass object on the player team. Any hit other than detection breaks it, first
 * spawning an explosion credited to the player when damageOnHit is set.
 */
using UnityEngine;

public class Shards : Entity
{
	public override TEAM team => TEAM.Player;

	private bool cracked = true;

	public GameObject broken;

	public Rigidbody[] brokenBottlePieces;

	public GameObject shardsExplosion;

	public float explosiveForce = 500f;

	public bool damageOnHit;

	protected override bool ProcessHitEvent(HitEvent e)
	{
		if (e.damageType == HitEvent.DAMAGETYPE.DETECTION)
		{
			return false;
		}
		if (damageOnHit)
		{
			Explosion.Create(shardsExplosion, Player.singlePlayer, base.transform.position);
		}
		Break();
		return true;
	}

	public void BreakAndDealDamage()
	{
		Explosion.Create(shardsExplosion, Player.singlePlayer, base.transform.position);
		Break();
	}

	public void Break()
	{
		AudioManager.PlayOneShot("BreakGlass", base.transform.position);
		CameraController.instance.Shake(2f);
		broken.SetActive(value: true);
		// Unparents the object before it is destroyed 5 seconds later; meanwhile the listed pieces
		// are turned off, the hurtbox is removed and this component is disabled.
		base.transform.SetParent(null);
		for (int i = 0; i < brokenBottlePieces.Length; i++)
		{
			brokenBottlePieces[i].gameObject.SetActive(value: false);
		}
		Hurtbox component = GetComponent<Hurtbox>();
		if ((bool)component)
		{
			Object.Destroy(component);
		}
		base.enabled = false;
		Object.Destroy(base.gameObject, 5f);
	}
}
