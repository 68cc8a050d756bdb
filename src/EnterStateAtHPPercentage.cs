/*
 * When the living character is in previousState at or below the health ratio, sets the sibling
 * state as next, breaks in with temporary invincibility, enters it and disables itself, so it
 * fires once.
 */
using UnityEngine;

public class EnterStateAtHPPercentage : AIStateHelper
{
	[Range(0,1)]
	public float percentage;
	public float makeInvincible = 5;
	public AIState previousState;

	private void Update()
	{
		if (!character.dead && character.currentAIState == previousState && character.healthRatio <= percentage)
		{
            character.currentAIState.OverrideNextState(state);
			character.currentAIState.Break();
			character.MakeInvincible(makeInvincible);
			state.EnterState();
			enabled = false;
		}
	}
}
