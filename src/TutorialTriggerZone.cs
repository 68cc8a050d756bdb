using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;

public class TutorialTriggerZone : TriggerZone
{
	[BoxGroup("Mini Prompt")]
	public bool hasMiniPrompt;
	[ShowIf("hasMiniPrompt")]
	[BoxGroup("Mini Prompt")]
	public TutorialCollection.Tutorials tutorial;

	[BoxGroup("Showstopper")]
	public bool hasShowstopper;
	[ShowIf("hasShowstopper")]
	[BoxGroup("Showstopper")]
	public TutorialCollection.Tutorials showstopper;

	[BoxGroup("Dialogue")]
	public string chatterBeforeTutorial;
	public bool HasChatter => !string.IsNullOrEmpty(chatterBeforeTutorial);
	[ShowIf("HasChatter")]
	[BoxGroup("Dialogue")]
	public bool destroyIfSeenChatter = false;

	public bool seen;

	/// <summary>
	/// Destroys the whole object when the tutorial is already seen in either seen-state, or when
	/// its lead-in chatter has already played and destroyIfSeenChatter is set.
	/// </summary>
	private void OnEnable()
	{
		// If we've seen the tutorial, remove this trigger.
		if (CrabFile.IsTutorialSeen(tutorial.ToString(), true) || CrabFile.IsTutorialSeen(tutorial.ToString(), false)
			|| (HasChatter && destroyIfSeenChatter && DialogueManager.SeenDialogue(chatterBeforeTutorial)))
		{
			Destroy(gameObject);
		}
	}

	public override void EnterZone()
	{
		// Runs on GameManager so the routine survives this zone being destroyed by destroyOnEnter.
		GameManager.instance.StartCoroutine(DisplayTutorialRoutine());
	}

	IEnumerator DisplayTutorialRoutine()
	{
		if (!string.IsNullOrEmpty(chatterBeforeTutorial))
		{
			DialogueManager.instance.StartChatter(chatterBeforeTutorial);
			// src: https://answers.unity.com/questions/1495047/startcoroutine-causes-the-first-yield-return-null.html
			// If a Coroutine calls StartCoroutine and then yields the new Coroutine,
			// only the first statement of the inner coroutine will get run within a single frame.
			yield return null;
			// Wait for chatter to be over
			while (DialogueManager.instance.playingScene)
				yield return null;

			yield return new WaitForSeconds(0.5f);  // Give player a moment to breathe
		}

		if (!seen)
		{
			// The seen-check uses the showstopper's own seen flag.
			if (hasShowstopper && !CrabFile.IsTutorialSeen(showstopper.ToString(), false))
			{
				TutorialPopup.ActivatePopUp(showstopper, 0, false, false, false);
				yield return null;
				// The showstopper popup pauses time; wait until it is dismissed and timeScale is
				// back above zero.
				while (Time.timeScale == 0)
					yield return null;
			}

			if (hasMiniPrompt)
				GUIManager.instance.HUD.SpawnTutorialSidePrompt(tutorial);

			// seen stops a repeat within this instance only; it is not saved.
			seen = true;
		}
	}
}
