/// <summary>
/// Picking this item up also unlocks the pearl-picked-up progress flag and rechecks progress.
/// </summary>
public class SlacktideFalls : Item
{
	public override void ObtainItem()
	{
		base.ObtainItem();
		GameManager.instance.activeCrabfile.progressData[ProgressData.ShallowsProgress.PearlPickedUp].unlocked = true;
		GameManager.events.CheckProgress();
	}
}
