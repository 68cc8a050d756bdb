using UnityEngine;
using NaughtyAttributes;

/// <summary>
/// An area of a level with its own name and music. Entering it makes it the current zone, records
/// both in the save file so a load resumes the same music, and starts that music.
/// </summary>
public class AreaZone : TriggerZone
{
    public static AreaZone currentZone;

    [BoxGroup("Area")] public string zoneName;
    [BoxGroup("Area")] public string areaMusic;

    public override void EnterZone()
    {
        EnterZone(false);
    }

    /// <summary>
    /// immediate cuts the previous music instead of letting it fade out, for entries right after
    /// a load.
    /// </summary>
    public void EnterZone(bool immediate)
    {
        currentZone = this;
        if (CrabFile.current)
        {
            CrabFile.current.SetString("currentAreaZoneName", zoneName);
            CrabFile.current.SetString("currentAreaZoneMusic", areaMusic);
        }
        if (!string.IsNullOrEmpty(areaMusic))
        {
            AudioManager.StartAreaMusic(areaMusic, immediate ? FMOD.Studio.STOP_MODE.IMMEDIATE : FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
        GameManager.events.TriggerAreaZoneEntered(this);
    }

    public static void Reset()
    {
        currentZone = null;
    }
}
