/*
 * Holds one static active respawn point shared by all instances. Start clears it, snaps the point
 * to the ground below and caches its position and flat facing. Respawn either writes the spawn
 * location into the save data directly, or, with useMoonJelly, stores the corpse location and asks
 * a yes or no question. The answer sets or reverts the spawn data, and then ChoiceComplete closes
 * the prompt.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;

public class RespawnSpawnPoint : MonoBehaviour
{
    [ReadOnly] public MenuWindow prompt;
    [ReadOnly] public YesNoMenuWindow spawnedPrompt;

    [ReadOnly] public bool waitingForAnswer;

    [ReadOnly] public bool loadAtMoonJelly;

    public static RespawnSpawnPoint activePoint { get => _rsp; set => _rsp = value; }

    public bool useMoonJelly;

    private static RespawnSpawnPoint _rsp;

    [ReadOnly] public Vector3 worldPos;
    [ReadOnly] public Vector3 forward;

    public LayerMask layerMask;

    void Start()
    {
        // Every point clears the shared activePoint in its Start, so a point must be made active
        // after all Starts have run.
        SetPointNull();
        SnapToSurface();
        UpdateWorldPos();
    }

    [Button("Debug: Set Point Active")]
    public void SetPointActive(bool choice = true)
    {
        if (choice)
        {
            activePoint = this;
        }
        else
        {
            // Passing false clears activePoint only if this point holds it.
            if (activePoint == this)
                activePoint = null;
        }
    }
    [Button("Debug: Set Point Null")]
    public void SetPointNull()
    {
        activePoint = null;
    }

    public void Respawn()
    {
        if (useMoonJelly)
        {
            CrabFile.current.SetVector3("corpseLocation", this.transform.position);
            SpawnPrompt();
        }
        else
        {
            CrabFile.current.locationData.spawnPos = this.transform.position;
            CrabFile.current.locationData.spawnFDir = Util.ZeroY(this.transform.forward);

            CrabFile.current.locationData.SetSpawnIn(PlayerLocationData.SpawnIn.AnyPos);
        }
    }

    public void SpawnPrompt()
    {
        // Only the active point opens a prompt, so activePoint.prompt on the next line is this
        // point's own prompt.
        if (RespawnSpawnPoint.activePoint != this)
            return;
        spawnedPrompt = GUIManager.instance.SpawnWindow(activePoint.prompt) as YesNoMenuWindow;

        if (spawnedPrompt)
        {
            spawnedPrompt.yesEvent.AddListener(IfYes);
            spawnedPrompt.NoEvent.AddListener(IfNo);
        }

        // waitingForAnswer is set even when the spawned window is not a YesNoMenuWindow.
        waitingForAnswer = true;
    }
    public void IfYes()
    {
        loadAtMoonJelly = true;
        CrabFile.current.locationData.useMoonJellyport = true;

        CrabFile.current.locationData.SetSpawnIn(PlayerLocationData.SpawnIn.AnyPos);
        CrabFile.current.locationData.spawnPos = transform.position;
        CrabFile.current.locationData.spawnFDir = transform.forward;
        
        print("Yes Was Answered");
        ChoiceComplete();
    }
    public void IfNo()
    {
        loadAtMoonJelly = false;
        // The spawn mode is reverted only when it is AnyPos, which IfYes and Respawn set.
        if(CrabFile.current.locationData.spawnIn == PlayerLocationData.SpawnIn.AnyPos) 
        {
            CrabFile.current.locationData.RevertSpawnIn();
        }

        CrabFile.current.locationData.useMoonJellyport = false;
        print("No Was Answered");
        ChoiceComplete();
    }

    /// <summary>
    /// spawnedPrompt must be set; it is when this runs from the prompt's listeners.
    /// </summary>
    public void ChoiceComplete()
    {
        waitingForAnswer = false;

        spawnedPrompt.yesEvent.RemoveAllListeners();
        spawnedPrompt.Close();
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawRay(transform.position, -transform.up * 40);

        Gizmos.color = Color.green;
        Gizmos.DrawSphere(transform.position, 1);

        Gizmos.color = Color.blue;
        Gizmos.DrawRay(transform.position, transform.forward * 4);
    }

    [Button]
    public void SnapToSurface()
    {
        RaycastHit hit;
        // Casts up to 40 units along the point's own down, against layerMask only. On a hit, the
        // point moves 1 unit above the surface along its up; with no hit, it stays where it is.
        if (Physics.Raycast(transform.position, transform.TransformDirection(-Vector3.up), out hit, 40, layerMask))
        {
            Debug.DrawRay(hit.point, hit.normal * 1, Color.yellow);
            transform.position = hit.point + transform.up * 1;
        }
    }

    [Button]
    public void UpdateWorldPos()
    {
        var point = transform;
        worldPos = point.position;
        // The facing is flattened to the horizontal plane.
        forward = Util.ZeroY(point.forward);
    }

    [Button]
    public void Debug_TestPoint()
    {
        // Activates this point and then kills the player so a respawn here can be tested.
        SetPointActive();
        DebugManager.instance.KillPlayer();
    }

    [Button]
    public void Debug_AlignViews()
    {
        Player.singlePlayer.SnapLook(transform.forward);
    }
}
