/*
 * A timed electric effect added to an entity, lasting six seconds, or a single hit when driven by
 * the hammer. It listens to entity hit events and removes itself when time runs out, the shell is
 * gone or its use is spent; removal unsubscribes it and stops the loop sound.
 */
using System.Collections;
using UnityEngine;

public class StaticShock : MonoBehaviour
{
	private int uses = 1;

	private float timeRemaining = 6f;

	private Entity entity;

	public ParticleSystem staticParticle;

	public Shell shell;

	private void OnEnable()
	{
		entity = GetComponent<Entity>();
		GameManager.events.OnEntityHit += ProcessEntityHit;
		AudioManager.StartLoop("ShellAbilities/ShellShock_Loop", entity.transform);
		StartCoroutine(EndRoutine());
	}

	private IEnumerator EndRoutine()
	{
		while (timeRemaining > 0f)
		{
			timeRemaining -= Time.deltaTime;
			yield return null;
		}
		End();
	}

	private void OnDisable()
	{
		GameManager.events.OnEntityHit -= ProcessEntityHit;
		AudioManager.StopLoop("ShellAbilities/ShellShock_Loop", entity.transform, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
	}

	private void FixedUpdate()
	{
		if (shell == null)
		{
			End();
		}
	}

	private void ProcessEntityHit(HitEvent e)
	{
		if (e.target.Equals(entity) && e.damageType == HitEvent.DAMAGETYPE.MELEE && !e.hitbox.entity.isRangedAttackEntity && shell != null && Player.singlePlayer.equippedShell == shell)
		{
			Shock(e.target, e.source);
			// Each qualifying melee hit on the owner tops the remaining time up to at least one
			// second, e.g. 0.3 becomes 1.
			if (timeRemaining <= 1f)
			{
				timeRemaining = 1f;
			}
		}
		else if (e.source.Equals(entity) && entity is Player && shell != null && Player.singlePlayer.equippedShellHammer == shell)
		{
			Shock(e.source, e.target);
			uses--;
			if (uses <= 0)
			{
				End();
			}
		}
	}

	public void Shock(Entity source, Entity target)
	{
		// The explosion is centered on and credited to source; only Character targets are
		// electrocuted.
		Explosion.Create(ParticleManager.instance.explodeShellshock, source, source.GetCenter());
		if (target is Character character)
		{
			character.Electrocute();
		}
	}

	public void End()
	{
		if ((bool)staticParticle)
		{
			staticParticle.Stop();
		}
		Object.Destroy(this);
	}
}
