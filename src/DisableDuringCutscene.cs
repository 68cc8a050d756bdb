/*
 * Hides its GameObject while a cutscene plays and shows it again when the cutscene ends, using the
 * events on GameManager.events.
 */
using UnityEngine;

public class DisableDuringCutscene : MonoBehaviour
{
    /// <summary>
    /// Subscribing here rather than in OnEnable keeps the handlers attached while the object is
    /// inactive; otherwise deactivation would unhook OnCutsceneEnded and the object would never
    /// come back.
    /// </summary>
    private void Awake()
    {
        GameManager.events.OnCutsceneStarted += OnCutsceneStarted;
        GameManager.events.OnCutsceneEnded += OnCutsceneEnded;
    }

    private void OnDestroy()
    {
        GameManager.events.OnCutsceneStarted -= OnCutsceneStarted;
        GameManager.events.OnCutsceneEnded -= OnCutsceneEnded;
    }

    private void OnCutsceneStarted(CutsceneContent content)
    {
        gameObject.SetActive(false);
    }

    private void OnCutsceneEnded(CutsceneContent content)
    {
        gameObject.SetActive(true);
    }
}
