/*
 * When the player enters, shows the configured tutorial side prompt and lifts the player's jump
 * block.
 */
using UnityEngine;

public class TutorialTriggerZoneJump : TriggerZone
{
	public TutorialCollection.Tutorials tutorial;

	public override void EnterZone()
	{
		GUIManager.instance.HUD.SpawnTutorialSidePrompt(tutorial);
		Player.singlePlayer.jumpBlocked = false;
	}
}
