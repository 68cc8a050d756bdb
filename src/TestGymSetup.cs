/*
 * Prepares the test gym scene. Awake picks the active crab file, and Start publishes the enemy
 * prefab list, adds the gym pause panel and sets the current level to none.
 */
using System.Collections.Generic;
using PelbeLia;
using NaughtyAttributes;
using UnityEngine;

// ReSharper disable once CheckNamespace
// ReSharper disable once InconsistentNaming
public class TestGymSetup : MonoBehaviour
{
    public List<Enemy> _enemyPrefabs = new();

    /// <summary>
    /// Start assigns the serialized list itself rather than a copy, so edits through either field
    /// affect both.
    /// </summary>
    public static List<Enemy> enemyPrefabs = new();
    public CrabFile             activeCrabfile;
    public MenuWindow           FightClubMenu;
    public DropData             testData;
    // Start is called before the first frame update
    private void Start()
    {
       enemyPrefabs = _enemyPrefabs;
        GUIManager.instance.pauseMenu.AddGymPanel();
        print("GYM PANEL ADDED");
        CrabFile.current.locationData.currentLevel = Level.NoLevel;

    }

    // Update is called once per frame
    private void Update()
    {
        // Dev key M fires the player's Riposte animation trigger.
        if (GameManager.DevKeyDown(KeyCode.M))
        {
            Player.singlePlayer.anim.SetTrigger("Riposte");
        }
    }

    private void Awake()
    {
        // A local crab file in the debug settings takes precedence over the one assigned in the
        // inspector.
        if(DebugSettings.settings.localActive != null)
        {
            GameManager.instance.SetActiveCrabfile(DebugSettings.settings.localActive);
        }
        else
        {
            GameManager.instance.SetActiveCrabfile(activeCrabfile);
        }
    }

    private void OnDestroy()
    {
        GUIManager.instance.pauseMenu.RemoveDebugPanel();
    }

    [Button("Init Enemies")]
    public void InitEnemies()
    {
    }
}
