/*
 * Entering the zone saves the game, hides the zone and asks a yes or no question. Yes sets the
 * flag and plays the cutscene. No clears the flag, moves the player back, and re-arms the zone.
 */
using UnityEngine;
using UnityEngine.Events;

public class PointOfNoReturn : TriggerZone
{
    public Transform resetPlayerPosition;
    public YesNoMenuWindow yesNoWindowPrefab;
    public CutsceneContent cutscene;

    void ResetTrigger()
    {
        CrabFile.current.progressData[ProgressData.TrashIslandProgress.PointOfNoReturnActive].unlocked = false;
        Player.singlePlayer.transform.position = resetPlayerPosition.transform.position;

        // EnterZone disabled this object, so it is re-enabled here, and entered is cleared so the
        // zone can trigger again.
        gameObject.SetActive(true);
        entered = false;
    }

    void Proceed()
    {
        CrabFile.current.progressData[ProgressData.TrashIslandProgress.PointOfNoReturnActive].unlocked = true;
        cutscene.ForcePlay();
    }

    public override void EnterZone()
    {
        // The save happens before the player answers.
        GameManager.instance.ForceSave(false);
        string text = LocalizedText.GetText("Prompt_PointOfNoReturn", true);
        var prompt = GUIManager.instance.SpawnWindow(yesNoWindowPrefab) as YesNoMenuWindow;
        prompt.Open(text, new UnityAction(Proceed), new UnityAction(ResetTrigger));

        this.gameObject.SetActive(false);
    }
}
