/// <summary>
/// Logging categories numbered 0 to 12, with Max at 13 equal to the number of categories.
/// </summary>
public enum LoggerType
{
    Default = 0,
    Misc = 1,
    LevelLoading = 2,
    Combat = 3,
    Crabfile = 4,
    Player = 5,
    UI = 6,
    Nick = 7,
    Audio = 8,
    Localization = 9,
    Cutscenes = 10,
    CombatAnalysis = 11,
    Camera = 12,
    Max = 13,
}
