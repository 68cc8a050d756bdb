/*
 * Pairs a stowaway modifier type with its numeric value as one serializable unit.
 */
using System;
using UnityEngine.Serialization;

[Serializable]
public struct StowawayMod
{
    /// <summary>
    /// Unity's FormerlySerializedAs lets data serialized under the field name buffType load into
    /// stowawayModType.
    /// </summary>
    [FormerlySerializedAs("buffType")]
    public StowawayModType stowawayModType;
    public float modValue;
}
