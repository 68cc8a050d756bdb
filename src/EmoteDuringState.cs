/*
 * Fires an animator emote trigger with a one-second mini stun after a random wait, drawn from
 * timeToWaitMinMax, that is counted only while the sibling state is current.
 */
using UnityEngine;

public class EmoteDuringState : AIStateHelper
{
	public Vector2 timeToWaitMinMax;
	public string emoteTrigger;
	
	float timer;
	float timeToWait;

	private void Awake()
	{
		ResetTimer();
	}
	private void Update()
	{
		// Outside the state the timer pauses rather than resets.
		if (character.currentAIState == state)
			timer += Time.deltaTime;

		if (timer >= timeToWait)
		{
			Emote();
		}
	}

	private void Emote()
	{
		if (character.hasView && character.view.hasAnim)
		{
			character.view.anim.SetTrigger(emoteTrigger);
			character.SetMiniStun(1f);
		}
		
		ResetTimer();
	}

	private void ResetTimer()
	{
		timer = 0;
		timeToWait = Random.Range(timeToWaitMinMax.x, timeToWaitMinMax.y);
	}
}
