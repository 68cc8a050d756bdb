/*
 * Breaks a prop into physics pieces when it is hit, subject to optional filters: mantis punch
 * only, or heavy hits only. Breaking can release a hidden crab, save a killed state, and fade
 * pieces in two timed groups. It then disables the component and destroys either the whole object
 * or a chosen list of objects. Props limited to the mantis punch register in a static list while
 * enabled.
 */
using System.Collections;
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

public class BreakableProp : Entity
{
	public GameObject intactObjectParent;

	public GameObject brokenObjectParent;

	public Rigidbody[] brokenRigidbodies;

	public DynamicRenderProperties[] renderProperties;

	[BoxGroup("Despawn Properties")]
	public bool despawn = true;

	public DynamicRenderProperties[] renderPropertiesToDespawnImmediate;

	public GameObject[] objectsToDestroy;

	public GameObject pooledParticle;

	public bool onlyHeavy;

	public bool teltavexEnemy;

	public Crab enemyToTeltavex;

	/// <summary>
	/// When false, only objectsToDestroy are removed after the break.
	/// </summary>
	public bool destroyWholeObject = true;

	public bool explodeOutward;

	public Transform explodeTransform;

	public float explodeForce;

	public float explodeRadius;

	public float screenshake = 2f;

	public float hitEventKnockbackMultiplier = 1f;

	/// <summary>
	/// When false, pieces neither fade nor get destroyed, and the component stays enabled.
	/// </summary>
	public bool despawnPiecesAfterBreak = true;

	public bool onlyMantisPunch;

	[BoxGroup("Despawn Properties")]
	public float timeToDestroyGameObject = 5f;

	[BoxGroup("Despawn Properties")]
	public float despawnTime = 1f;

	[BoxGroup("Despawn Properties")]
	public bool reverseDespawnFloat;

	[BoxGroup("Despawn Properties")]
	public float timeBeforeDespawn = 3f;

	[BoxGroup("Despawn Properties")]
	public float timeBeforeDespawnImmediate = 1f;

	public SaveStateKillableEntity saveState;

	public static List<BreakableProp> allMantisBreakableProps = new List<BreakableProp>();

	public override bool NeedsUpdate => false;

	protected override void OnEnable()
	{
		if (onlyMantisPunch)
		{
			allMantisBreakableProps.Add(this);
			if (saveState == null)
			{
				// Falls back to a SaveStateKillableEntity on the same object when none is
				// assigned.
				saveState = GetComponent<SaveStateKillableEntity>();
			}
		}
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		if (onlyMantisPunch)
		{
			allMantisBreakableProps.Remove(this);
		}
		base.OnDisable();
	}

	protected override bool ProcessHitEvent(HitEvent e)
	{
		damageCache.Add(e);
		base.ProcessHitEvent(e);
		Break(e);
		// Reports the hit as handled even when Break's filters reject it.
		return true;
	}

	protected void Break(HitEvent e)
	{
		// A heavy-only prop still breaks from any hit whose source is Duchess.
		if ((onlyMantisPunch && !e.hitbox.CompareTag("MantisPunchHitbox")) || (onlyHeavy && e.hitWeight != HITWEIGHT.Heavy && e.hitWeight != HITWEIGHT.UltraHeavy && !(e.source is Duchess)))
		{
			return;
		}
		if (e.source.hasView)
		{
			e.source.view.AddHitPause(HITWEIGHT.Default);
		}
		if ((bool)pooledParticle)
		{
			ParticleManager.instance.SpawnFromPool(pooledParticle, base.transform.position);
		}
		if (teltavexEnemy)
		{
			// The crab moves to this prop's parent so that destroying this object later does not
			// remove the crab with it.
			enemyToTeltavex.transform.parent = base.transform.parent;
			enemyToTeltavex.Teltavex();
		}
		CameraController.instance.Shake(screenshake);
		intactObjectParent.SetActive(value: false);
		brokenObjectParent.SetActive(value: true);
		for (int i = 0; i < brokenRigidbodies.Length; i++)
		{
			brokenRigidbodies[i].isKinematic = false;
			if (explodeOutward)
			{
				brokenRigidbodies[i].AddExplosionForce(explodeForce, explodeTransform.position, explodeRadius);
			}
			else
			{
				// Without the explosion, pieces take the hit's knockback as an impulse at the
				// contact point, scaled by hitEventKnockbackMultiplier.
				brokenRigidbodies[i].AddForceAtPosition(e.knockback * hitEventKnockbackMultiplier, e.contactPoint, ForceMode.Impulse);
			}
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
		GameManager.events.TriggerEntityKilled(e);
		if ((bool)saveState)
		{
			// Stores the prop as killed so its save state records the break.
			saveState.SaveToFile(1);
		}
		if (despawnPiecesAfterBreak)
		{
			GameManager.instance.StartCoroutine(DespawnPiecesImmediate());
			GameManager.instance.StartCoroutine(DespawnPieces());
			base.enabled = false;
			if (destroyWholeObject)
			{
				Object.Destroy(base.gameObject, timeToDestroyGameObject);
				return;
			}
			GameObject[] array = objectsToDestroy;
			foreach (GameObject obj in array)
			{
				Object.Destroy(obj, timeToDestroyGameObject);
			}
		}
	}

	private IEnumerator DespawnPieces()
	{
		yield return new WaitForSeconds(timeBeforeDespawn);
		float t = 0f;
		while (t < 1f)
		{
			// The value climbs from 0 to about 1 over despawnTime seconds, or falls from 1 when
			// reversed.
			t += Time.deltaTime / despawnTime;
			for (int i = 0; i < renderProperties.Length; i++)
			{
				renderProperties[i].value = (reverseDespawnFloat ? (1f - t) : t);
			}
			yield return null;
		}
	}

	private IEnumerator DespawnPiecesImmediate()
	{
		// Same fade as DespawnPieces, but for a second group that starts after its own shorter
		// delay.
		yield return new WaitForSeconds(timeBeforeDespawnImmediate);
		float t = 0f;
		while (t < 1f)
		{
			t += Time.deltaTime / despawnTime;
			for (int i = 0; i < renderPropertiesToDespawnImmediate.Length; i++)
			{
				renderPropertiesToDespawnImmediate[i].value = (reverseDespawnFloat ? (1f - t) : t);
			}
			yield return null;
		}
	}

	[Button(null, EButtonEnableMode.Always)]
	public void Break()
	{
		Break(null);
	}

	[Button(null, EButtonEnableMode.Always)]
	public void Setup()
	{
		// Fills both arrays from every child, inactive ones included, so pieces under a hidden
		// broken parent are found.
		brokenRigidbodies = GetComponentsInChildren<Rigidbody>(includeInactive: true);
		renderProperties = GetComponentsInChildren<DynamicRenderProperties>(includeInactive: true);
	}
}
