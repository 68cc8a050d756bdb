/*
 * Sends the player to another level when they enter this trigger. A player hit starts a black-fade
 * load that runs LevelDirector.SwapLevelRoutine for dest and worldIndex, first playing the toilet
 * fall when isToilet is set.
 */
using UnityEngine;

public class LevelChangeGate : MonoBehaviour
{
    public Level dest;
    public int worldIndex;
    public bool isToilet;

    private bool gateTriggered = false;

    
    public void GoToNewLevel()
    {
        PlayerLocationData instance = ScriptableObject.CreateInstance<PlayerLocationData>();
        instance.SetSpawnWorldPoint(dest, worldIndex);
        GUIManager.instance.Load(GUIManager.instance.blackFadeLoaderIllustrated, LevelDirector.SwapLevelRoutine(dest, worldIndex));

        //Refresh AreaMap Data for upcoming level
        AreaMap.RefreshDataMapAsActive();

    }
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player") && !Player.singlePlayer.rb.isKinematic && !gateTriggered)
        {
            // No-clip movement never triggers the gate and leaves the flag unset.
            if (DebugSettings.settings.noClipActive) { return; }
            // The flag blocks repeat entries until ResetTriggered clears it half a second later.
            gateTriggered = true;
            if (isToilet)
            {
                Player.singlePlayer.FallIntoToilet();
            }
            Invoke("ResetTriggered", 0.5f);
            this.GoToNewLevel();
        };
    }
    public void ResetTriggered()
    {
        gateTriggered = false;
    }
}
