/*
 * Replaces an intact bottle with physics shards on the first hit that reaches it. The shards fade
 * through render properties, and the whole object is destroyed after 5 seconds. Removing the
 * Hurtbox and disabling the component stop any further hits.
 */
using UnityEngine;

public class BottleProp : Entity
{
	public GameObject originalBottle;

	public GameObject brokenBottle;

	public Rigidbody[] brokenBottlePieces;

	public DynamicRenderProperties[] brokenBottleProperties;

	public bool damageOnHit;

	public override bool NeedsUpdate => false;

	protected override bool ProcessHitEvent(HitEvent e)
	{
		damageCache.Add(e);
		if (e.source.hasView)
		{
			e.source.view.AddHitPause(HITWEIGHT.Default);
		}
		if (damageOnHit)
		{
			// Counter-hit of 50 damage pushing the attacker horizontally away from the bottle,
			// scaled by 30.
			e.source.RegisterHitEvent(new HitEvent(e.source, this, 50f, Util.ZeroY((e.source.GetCenter() - GetCenter())) * 30f, e.contactPoint, HITWEIGHT.Heavy, HitEvent.DAMAGETYPE.MELEE));
		}
		CameraController.instance.Shake(2f);
		originalBottle.SetActive(value: false);
		brokenBottle.SetActive(value: true);
		// A random yaw varies how the shards lie each time.
		brokenBottle.transform.localEulerAngles = new Vector3(0f, Random.value * 360f, 0f);
		for (int i = 0; i < brokenBottlePieces.Length; i++)
		{
			brokenBottlePieces[i].isKinematic = false;
			brokenBottlePieces[i].AddForceAtPosition(e.knockback, e.contactPoint);
		}
		Hurtbox component = GetComponent<Hurtbox>();
		if ((bool)component)
		{
			Object.Destroy(component);
		}
		BreakableObjectSounds component2 = GetComponent<BreakableObjectSounds>();
		if ((bool)component2)
		{
			component2.PlaySound(GetCenter());
		}
		base.enabled = false;
		GameManager.instance.StartCoroutine(DespawnPieces());
		GameManager.events.TriggerEntityKilled(e);
		Object.Destroy(base.gameObject, 5f);
		return true;
	}

	private System.Collections.IEnumerator DespawnPieces()
	{
		float t = 0f;
		while (t < 5f)
		{
			t += Time.deltaTime;
			for (int i = 0; i < brokenBottleProperties.Length; i++)
			{
				// The value stays negative for the first 4 seconds, then rises toward 1. At t =
				// 4.5 it is 0.5, just before the 5-second destroy.
				brokenBottleProperties[i].value = t - 4f;
			}
			yield return null;
		}
	}
}
