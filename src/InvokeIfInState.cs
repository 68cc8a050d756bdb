/*
 * Invokes the named method on the character once per stay in the sibling state, after timeToWait
 * seconds; leaving resets the timer.
 */
using UnityEngine;

public class InvokeIfInState : AIStateHelper
{
	public float timeToWait;

	public string methodToInvoke;

	private float t;
	private bool ran;
	void Update()
	{
		if (state.character.currentAIState == state)
		{
			t+= Time.deltaTime;

			if (!ran && t > timeToWait)
			{
				ran = true;
				state.character.Invoke(methodToInvoke, 0);
			}
		}
		else
		{
			t = 0;
			ran = false;
		}
	}
}
