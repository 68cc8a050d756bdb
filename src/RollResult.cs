/*
 * Bundles the outcome of a roll: the object to spawn, a bool result, and the integer value rolled.
 */
using UnityEngine;

public struct RollResult
{
    public GameObject spawn;
    public bool rollResult;
    public int rollValue;
}
