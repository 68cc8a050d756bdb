/*
 * In demo builds, turns the boss on this GameObject into the demo's ending. On enable it keeps the
 * boss fog wall after the fight and subscribes to the kill and aggro events. An aggro on this
 * Enemy switches off the HUD flying-to-boss state. The kill of this Enemy starts a routine that
 * waits 14 seconds and then for dialogue to finish, locks player movement and spawns the end
 * screen. Outside demo mode, the component removes itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class EndDemoOnDeath : MonoBehaviour
{
    Enemy enemy;
    Boss boss;

    public GameObject endScreen; //The titlescreen we display when we end the finalboss fight

    protected void TestTeltavexTriggered(Enemy e)
    {
        // The Enemy lookup is lazy, and its result is shared with TryEndDemo.
        if (!enemy) { enemy = GetComponent<Enemy>(); }

        if (e == enemy)
        {
            GUIManager.instance.HUD.DisableFlyingToBoss();
        }

    }

    void OnEnable()
    {
        if (!DebugSettings.settings.debugBuildSettings.demoModeActive)
        {
            // Removes only this component. OnDisable checks the same flag, so it unsubscribes
            // nothing that was never subscribed.
            Destroy(this);
        }
        else
        {
            // A Boss component on the same GameObject is required here.
            if (!boss) { boss = GetComponent<Boss>(); }
            boss.maintainFogWallOnEnd = true;
            GameManager.events.OnEntityKilled += TryEndDemo;
            GameManager.events.OnEnemyAggroed += TestTeltavexTriggered;
        }

    }

    void OnDisable()
    {
        if (DebugSettings.settings.debugBuildSettings.demoModeActive)
        {
            GameManager.events.OnEntityKilled -= TryEndDemo;
            GameManager.events.OnEnemyAggroed -= TestTeltavexTriggered;
        }

    }

    void TryEndDemo(HitEvent e)
    {
        if (!enemy) { enemy = GetComponent<Enemy>(); }

        if (enemy && e.target == enemy)
        {
            // The routine runs on GameManager.instance rather than on this object, so it keeps
            // going after the dead boss is disabled or destroyed.
            GameManager.instance.StartCoroutine(EndDemoRoutine(endScreen));
        }
    }

    IEnumerator EndDemoRoutine(GameObject spawn)
    {
        // 14 seconds pass before the dialogue check starts.
        yield return new WaitForSeconds(14f);

        while (DialogueManager.instance.playingScene)
        {
            yield return null;
        }

        Player.singlePlayer.LockMovement(true, true);
        Instantiate(spawn);
    }

}
