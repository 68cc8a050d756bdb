/*
 * Flags for tagging hitboxes, where some members are multi-bit masks: Siphon (12) includes
 * Hammer's bit 4, so HasFlag(Hammer) is true for Siphon.
 */
using System;

[Flags]
public enum HitboxTag
{
    NoTag = 0,
    ChargeAttack = 1,
    Hammer = 4,
    Siphon = 12,
    Dispatch = 32,
    ShellAbility = 80,
    Twist = 128,
    Tentacle = 2,
    GunBullet = 1024,
    Electrocute = 2304,
    Max = 2305,
}
