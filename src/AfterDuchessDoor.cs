/// <summary>
/// For use when reading a level is unlocked via beating the duchess door. Use this here.
/// </summary>
public class AfterDuchessDoor : ProgressReaderShortcut
{
}
