/// <summary>
/// Three passenger states: following, riding on the shell, or dropped, valued 0 to 2.
/// </summary>
public enum PassengerState
{
    Follow = 0,
    OnShell = 1,
    Dropped = 2,
}
