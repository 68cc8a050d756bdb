/*
 * Plays sounds for a moving object from its frame-to-frame speed. An idle loop runs while it is
 * stopped and a move loop while it moves, with optional one-shots at each change. Two speed
 * thresholds keep it from flickering between states. Checks are held off during loading and for
 * the first 10 frames after enabling.
 */
using NaughtyAttributes;
using UnityEngine;


public class MovingObjectSounds : MonoBehaviour
{    
    protected enum STATE { Stopped, Moving }
    
    
    public string startSound;    
    public string endSound;    
    public string moveLoop;  
    public string idleLoop;

    public Transform sourceSpot = null;

    [SerializeField, ReadOnly] protected STATE state;
    protected Vector3 previousPosition;
    protected int frameEnabled;
    
    /// <summary>
    /// The start and stop thresholds differ. Example: at 0.28 it stays in whatever state it is
    /// already in; above 0.3 it starts and below 0.25 it stops.
    /// </summary>
    public float minStartSpeed = 0.3f; //The minimum speed required to start the moving sound
    public float maxStopSpeed = 0.25f; //The maximum speed required to stop the moving sound

    [ReadOnly] public float speed;
    public bool playStartAndStopSounds = true;
    
    private void OnEnable() {
        previousPosition = transform.position;
        frameEnabled = Time.frameCount;
        // Defaults the sound position to this object when none is assigned.
        if (!sourceSpot) { sourceSpot = transform; }
        AudioManager.StartLoop(idleLoop, sourceSpot);
    }

    private void OnDisable() {
        AudioManager.StopLoop(idleLoop, sourceSpot);
        AudioManager.StopLoop(moveLoop, sourceSpot);
    }

    protected virtual void UpdateMoving() {
        // Speed is units per second from one frame's movement: 0.01 units in 0.02 s gives 0.5,
        // above the start threshold.
        speed = (Vector3.Distance(previousPosition, transform.position) / Time.deltaTime);
        if (state == STATE.Stopped) {
            if (speed > minStartSpeed)
                StartMoving();
        }
        else if (state == STATE.Moving)
            if (speed < maxStopSpeed)
                StopMoving();

    }

    void Update()
    {
        // previousPosition updates even on skipped frames, so the first measured speed covers one
        // frame rather than the whole wait.
        if ((!GUIManager.instance.IsLoading()) && (Time.frameCount > frameEnabled + 10)) {
            UpdateMoving();
        }
        //Gives time for things to load before triggering the sounds
        previousPosition = transform.position;
    }

    protected void StartMoving()
    {
        state = STATE.Moving;
        if(playStartAndStopSounds)
            AudioManager.PlayOneShot(startSound,gameObject);
        // Swaps loops on each change, so at most one of the idle and move loops runs after a
        // transition.
        AudioManager.StartLoop(moveLoop, sourceSpot);
        AudioManager.StopLoop(idleLoop, sourceSpot);
    }

    protected void StopMoving()
    {
        state = STATE.Stopped;
        if (playStartAndStopSounds)
            AudioManager.PlayOneShot(endSound, gameObject);
        AudioManager.StopLoop(moveLoop, sourceSpot);
        AudioManager.StartLoop(idleLoop, sourceSpot);
    }
}
