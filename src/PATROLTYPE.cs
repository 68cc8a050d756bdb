/// <summary>
/// Names patrol modes 0 to 7, ending with SPOT at 6 and NONE at 7.
/// </summary>
public enum PATROLTYPE
{
    RETURNTOHOME = 0,
    PINGPONG = 1,
    LOOP = 2,
    FOLLOWPLAYER = 3,
    WANDER = 4,
    DONOTHING = 5,
    SPOT = 6,
    NONE = 7,
}
