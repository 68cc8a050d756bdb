/// <summary>
/// Uninitialized is zero, so a mode that was never set reads as Uninitialized.
/// </summary>
public enum TrackingMode
{
    Uninitialized = 0,
    DoNothing = 1,
    Default = 2,
    Platforming = 3,
    Aiming = 4,
    Climbing = 5,
    Grappling = 6,
    Fishing = 7,
    Focusing = 8,
    JuicedSpearThrow = 9,
    DeathPit = 10,
}
