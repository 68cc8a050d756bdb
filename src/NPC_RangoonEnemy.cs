/*
 * An NPC that turns into a chasing enemy: it waits half a second, wakes the Enemy component,
 * starts chase music and pathfinds ahead. It also records the configured choice as a progress
 * flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class NPC_RangoonEnemy : NPC
{
    public ProgressReaderBase.ChoiceEnum choice;

    /// <summary>
    /// Reads the Crab component on this object and turns its leg controller on.
    /// </summary>
    public void EnableIK()
    {
        GetComponent<Crab>().legController.active = true;
    }

    protected void RunAtPlayer()
    {
        StartCoroutine(RunAtPlayerRoutine());
    }

    /// <summary>
    /// The enemy pathfinds to a point 10 units along the normalized look direction. Example:
    /// position (5,0,5) and lookVector (0,0,2) give a target of (5,0,15). The NPC component is then
    /// disabled and a progress check raised so listeners see the new flag.
    /// </summary>
    IEnumerator RunAtPlayerRoutine()
    {
        yield return new WaitForSeconds(0.5f);
        Enemy enemy = GetComponent<Enemy>();
        if(enemy)
        {
            enemy.ReAwaken();
        }
        AudioManager.StartAreaMusic("Music/IntroCutscene/Music_Chase_2");
        enemy.lookVector = lookVector;
        enemy.pathfindingTarget = transform.position + lookVector.normalized * 10;
        enemy.pathfinding = true;
        enabled = false;
        CrabFile.current.progressData[ProgressReaderBase.ParseChoice(choice)].unlocked = true;
        GameManager.events.CheckProgress();
    }

}
