/*
 * Pause-menu panel of test-gym shortcuts. Most actions close the pause menu and then act on the
 * scene. They open the fight club window from the scene's TestGymSetup, or reload, despawn or
 * toggle the brain of an Encounter that is found once and cached in e. TestLuck rolls the setup's
 * test data 100 times and scatters each successful spawn around the player.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using Rewired;

public class TestGymPanel : MenuWindow
{
    Event pressed;

    protected Rewired.ReInput.PlayerHelper _input;
    public Rewired.ReInput.PlayerHelper input
    {
        get
        {
            return _input;
        }
        protected set
        {
            _input = value;
        }
    }
    /// <summary>
    /// Found with FindObjectOfType on first use and reused by later calls.
    /// </summary>
    Encounter e;

    protected override void Awake()
    {
        base.Awake();

        // ReInput.players is stored for later access through the input property.
        input = ReInput.players;
    }
   
    public void OpenFightclubMenu()
    {
        GUIManager.instance.ForceClosePauseMenu();
        TestGymSetup s = FindObjectOfType<TestGymSetup>();
        GUIManager.instance.SpawnWindow(s.FightClubMenu);
    }
    public void RespawnLastEncounter()
    {
        if (e == null)
        {
            e = FindObjectOfType<Encounter>();
        }
        e.ReloadEncounter();
        GUIManager.instance.ForceClosePauseMenu();
    }
    public void ClearEncounterPit()
    {
        if (e == null)
        {
            e = FindObjectOfType<Encounter>();
        }
        e.DespawnEncounter();
        GUIManager.instance.ForceClosePauseMenu();
    }
    public void TestLuck()
    {
        GUIManager.instance.ForceClosePauseMenu();

        int i = 0;

        // Each roll looks up TestGymSetup again. A successful spawn is placed at a random offset
        // of up to 5 units on x and z from the player, at the player's height.
        for (int x = 0; x < 100; x++)
        {
            RollResult r = FindObjectOfType<TestGymSetup>().testData.Roll();
            if (r.spawn != null)
            {
                i += r.rollValue;
                if (r.rollResult && this.gameObject != null && r.spawn != null)
                {
                    Vector3 pos = new Vector3(Player.singlePlayer.transform.position.x + Random.Range(-5.0f, 5.0f), Player.singlePlayer.transform.position.y, Player.singlePlayer.transform.position.z + Random.Range(-5.0f, 5.0f));

                    r.spawn.transform.SetPositionAndRotation(pos, Quaternion.identity);
                }
            }
        }
        // Integer division by 100 over all 100 rolls, so a total of 250 gives 2.
        i /= 100;
    }

    public void ToggleBrain()
    {
        if (e == null)
        {
            e = FindObjectOfType<Encounter>();
        }
        e.ToggleBrain();
        GUIManager.instance.ForceClosePauseMenu();

    }
}
