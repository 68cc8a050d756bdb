/*
 * On state entry, shows the tutorial popup when it is unseen and the character's health ratio is
 * at or below HPrequirement.
 */
using UnityEngine;

public class PlayTutorialOnEntry : AIStateHelper
{
	public TutorialCollection.Tutorials tutorial;

	[Range(0,1)]
	public float HPrequirement;
	
	protected override void OnStateEntered()
	{
		if (state.character.healthRatio <= HPrequirement && !CrabFile.IsTutorialSeen(tutorial.ToString()))
		{
			TutorialPopup.ActivatePopUp(tutorial);
		}
	}
}
