/*
 * While the sibling state is current, makes it the character's default state.
 */
using UnityEngine;

public class SetStateAsDefault : AIStateHelper
{

	private void Update()
	{
		if (character.currentAIState == state)
		{
			character.p_defaultState = state;
		}
	}
}
