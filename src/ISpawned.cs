/// <summary>
/// Contract letting a spawned object respond to a hit through the HitEvent it receives.
/// </summary>
public interface ISpawned
{
    void HitSomething(HitEvent e);
}
