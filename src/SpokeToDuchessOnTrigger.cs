/// <summary>
/// Trigger unlocks the string-quest progress flag and requests a progress check; UpdateState hides
/// this object once that flag is set.
/// </summary>
public class SpokeToDuchessOnTrigger : ProgressReaderBase
{
    public void Trigger()
    {
        CrabFile.current.progressData[ProgressData.ShallowsProgress.GotStringQuest].unlocked = true;
        GameManager.events.CheckProgress();
    }

    public override void UpdateState(ProgressData data)
    {
        bool value = data[ProgressData.ShallowsProgress.GotStringQuest].unlocked;

        gameObject.SetActive(!value);
    }
}
