/// <summary>
/// World unlock identifiers given explicit values in hundreds, starting at 100 instead of 0.
/// </summary>
public enum SkillWorldUnlocks
{
    BasicFork = 100,
    String = 200,
    BarbedHooks = 300,
    LurePouch = 400,
    BloodstarLimb = 500,
    OldWorldWhorl = 600,
    HeartkelpSprout = 600,
}
