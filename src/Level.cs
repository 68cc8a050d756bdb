/*
 * Lists levels with NoLevel at 0, and MAX, equal to 10, follows the ten members 0 to 9.
 */
using System;

[Serializable]
public enum Level
{
    NoLevel = 0,
    TheShallows = 1,
    NewCarcinia = 2,
    TheOpenOcean = 3,
    TheExpiredGrove = 4,
    Scuttleport = 5,
    PinBarge = 6,
    TheUnfathom = 7,
    TheBleachedCity = 8,
    TrashIsland = 9,
    MAX = 10,
}
