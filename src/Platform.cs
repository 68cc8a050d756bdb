/// <summary>
/// Target platforms as integer values 0 to 4, with Playstation5 as its own member apart from
/// Playstation.
/// </summary>
public enum Platform
{
    PC = 0,
    Xbox = 1,
    Playstation = 2,
    Switch = 3,
    Playstation5 = 4,
}
