/// <summary>
/// Kinds of shell modifiers valued 0 to 4, from attack bonuses to thorns and vampirism.
/// </summary>
public enum SHELLMODTYPE
{
    BASICATTACKBONUS = 0,
    UMAMIATTACKBONUS = 1,
    UMAMIREGENBONUS = 2,
    THORNS = 3,
    VAMPIRISM = 4,
}
