/*
 * Item whose ObtainItem override only asks the game events to check progress.
 */
using UnityEngine;

public class DebugAltSceneChanger : Item
{
    public LevelManager levelManager;

    public override void ObtainItem() {
        GameManager.events.CheckProgress();
    }
}
