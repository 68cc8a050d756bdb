/*
 * Keeps the enemy aiming at its target at aimSpeed until it is hit. The global hit listener acts
 * only while this state runs: it voids a hit on this enemy, ends the aim loop and teleports Firth
 * behind the player. The routine then calls Teltavex on the enemy and exits the state.
 */
using UnityEngine;
using System.Collections;

public class FirthShitTalkState : AIState
{
	public Firth firth;
	public float aimSpeed = 0.2f;
	public float timeBeforeShitTalk1;
	public float timeBeforeShitTalk2;
	public float timeBeforeShitTalk3;
	bool talkingShit;

	protected override void OnEnable()
	{
		base.OnEnable();

		GameManager.events.OnHitCreated += TryTeleport;
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		GameManager.events.OnHitCreated -= TryTeleport;
	}

	void TryTeleport(HitEvent hit)
	{
		if (IsActiveState())
		{
			if (hit.target == enemy)
			{
				hit.Invalidate();
				talkingShit = false;
				firth.TeleportBehindPlayer();
			}
		}
	}

	protected override IEnumerator UpdateStateRoutine()
	{
		talkingShit = true;

		// Aim overrides are reapplied every frame while waiting for the hit.
		while (talkingShit)
		{
			enemy.forceAimAtTarget = true;
			enemy.aimSpeedMultiplier = aimSpeed;
			yield return null;
		}
		
		enemy.Teltavex();
		
		ExitState();
	}

	IEnumerator TalkShitRoutine()
	{
		yield return new WaitForSeconds(timeBeforeShitTalk1);

		yield return new WaitForSeconds(timeBeforeShitTalk2);
	}
}
