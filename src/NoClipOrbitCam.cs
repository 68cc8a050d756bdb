/*
 * Orbit rig for the no-clip camera: each frame it sits dist units behind transformToFollow along
 * that transform's forward. It then turns by yaw and pitch built up from camera input. It reads
 * input through NoClipCam, and NoClipCam calls SetToStartForward to seed the angles from the
 * gameplay camera. transformToFollow must be assigned before Awake, which reads its position.
 */
using NaughtyAttributes;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class NoClipOrbitCam : MonoBehaviour
{
    public enum LookMode
    {
        Debug,
        SetToPoint,
        Player_Move
    } 
    public Transform   transformToFollow = null;
    public float       dist;
    private Vector3 followPoint;
    public Transform   cameraYRot        = null;



    public       LookMode currentMode = LookMode.Player_Move;
         protected      PlayerInputRewired _input;
    public         float lookSpeed = 10f;
    public         float aimAngleX;
    public         float aimAngleY;
    private static NoClipOrbitCam _orbitCam;
    
    public void ResetDist() { dist = 0f;}

    private void Awake()
    {
        followPoint = transformToFollow.position;
        instance = this;
    }

    private Vector3 followDir
    {
        get => transformToFollow.forward;
    }

    public void Update()
    {
        UpdateFollowPoint();
          // For example, dist 3 puts this transform 3 units behind the follow point, and ResetDist
          // makes the two coincide.
          transform.position = followPoint - followDir*dist;
          UpdateCamLook(currentMode);
    }

    private void LateUpdate()
    {
        
    }

    public PlayerInputRewired input
    {
        get => NoClipCam.noClipCam.input;
    }

    public void UpdateCamLook(LookMode lookMode)
    {
        // Scaling by unscaled delta time keeps looking active at timeScale 0. While mouseUnlinked
        // is set the input is skipped, but the clamp and rotation still apply.
        var axisInput= input.GetCameraAxis()*(lookSpeed*Time.unscaledDeltaTime);
        
        if (!GameManager.instance.mouseUnlinked)
        {
            aimAngleX += axisInput.x;
            aimAngleY -= axisInput.y;
        }

        // Pushing the look axis up lowers the pitch, and in Unity's Euler convention a negative x
        // tilts the view up. The range therefore runs from 85 degrees up to straight down.
        aimAngleY                        = Mathf.Clamp(aimAngleY, -85f, 90f);
        cameraYRot.rotation = Quaternion.Euler(aimAngleY, aimAngleX, 0);
        // Looking along cameraYRot's forward with world up removes any roll.
        transform.rotation  = Quaternion.LookRotation(cameraYRot.forward, Vector3.up);
    }

    /// <summary>
    /// Euler x is pitch and y is yaw; x arrives in 0 to 360 and is wrapped to -180 to 180, so 350
    /// becomes -10.
    /// </summary>
    public void SetToStartForward(in Vector3 eulerAngles)
    {
        aimAngleX = eulerAngles.y;
        aimAngleY = Mathf.DeltaAngle(0f, eulerAngles.x);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(followPoint, transform.position);
        Gizmos.color = Color.green;
        Gizmos.DrawLine(followDir, transform.position);
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(followPoint-followDir, transform.position);

    }


    private void UpdateFollowPoint()
    {
        Vector3 follow = transformToFollow.position;
      
         followPoint = follow;
    }

    public static NoClipOrbitCam instance
    {
       get
       {
           if (_orbitCam == null) _orbitCam = FindObjectOfType<NoClipOrbitCam>();
           return _orbitCam;
       } 
       set => _orbitCam = value;
    }
}
