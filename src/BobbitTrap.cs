/*
 * Places a player-team trap that catches the first enemy with a brain that it hits. If that hit
 * would kill the enemy, the trap grabs it through the inherited grab. Otherwise it pins the enemy
 * in a timed stun, and at adaptation level 2 and up it deals damage on each tick. Activate starts
 * the idle timeout, HitSomething decides how the enemy is caught, and End releases the enemy and
 * destroys the trap. The `ended` flag is shared by every coroutine, because those coroutines run
 * on GameManager, where this object's StopAllCoroutines cannot reach them.
 */
using NaughtyAttributes;
using System.Collections;
using UnityEngine;

public class BobbitTrap : Character, ISpawned
{
	[BoxGroup("Bobbit Trap")]
	public float lifetime = 30f;

	[BoxGroup("Bobbit Trap")]
	public Transform grabTransform;

	[HideInInspector]
	public bool grabbedEnemy;

	/// <summary>
	/// Stun durations indexed by enemy weight. The last entry also covers any heavier weight.
	/// </summary>
	[BoxGroup("Bobbit Trap")]
	public float[] trapTime;

	[BoxGroup("Bobbit Trap")]
	public float levelThreeExtraTime = 1f;

	private bool ended;

	public override Entity sourceEntity => Player.singlePlayer;

	public override TEAM team => TEAM.Player;

	protected override void OnEnable()
	{
		base.OnEnable();
		// A reload destroys the trap at once, without the delayed End path.
		GameManager.events.OnReload += InstantDestroy;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GameManager.events.OnReload -= InstantDestroy;
	}

	private void InstantDestroy()
	{
		Object.Destroy(base.gameObject);
	}

	public void Activate()
	{
		view.anim.SetTrigger("Activate");
		// Started on GameManager so it keeps counting even if this object is disabled.
		GameManager.instance.StartCoroutine(Lifetime());
	}

	private IEnumerator Lifetime()
	{
		yield return new WaitForSeconds(lifetime);
		// A trap that is holding an enemy ignores the timeout and ends through the grab routine
		// instead. An inactive trap is destroyed directly instead of going through End.
		if (!ended && !grabbedEnemy)
		{
			if (base.gameObject.activeSelf)
			{
				End();
			}
			else
			{
				Object.Destroy(base.gameObject);
			}
		}
	}

	public void HitSomething(HitEvent e)
	{
		Enemy item = e.target as Enemy;
		// The `grabbedEnemy` check lets only the first qualifying hit catch anything.
		if ((bool)item && !grabbedEnemy && item.hasBrain)
		{
			OnSuccessfulHit(e);
			grabbedEnemy = true;
			grabTransform.forward = ((Enemy)e.target).lookVector;
			// Lethal hit: for example, health 20 against damage 25 takes the full grab; health 30
			// takes the short stun.
			if (e.target.health <= e.damage)
			{
				view.anim.Play("Grab");
				GrabEntity(e.target, grabTransform);
			}
			else
			{
				view.anim.Play("GrabShort");
				GameManager.instance.StartCoroutine(BobbitGrabRoutine(GetTrapTime(item), item));
			}
		}
	}

	private float GetTrapTime(Enemy enemy)
	{
		float num = 0f;
		if (CrabFile.GetAdaptation(Adaptation.BobbitTrap).GetCurrentLevel() >= 3)
		{
			num = levelThreeExtraTime;
		}
		// Example: trapTime {2,3,4} and weight 5 clamp to index 2, giving 4; at level 3 with
		// levelThreeExtraTime 1 this becomes 5.
		return trapTime[Mathf.Clamp((int)enemy.weight, 0, trapTime.Length - 1)] + num;
	}

	private void SyncTransformWithGrabTransform(Entity target)
	{
		if ((bool)target)
		{
			// Drops the target by half the height of its center above its pivot. A center 1 unit
			// above the pivot puts the pivot 0.5 below grabTransform.
			target.transform.position = grabTransform.position - Vector3.up * 0.5f * (target.GetCenter().y - target.transform.position.y);
			target.transform.rotation = grabTransform.rotation;
		}
	}

	public override void GrabEntity(Entity e, Transform grabTransform, Transform grabCameraTransform = null)
	{
		grabTransform.forward = ((Enemy)e).lookVector;
		base.GrabEntity(e, grabTransform, grabCameraTransform);
	}

	private void ExecuteGrabbedEntity()
	{
		if ((bool)grabbedEntity)
		{
			// Kills the held entity with a 9999 damage hit, hides it, then removes the trap
			// immediately.
			grabbedEntity.Die(new HitEvent(grabbedEntity, this, 9999f, Vector3.zero, base.transform.position, HITWEIGHT.GrabPummel, HitEvent.DAMAGETYPE.UMAMI));
			grabbedEntity.gameObject.SetActive(value: false);
		}
		Object.Destroy(base.gameObject);
	}

	private IEnumerator BobbitGrabRoutine(float time, Enemy e)
	{
		e.BreakAI();
		e.DisableAllHitboxes();
		if (CrabFile.GetAdaptation(Adaptation.BobbitTrap).GetCurrentLevel() >= 3)
		{
			StatusEffect firstEffectOfType = e.statusEffects.GetFirstEffectOfType(typeof(VulnerableEffect));
			if (firstEffectOfType != null)
			{
				firstEffectOfType.ResetDecayTime();
			}
			else
			{
				e.statusEffects.AddStatusEffect(new VulnerableEffect());
			}
		}
		// An already kinematic enemy is not pinned or frozen. It only takes the timed damage
		// ticks.
		if (e.rb.isKinematic)
		{
			float t = 0f;
			while (t < time && !ended)
			{
				// The counter is advanced before the wait, so a 3 second trap runs 10 ticks of
				// 0.32 (3.2s).
				t += 0.32f;
				if (CrabFile.GetAdaptation(Adaptation.BobbitTrap).GetCurrentLevel() >= 2)
				{
					e.RegisterHitEvent(new HitEvent(e, sourceEntity, 10f, Vector3.zero, Vector3.zero, HITWEIGHT.GrabPummel, HitEvent.DAMAGETYPE.UMAMI));
				}
				yield return new WaitForSeconds(0.32f);
			}
			End();
			yield break;
		}
		e.rb.velocity = Vector3.zero;
		e.SetKinematic(time);
		e.hasBrain = false;
		e.state = CHARACTERSTATE.Stunned;
		e.stunEndTime = Time.time + time;
		e.view.anim.Play(STUN_ANIMATION, 0, 0f);
		// The short wait lets the stun animation start before the animator is frozen on it.
		yield return new WaitForSeconds(0.1f);
		e.view.animatorSpeed = 0f;
		bool executing = false;
		float t2 = 0f;
		// With time 3, there are 9 ticks of 0.34s, so 90 damage at level 2 or higher.
		while (t2 < time && !ended)
		{
			t2 += 0.34f;
			SyncTransformWithGrabTransform(e);
			if (e.dead && !executing)
			{
				// Once the enemy dies, the loop is extended to 100 so the execution animation can
				// play out.
				time = 100f;
				view.anim.SetTrigger("Execution");
				executing = true;
			}
			else if (CrabFile.GetAdaptation(Adaptation.BobbitTrap).GetCurrentLevel() >= 2)
			{
				e.RegisterHitEvent(new HitEvent(e, sourceEntity, 10f, Vector3.zero, Vector3.zero, HITWEIGHT.GrabPummel, HitEvent.DAMAGETYPE.UMAMI));
			}
			yield return new WaitForSeconds(0.34f);
		}
		// Restores the enemy only if End was not already called elsewhere.
		if (!ended)
		{
			e.view.animatorSpeed = 1f;
			e.hasBrain = true;
			End();
		}
	}

	public void End()
	{
		ended = true;
		// Stops only coroutines owned by this component. The GameManager-run loops stop by seeing
		// `ended`.
		StopAllCoroutines();
		ReleaseGrabbedEntity();
		view.anim.SetTrigger("Die");
		Object.Destroy(base.gameObject, 1f);
	}
}
