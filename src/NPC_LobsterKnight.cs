/*
 * An NPCEnemy variant that can play its Anger animation and switches area music whenever
 * EnableTeltavex runs.
 */
using UnityEngine;
using FMODUnity;

public class NPC_LobsterKnight : NPCEnemy
{

    protected void PlayAnger()
    {
        view.anim.Play("Anger");
    }

    public override void EnableTeltavex()
    {
        base.EnableTeltavex();
        AudioManager.StartAreaMusic("Music/Music_SlacktideDark");
    }
}
