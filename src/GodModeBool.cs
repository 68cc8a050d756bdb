/// <summary>
/// Names the god mode toggles, numbered 0 to 10 in declaration order.
/// </summary>
public enum GodModeBool
{
    AirJump = 0,
    SpamJump = 1,
    FreeUmami = 2,
    FreeGlide = 3,
    FreeCost = 4,
    GrappleAnything = 5,
    FreeFishing = 6,
    DamageDealt = 7,
    CannotBeHit = 8,
    ModifyMoveSpeed = 9,
    CannotBeDamaged = 10,
}
