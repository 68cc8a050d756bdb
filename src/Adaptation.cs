/// <summary>
/// Names the adaptation abilities with consecutive integer values from 0 to 7.
/// </summary>
public enum Adaptation
{
    BobbitTrap = 0,
    BubbleBullet = 1,
    Eelectrocute = 2,
    MantisPunch = 3,
    RoyalWave = 4,
    SnailSanctum = 5,
    SpectralTentacle = 6,
    UrchinToss = 7,
}
