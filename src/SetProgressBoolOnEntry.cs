/*
 * On the global state-entered event naming the sibling state, unlocks the chosen progress entry in
 * the current save, optionally refreshes dialogue flags, and with setOnce disables itself.
 */
using UnityEngine;

public class SetProgressBoolOnEntry : AIStateHelper
{
	public bool setOnce = true;
	public ProgressReaderBase.ChoiceEnum progressChoice;
	public bool refreshDialogueOnSet;

	protected override void OnEnable()
	{
		base.OnEnable();

		GameManager.events.OnStateEntered += TestStateEntered;
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		GameManager.events.OnStateEntered -= TestStateEntered;
	}

	private void TestStateEntered(AIState newState)
	{
		if (newState == state)
		{
			CrabFile.current.progressData[ProgressReaderBase.ParseChoice(progressChoice)].unlocked = true;

			//update prog data
			if (refreshDialogueOnSet)
			{
				DialogueManager.instance.UpdateInkProgressFlags(CrabFile.current.progressData);
			}

			// Disabling runs OnDisable, which drops both event subscriptions.
			if (setOnce)
				enabled = false;
		}
	}
}
