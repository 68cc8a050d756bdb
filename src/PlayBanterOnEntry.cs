using UnityEngine;

public class PlayBanterOnEntry : AIStateHelper
{
	public string banterIndex;

	public PlayBanterOnEntry[] requiredPreviousBanter;

	public float minFightTime;

	[HideInInspector]
	protected bool played;

	Enemy enemy;
	private void TryPlayBanter(AIState state)
	{
		// Plays once, only after enough teltavex time and only when every listed earlier banter has
		// played.
		if (!played && enemy.currentAIState == state && enemy.timeSpentTeltavex >= minFightTime)
		{
			foreach (PlayBanterOnEntry banter in requiredPreviousBanter)
			{
				if (!banter.played)
					return;
			}
			
			DialogueManager.instance.StartFightBanter(banterIndex);
			played = true;
		}
	}
}
