/// <summary>
/// On entry, unlocks one progress flag: crossed-threshold, else entered-shallows, else the flag
/// parsed from progressChoice. Threshold wins if both bools are set. A progress check runs
/// afterward when checkProgressOnEntry is set.
/// </summary>
public class SaveTriggerZone : TriggerZone
{
	public bool isThresholdTrigger;

	public bool isShallowsTrigger;

	public ProgressReaderBase.ChoiceEnum progressChoice;

	public bool checkProgressOnEntry;

	public override void EnterZone()
	{
		if (isThresholdTrigger)
		{
			GameManager.instance.activeCrabfile.progressData[ProgressData.ShallowsProgress.CrossedThreshold].unlocked = true;
		}
		else if (isShallowsTrigger)
		{
			GameManager.instance.activeCrabfile.progressData[ProgressData.ShallowsProgress.EnteredShallows].unlocked = true;
		}
		else
		{
			CrabFile.current.progressData[ProgressReaderBase.ParseChoice(progressChoice)].unlocked = true;
		}
		if (checkProgressOnEntry)
		{
			GameManager.events.CheckProgress();
		}
	}
}
