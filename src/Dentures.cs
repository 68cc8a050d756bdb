/*
 * A shell that works as a trap. Both handlers listen to the global OnEntityHit event and act only
 * when the hitbox in the event is one of this object's own hitboxes. The trigger hitbox makes the
 * dentures bite once and switches on their physics. The bite hitbox then forces the shell onto the
 * player if it lands on them.
 */
using System;
using UnityEngine;

public class Dentures : Shell
{
	private bool hasBitten;

	public StaticHitbox triggerHitbox;

	public StaticHitbox biteHitbox;

	public Hurtbox hurtbox;

	public override bool interactable
	{
		get
		{
			return false;
		}
	}

	public override Entity.TEAM team
	{
		get
		{
			return Entity.TEAM.Neutral;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		GameManager.events.OnEntityHit += this.Bite;
		GameManager.events.OnEntityHit += this.Trigger;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GameManager.events.OnEntityHit -= this.Bite;
		GameManager.events.OnEntityHit -= this.Trigger;
	}

	protected override void Start()
	{
		base.Start();
		// Physical colliders stay off until the bite is triggered.
		base.SetPhysicalCollidersActive(false);
	}

	public override void OnSuccessfulHit(HitEvent e)
	{
	}

	public void Trigger(HitEvent e)
	{
		if (this.hasBitten)
		{
			return;
		}
		// Fires for the player or any enemy except BigCrystal. It is skipped for the player when
		// the stowaway FootstepTier modifier is below zero.
		if (e.hitbox == this.triggerHitbox && (e.target is Player || (e.target is Enemy && !(e.target is BigCrystal))) && (!(e.target is Player) || !(PassengerManager.GetStowawayModValue(StowawayModType.FootstepTier) < 0f)))
		{
			this.view.anim.Play("Bite");
			base.SetPhysicalCollidersActive(true);
			this.rb.isKinematic = false;
			AudioManager.PlayOneShot("Environment/DenturesObstacle", base.transform.position, false);
			// Removing the trigger hitbox and setting hasBitten make the bite happen only once.
			UnityEngine.Object.Destroy(this.triggerHitbox);
			this.hasBitten = true;
		}
	}

	public void Bite(HitEvent e)
	{
		if (e.hitbox == this.biteHitbox)
		{
			UnityEngine.Object.Destroy(this.biteHitbox);
			if (e.target is Player)
			{
				// Puts this shell on the player as soon as the bite connects.
				Player.singlePlayer.SwapShell(this, false, true);
			}
		}
	}

	/// <summary>
	/// If the player is not wearing this shell, the hurtbox is switched on and the bite hitbox is
	/// removed, so a missed bite cannot hit later.
	/// </summary>
	public void CheckMissedBite()
	{
		if (this != Player.singlePlayer.equippedShell)
		{
			this.hurtbox.gameObject.SetActive(true);
			UnityEngine.Object.Destroy(this.biteHitbox);
		}
	}
}
