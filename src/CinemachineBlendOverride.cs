using Cinemachine;
using UnityEngine;

/// <summary>
/// A one-shot blend for the next camera change, stamped with the frame it was made on so a
/// waiter can tell it apart from a newer override.
/// </summary>
public class CinemachineBlendOverride
{
    public readonly CinemachineBlendDefinition blendDefinition;
    public readonly int frameCreated;

    public CinemachineBlendOverride(CinemachineBlendDefinition blendDefinition)
    {
        this.blendDefinition = blendDefinition;
        frameCreated = Time.frameCount;
    }

    public override string ToString() => $"{blendDefinition.m_Style} {blendDefinition.m_Time}s (frame {frameCreated})";
}
