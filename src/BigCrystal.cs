/*
 * A stationary crystal enemy that breaks when killed. Its physics step only processes queued hits
 * and hit pause, and each hit flashes the view before base handling. On death it records save data
 * once, spawns break effects and drops, raises the kill event and destroys itself. It overrides
 * the umami spawn routine to seep at its center, wait one second, then drop a crystal above it.
 */
using System.Collections;
using UnityEngine;

public class BigCrystal : Enemy
{
	public GameObject breakParticle;

	public override bool NeedsUpdate => false;

	public override bool onGround => true;

	protected override IEnumerator SpawnUmamiCrystalRoutine(Vector3 offset, bool playSFX)
	{
		Vector3 spawnPos = GetCenter() + offset;
		ParticleManager.instance.SpawnUmamiCrystalSeep(spawnPos);

		if (playSFX) AudioManager.PlayOneShot("Environment/UmamiSpawn_WindUp", spawnPos, false);

		// The one-second wait lets the seep effect and wind-up sound play before the crystal
		// appears.
		yield return new WaitForSeconds(1);

		// Example: a center at (0,1,0) with zero offset spawns the crystal at (0,5,0).
		Vector3 spawnPoint = spawnPos + Vector3.up * 4f;
		Object.Instantiate(GlobalSettings.settings.enemyUmamiDropPrefab, spawnPoint, Quaternion.identity).gameObject.name = "Umami Crystal (Enemy Drop)";

		if (playSFX) AudioManager.PlayOneShot("Environment/UmamiSpawn_Stinger", spawnPoint, false);
	}

	public override SpearTech.SPEARHITTYPE spearableType => SpearTech.SPEARHITTYPE.NONE;

	protected override bool ProcessHitEvent(HitEvent e)
	{
		view.Flash();
		return base.ProcessHitEvent(e);
	}

	protected override void PhysicsUpdate()
	{
		ProcessHitEvents();
		ProcessHitPause();
	}

	public override void Die(HitEvent killEvent)
	{
		// The dead check keeps the break sequence from running again on an entity already dead.
		if (!dead)
		{
			// Save data is written only when a save state exists and has no earlier kill recorded.
			if (saveState && !saveState.killedPreviously)
			{
				SetSaveDataOnDeath();
			}
			state = CHARACTERSTATE.Dead;
			Object.Instantiate(breakParticle, transform.position, Quaternion.identity);
			CameraController.instance.Shake(3f);
			SpawnDrops();
			DropUmami();
			view.PlaySound("BreakGlass");
			GameManager.events.TriggerEntityKilled(killEvent);
			// Records that the entity-killed event has already been raised for this death.
			killedEventRaised = true;
			// Destroy comes last so the effects, drops and sound all use the still-live transform
			// and view.
			Object.Destroy(gameObject);
		}
	}

	public override bool canBeFocused => false;

	public override bool bouncePlayer => false;

	public override bool teltavex { get => false; set { } }
}
