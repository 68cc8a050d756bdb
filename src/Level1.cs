/*
 * Serializable holder for three quest completion flags, each false by default.
 */
using System;

[Serializable]
public struct Level1
{
    public bool Quest1Complete;
    public bool Quest2Complete;
    public bool Quest3Complete;
}
