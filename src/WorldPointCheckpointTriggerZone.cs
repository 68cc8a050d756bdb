/*
 * Trigger zone that, on entry, records worldPoint as the spawn point for the loaded level in the
 * current crab file. Any exception is logged rather than thrown.
 */
using PelbeLia;
using NaughtyAttributes;

// ReSharper disable once CheckNamespace
public class WorldPointCheckpointTriggerZone : TriggerZone
{
    public int  worldPoint              = 0;
    public bool ignoreIfSpawningAtMSS = false;
    
    public override void EnterZone()
    {
        try
        {
            // With this flag set, a spawnIn of 0 leaves the saved spawn unchanged.
            if (ignoreIfSpawningAtMSS && CrabFile.current.locationData.spawnIn == 0)
            {
                return;
            }

            var lvl = LevelDirector.instance.loadedLevel;

            CrabFile.current.locationData.SetSpawnWorldPoint(lvl, worldPoint);
        }
        
        catch (System.Exception e)
        {
            Teltavex.LogError(e);
        }
    }

    public override void ExitZone()
    {
    }
}
