/*
 * Stops all music through AudioManager, allowing it to fade out.
 */
using UnityEngine;
using FMOD.Studio;

public class StopMusic : MonoBehaviour
{
    public void StopTheMusic()
    {
        AudioManager.StopAllMusic(STOP_MODE.ALLOWFADEOUT);
    }
}
