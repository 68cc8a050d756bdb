/// <summary>
/// Adds nothing to ProgressReaderShortcut; it is a separate type for this gate.
/// </summary>
public class FallenSlacktideMainGate : ProgressReaderShortcut
{
}
