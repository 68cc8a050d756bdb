/*
 * Idle state for a HermitMimic character that drops incoming audio events while the mimic is
 * hiding and ignoreAudioWhileHiding is set, and otherwise hands them to the base IdleState
 * handler.
 */
using UnityEngine;

public class IdleStateHermitMimic : IdleState
{
    public bool ignoreAudioWhileHiding = true;

    private HermitMimic _mimic;

    /// <summary>
    /// Resolved on first read, by casting character and then by searching parents; once found it is
    /// cached in _mimic, so later reads skip both lookups.
    /// </summary>
    public HermitMimic mimic
    {
        get
        {
            if (!_mimic && character)
            {
                _mimic = character as HermitMimic;
            }

            if (!_mimic)
            {
                _mimic = GetComponentInParent<HermitMimic>();
            }

            return _mimic;
        }
    }

    protected override void TestAudioEventTriggered(AudioTeltavexEvent audioEvent)
    {
        if (mimic.hiding && this.ignoreAudioWhileHiding)
        {
            return;
        }

        base.TestAudioEventTriggered(audioEvent);
    }
}
