/*
 * Forwards animation events to the camera, time and audio systems. Each public method passes its
 * event parameter on to CameraController, GameManager or AudioManager, or toggles its own object.
 */
using System;
using UnityEngine;
using Action = System.Action;

public class AnimatorEventHelper : MonoBehaviour
{
    public GameObject overrideAudioTransform;

    // For triggering camera shake, SFX, etc in response to animation cue
    public void Earthquake(AnimationEvent e)
    {
        // Reads both the integer and the float parameter from the animation event.
        CameraController.instance.Earthquake(e.intParameter, e.floatParameter);
    }

    public void Shake(float f)
    {
        CameraController.instance.Shake(f);
    }

    public void Rumble(float f)
    {
        CameraController.instance.Rumble(f);
    }

    public void ProximityShake(float f)
    {
        // Passes this object's position along with the strength.
        CameraController.instance.ProximityShake(f, transform.position);
    }

    public void ShakeDownward(float f)
    {
        CameraController.instance.Shake(f, Vector3.down);
    }

    public void ProximityShakeDownward(float f)
    {
        CameraController.instance.ProximityShake(f, transform.position, Vector3.down);
    }

    public void AddSlowMo(float f)
    {
        // The first argument is fixed at 0.2, and the event value goes second.
        GameManager.instance.SlowMo(0.2f, f);
    }

    public void PlaySound(string eventString)
    {
        // Skipped silently while one-shots are disabled; PlaySoundForced bypasses this check.
        if (!AudioManager.canPlayOneShots){
            return;
        }

        PlaySoundForced(eventString);
    }

    public void PlaySoundForced(string eventString){
        // The sound is attached to the override object when one is set, otherwise to this one.
        AudioManager.PlayOneShotSource(eventString, overrideAudioTransform != null ? overrideAudioTransform : gameObject);

    }

    // For benign states, i.e. attack release
    public void Activate()
    {
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }
}
