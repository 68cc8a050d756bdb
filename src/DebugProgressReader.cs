/*
 * Progress reader whose state update does nothing, so progress changes leave it alone.
 */
using UnityEngine;

public class DebugProgressReader : ProgressReaderBase
{
    public override void UpdateState(ProgressData data)
    {
    }
}
