/*
 * Holds the same three quest flags as Level1 in a separate type, all false by default.
 */
using System;

[Serializable]
public struct Level2
{
    public bool Quest1Complete;
    public bool Quest2Complete;
    public bool Quest3Complete;
}
