/// <summary>
/// Ranks hit weights, but the values jump from 5 to 10, so 6 through 9 match no member.
/// </summary>
public enum HITWEIGHT
{
    Phantom = 0,
    Default = 1,
    Heavy = 2,
    UltraHeavy = 3,
    GrabPummel = 4,
    MultiHit = 5,
    FalconPunch = 10,
    Shock = 11,
    Medium = 12,
}
