/*
 * On entry, teleports Firth in front of the player when the target is farther than
 * firthTeleportDistance, or, with teleportAwayFromPlayer, away when it is closer. Example: with
 * distance 10, a target 14 away and away-mode off, Firth teleports in front.
 */
using NaughtyAttributes;

public class FirthMeleeAttackState : MeleeAttackState
{
	[BoxGroup("Firth")]
	public Firth firth;
	[BoxGroup("Firth")]
	public float firthTeleportDistance = 10f;
	[BoxGroup("Firth")]
	public bool teleportAwayFromPlayer;
	public override void EnterState()
	{
		base.EnterState();

		if (!teleportAwayFromPlayer)
		{
			if (enemy.vectorToTeltavexTarget.magnitude > firthTeleportDistance)
			{
				firth.TeleportInfrontOfPlayer();
			}
		}
		else
		{
			if (enemy.vectorToTeltavexTarget.magnitude < firthTeleportDistance)
            {
                firth.TeleportAwayFromPlayer();
            }
		}
	}
}
