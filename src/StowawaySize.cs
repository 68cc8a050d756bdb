/// <summary>
/// Sizes 0 to 2 are unlocked slot or stowaway sizes; PlusPlusPlus, at 3, marks a locked slot.
/// </summary>
public enum StowawaySize
{
    Normal,
    Plus,
    PlusPlus,
    PlusPlusPlus,
}
