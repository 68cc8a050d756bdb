/*
 * Exposes the most recently awakened instance statically and passes a single play request on to
 * its cutscene content.
 */
using PelbeLia;
using UnityEngine;
using UnityEngine.Playables;

public class CutsceneSingleton : MonoBehaviour
{
    public static CutsceneSingleton instance;
    public CutsceneContent content;

    private bool played;

    private void Awake()
    {
        CutsceneSingleton.instance = this;
    }
    public void ForcePlay()
    {
        // Plays at most once per instance; with no content set, nothing happens and a later call
        // can still play.
        if (!played && content)
        {
            content.ForcePlay();
            played = true;
        }
    }

    public void RemoveAndDestroyShell()
    {
        Teltavex.LogError("DOES THIS HAPPEN");
        Player.singlePlayer.RemoveAndDestroyShell();
    }
}
