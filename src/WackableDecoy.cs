using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;
using PelbeLia;

/// <summary>
/// A decoy carrying the player's shell on the player's team; it draws teltavex and soaks hits through
/// the shell.
/// </summary>
public class WackableDecoy : Character
{
	public Shell decoyShell;
	public Transform shellSpot;

	public List<Enemy> localEnemies = new List<Enemy>();

	public override bool bouncePlayer => false;

	public override TEAM team => TEAM.Player;

	protected override void UpdateEntity()
	{
		// The decoy cannot outlive its shell.
		if (!decoyShell)
		{
			Destroy(gameObject);
		}
		base.UpdateEntity();
	}

	public void SetupDecoy(Shell shell)
	{
		// Set position behind player more or less
		transform.position = Player.singlePlayer.transform.position - transform.up;
		transform.rotation = Quaternion.LookRotation(Player.singlePlayer.lookVector, transform.up);

		decoyShell = shell;
		shell.transform.SetParent(shellSpot);
		shell.transform.localPosition = Vector3.zero;
		shell.transform.localRotation = Quaternion.Euler(Vector3.zero);
		shell.transform.localScale = Vector3.one;
		shell.rb.isKinematic = true;
		shell.blockInteraction = true;
		shell.SetShine(0f);
		shell.ResetHealth();
		EnableTeltavexAura();
		// Timed self-destruct; OnDestroy hands the shell back to physics.
		Destroy(gameObject, Player.singlePlayer.stats.decoyDuration);
	}

	[NaughtyAttributes.Button]
	public void EnableTeltavexAura() 
	{
		gameObject.SetActive(true);
		CollectLocalEnemies();
		TeltavexEnemies();
	}

	[NaughtyAttributes.Button]
	public void CollectLocalEnemies()
	{
		// This list is cleaned up on enemy death so it is fresh when decoy is deployed.
		foreach (Enemy e in Enemy.activeEnemies)
		{
			// Only enemies already aggroed are pulled in; duplicates are skipped.
			if (!localEnemies.Contains(e) && e.teltavex)
				localEnemies.Add(e);
		}
	}

	public void CollectOverlapEnemies()
	{
		Collider[] collisions = new Collider[]{};

		// Probe for enemy hitboxes
		Physics.OverlapSphereNonAlloc(transform.position, 25f, collisions, LayerMask.NameToLayer("Enemy"));
		
		foreach (Collider c in collisions)
		{
			localEnemies.Add(c.GetComponent<Enemy>());
		}
	}

	[NaughtyAttributes.Button]
	public void TeltavexEnemies()
	{
		foreach (Enemy e in localEnemies)
		{
			Teltavex.LogError("Decoy! " + e.gameObject.name);
			e.ForceTeltavexTarget(this);
		}
	}

	protected override bool ProcessHitEvent(HitEvent e)
	{
		// Calculate shell damage rather than bypassing it
		if(decoyShell)
		{
			float damageToSend = e.damage;
			// TRUE damage skips every reduction and goes whole to the shell.
			if (e.damageType != HitEvent.DAMAGETYPE.TRUE)
			{
				// First, determine damage to shell (shells damage reduction)
				damageToSend *= (1 - PassengerManager.instance.totalStowawayMods.GetStowawayModValue(StowawayModType.ShellDamageReduction));
				// The assist setting's index picks the factor taken off; the remainder is reduced
				// again unless the hit is crushing.
				float damageToShell = damageToSend * Player.singlePlayer.stats.noneSomeLots[UserSettings.GetInt("assist_shellDurability")];
				damageToSend -= damageToShell;

				// Secondly, determine damage to player.
				if (!e.crushing)
				{
					damageToSend *= Player.singlePlayer.stats.defaultShellReduction;
				}
			}

			decoyShell.TakeDamage(damageToSend);

			// Bookeeping stuff
			decoyShell.view.FlashHalf();

			e.source.TakeSelfKnockback(this, GlobalSettings.settings.defaultEnemySelfKnockbackOnShellHit, false);

			view.anim.Play("Rattle");
			ParticleManager.instance.SpawnSparks(e.contactPoint, e.knockback.normalized * -1f, Player.GetHitParticleSize(e));
			AudioManager.PlayOneShot(decoyShell.stats.sounds.blockEvent, e.contactPoint);

			return false;
		}

		return base.ProcessHitEvent(e);
	}

	/// <summary>
	/// Skips base death handling; destruction alone triggers the shell reset.
	/// </summary>
	public override void Die(HitEvent killEvent)
	{
		state = CHARACTERSTATE.Dead;
		Destroy(gameObject);
	}

	void OnDestroy()
	{
		ResetShell();
	}

	public void ResetShell()
	{
		if (decoyShell)
		{
			decoyShell.transform.SetParent(null);
			decoyShell.transform.localScale = Vector3.one;
			decoyShell.rb.isKinematic = false;
			decoyShell.blockInteraction = false;
			decoyShell.SetPhysicalCollidersActive(true);
		}
	}
}
