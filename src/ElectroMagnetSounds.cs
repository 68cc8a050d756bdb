/*
 * Drives a moving magnet's audio from its frame-to-frame speed: an idle loop while still, and a
 * start one-shot plus move and scrape loops once it moves, ending with an end one-shot. Update
 * measures speed, feeds a normalized velocity to the scrape event, and switches a two-state
 * machine through StartMoving and StopMoving, which swap the loops. The emitter follows the
 * player's height.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

public class ElectroMagnetSounds : MonoBehaviour
{
    enum STATE { Stopped, Moving }

    const string velocityParam = "Velocity";

    public string startSound;
    public string endSound;
    public string moveLoop;
    public string idleLoop;
    public string scrapeLoop;

    public float minStartSpeed = 0.3f;
    public float minScrapeSpeed = 1f;
    public float maxScrapeSpeed = 20f;

    STATE state;

    public Transform audioSourceTF;
    /// <summary>
    /// Falls back to this object's own transform when no separate emitter is assigned.
    /// </summary>
    Transform audioSource { get { if (audioSourceTF) return audioSourceTF; return transform; } }

    Vector3 previousPosition;
    int frameEnabled;

    EventInstance scrapeEvent;

    void OnEnable()
    {
        previousPosition = transform.position;
        frameEnabled = Time.frameCount;

        AudioManager.StartLoop(idleLoop, transform);
        scrapeEvent = AudioManager.StartLoop(scrapeLoop, transform);
        scrapeEvent.setParameterByName(velocityParam, 0);
    }

    void OnDisable()
    {
        AudioManager.StopLoop(idleLoop, transform);
        AudioManager.StopLoop(moveLoop, transform);
        AudioManager.StopLoop(scrapeLoop, transform);
    }

    void Update()
    {
        // While loading, and for ten frames after enabling, only the reference position is
        // refreshed, so a spawn or teleport does not read as a speed spike.
        if (GUIManager.instance.IsLoading() || Time.frameCount <= frameEnabled + 10)
        {
            previousPosition = transform.position;
            return;
        }

        if (Player.singlePlayer)
        {
            audioSource.position = new Vector3(transform.position.x,
                Player.singlePlayer.transform.position.y, transform.position.z);

            // Re-centres the emitter on its parent in x and z and clamps its local height to
            // between -40 and -7.
            audioSource.localPosition = new Vector3(0, Mathf.Clamp(audioSource.localPosition.y, -40, -7), 0);
        }

        // Distance moved since last frame divided by frame time gives units per second.
        float speed = Vector3.Distance(previousPosition, transform.position) / Time.deltaTime;
        // Maps speed linearly into 0 to 1; with the defaults 10.5 units per second gives 0.5, and
        // 20 or more gives 1.
        scrapeEvent.setParameterByName(velocityParam, Mathf.InverseLerp(minScrapeSpeed, maxScrapeSpeed, speed));

        // The same minStartSpeed threshold decides both the start and the stop transition.
        if (state == STATE.Stopped)
        {
            if (speed > minStartSpeed)
                StartMoving();
        }
        else if (state == STATE.Moving)
        {
            if (speed < minStartSpeed)
                StopMoving();
        }

        previousPosition = transform.position;
    }


    void StartMoving()
    {
        state = STATE.Moving;

        AudioManager.PlayOneShot(startSound, audioSource.position);
        AudioManager.StartLoop(moveLoop, audioSource);
        scrapeEvent = AudioManager.StartLoop(scrapeLoop, transform);

        AudioManager.StopLoop(idleLoop, audioSource);
    }

    void StopMoving()
    {
        state = STATE.Stopped;

        AudioManager.PlayOneShot(endSound, audioSource.position);
        AudioManager.StopLoop(moveLoop, audioSource);
        AudioManager.StopLoop(scrapeLoop, transform);

        AudioManager.StartLoop(idleLoop, audioSource);
    }
}
