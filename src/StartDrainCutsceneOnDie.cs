/*
 * When the entity dies, sets the save's spawn point to TheUnfathom point 0 and changes to that
 * level.
 */
using UnityEngine;

public class StartDrainCutsceneOnDie : TriggerOnDie
{
    public CutsceneContent cutscene;

    protected override void Trigger()
    {
        SwapLevel();
    }

    protected void SwapLevel()
    {
        CrabFile.current.locationData.SetSpawnWorldPoint(Level.TheUnfathom, 0);
        LevelDirector.instance.ChangeLevel(Level.TheUnfathom);
    }
}
