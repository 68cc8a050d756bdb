/// <summary>
/// Seven effect kinds, implicitly numbered 0 to 6 in listed order.
/// </summary>
public enum TextEffectType
{
    Jitter,
    MegaJitter,
    Sine,
    Gunk,
    Umami,
    Whorl,
    Bleached,
}
