/*
 * Debug free-fly camera that hides or carries the player and moves its own transform from movement
 * input. SetNoClipActive is the entry point: it writes the mode into DebugSettings, sets up the
 * player through SetPlayerActive and, when turning on, rebuilds the Cinemachine camera under
 * NoClipOrbitCam with ResetCamera. Update reads input, takes this frame's displacement from
 * AdjustVelocity and applies it. In SnapToCam mode it also keeps the player pinned to krilOffset.
 * Turning off lowers the camera's priority and deactivates the parent object.
 */
using System;
using Cinemachine;
using NaughtyAttributes;
using Rewired;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;

// ReSharper disable once CheckNamespace
public class NoClipCam : MonoBehaviour
{
    /// <summary>
    /// SnapToCam parents the player to krilOffset, On frees the player in the world, and Off hides
    /// the player. Every mode blocks controls and enables god mode.
    /// </summary>
    public enum KrilMode
    {
        SnapToCam,
        On,
        Off
    }

    public CinemachineVirtualCamera           cam;
    public PostProcessLayer                   pp;
    public Transform                          krilOffset;
    private static NoClipCam                  _noClipCam;
    protected      PlayerInputRewired         _input;
    private        Vector3                    moveDir;
    private        Vector3                    noCamInput;
    private        bool                       active;
    public static  NoClipCam                  noClipCam
    {
        get
        {
            if (_noClipCam == null) _noClipCam = FindObjectOfType<NoClipCam>();

            return _noClipCam;
        }
        set => _noClipCam = value;
    }

    /// <summary>
    /// Falls back to the player's input on first read, so Update needs Player.singlePlayer if Awake
    /// found none.
    /// </summary>
    public PlayerInputRewired input
    {
        get
        {
            if (_input == null)
            {
                _input = Player.singlePlayer.input;
            }

            return _input;
        }
        protected set => _input = value;
    }
    private void OnEnable()
    {
        if (cam == null)
        {
            cam = GetComponentInChildren<CinemachineVirtualCamera>();
        }
        noClipCam = this;
    }

    /// <summary>
    /// An earlier instance's whole GameObject is destroyed, so only this one keeps reading input.
    /// </summary>
    private void Awake()
    {
        if (noClipCam != null && noClipCam != this)
        {
            Destroy(noClipCam.gameObject);
        }

        noClipCam = this;

        if (Player.singlePlayer)
        {
            input = Player.singlePlayer.input;
        }
    }

    [Button]
    public void ToggleNoClipCam()
    {
        active = !active;

        SetNoClipActive(active);
    }

    public void SetNoClipActive(bool noClipOn)
    {
        DebugSettings.settings.noClipActive = noClipOn;

        
        // Turning on always starts in SnapToCam, whatever mode was stored. The HUD follows its
        // saved visibility setting.
        if (noClipOn)
        {
            DebugSettings.settings.noClipKrilMode = KrilMode.SnapToCam;
            SetPlayerActive(true, DebugSettings.settings.noClipKrilMode);
            SetNoClipHud(DebugSettings.settings.noClipHudActive);
            ResetCamera();
        }
        else
        {
            SetPlayerActive(false);
            SetNoClipHud(false);
            
            // One below the active priority lets the gameplay camera take over again.
            if (cam)
                cam.Priority = CameraController.ActiveCameraPriority - 1;
        }

        GUIManager.instance.SetNoClipMode(noClipOn);
        // This object sits under that parent, so deactivating the parent also stops this Update.
        gameObject.transform.parent.gameObject.SetActive(noClipOn);
    }

    public void SetNoClipHud(bool status)
    {
        if (NoClipHUD.instance) NoClipHUD.instance.gameObject.SetActive(status);
    }

    private void SetPlayerActive(bool noClipOn, KrilMode krilMode = KrilMode.Off)
    {
        if (!Player.singlePlayer)
            return;

        if (noClipOn)
        {
            Player.singlePlayer.blockControls = true;
            switch (krilMode)
            {
                case KrilMode.Off:

                    GameManager.instance.godMode = true;
                    Player.singlePlayer.gameObject.SetActive(false);


                    break;
                case KrilMode.On:

                    GameManager.instance.godMode = true;
                    Player.singlePlayer.transform.SetParent(null);
                    Player.singlePlayer.gameObject.SetActive(true);

                    // Moves the no-clip rig, which is this object's parent, into the scene that
                    // holds the camera controller.
                    if (CameraController.instance)
                        SceneManager.MoveGameObjectToScene(gameObject.transform.parent.gameObject,
                            CameraController.instance.gameObject.scene);

                    break;
                case KrilMode.SnapToCam:

                    Player.singlePlayer.gameObject.SetActive(true);
                    Player.singlePlayer.ForceKinematic(true);
                    GameManager.instance.godMode = true;
                    // With zero local position the player rides along with this camera, and Update
                    // re-zeroes it every frame.
                    Player.singlePlayer.transform.SetParent(krilOffset);
                    Player.singlePlayer.rb.transform.localPosition = Vector3.zero;
                    Player.singlePlayer.rb.transform.rotation = quaternion.Euler(Vector3.zero);


                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(krilMode), krilMode, null);
            }
        }
        else
        {
            Player.singlePlayer.gameObject.SetActive(true);
            Player.singlePlayer.blockControls = false;
            Player.singlePlayer.ForceKinematic(false);
            GameManager.instance.godMode = false;
            Player.singlePlayer.transform.SetParent(null);
        }
    }

    /// <summary>
    /// Replaces the virtual camera: the old one is destroyed and a fresh default camera is placed
    /// at the orbit cam's origin. HardLockToTarget and SameAsFollowTarget make it copy the follow
    /// target's position and rotation. A priority one above the active level makes Cinemachine
    /// switch to it.
    /// </summary>
    public void ResetCamera()
    {
        if (cam) Destroy(cam.gameObject);
        var go = Instantiate(CameraController.DefaultCamera).gameObject;
         go.transform.SetParent(NoClipOrbitCam.instance.transform);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.Euler(Vector3.zero);
        cam                       = go.GetComponent<CinemachineVirtualCamera>();
        cam.Follow                = NoClipOrbitCam.instance.transformToFollow;
        cam.AddCinemachineComponent<CinemachineHardLockToTarget>();
        cam.AddCinemachineComponent<CinemachineSameAsFollowTarget>();
        cam.LookAt = null;
       
         cam.Priority = CameraController.ActiveCameraPriority + 1;

         // The rig starts at the gameplay camera's position, and the orbit cam takes its yaw and
         // pitch from that camera's rotation, so the view begins where play left off.
         transform.position = CameraController.instance.activeCamera.transform.position;
         NoClipOrbitCam.instance.SetToStartForward(CameraController.instance.activeCamera.transform.rotation.eulerAngles);

    }


    private void Update()
    {
        // Holding jump gives +1 and holding shell ability gives -1. The resulting yAdj points up
        // or down, or cancels to zero when both are held.
        var yDown   = input.JumpHeld()         ? 1 : 0;
        var yUp     = input.ShellAbilityHeld() ? 1 : 0;
        moveYAxis = yDown - yUp;
        moveDir             = new Vector3(input.GetHorizontalAxis(), 0, input.GetVerticalAxis());
        // The length is clamped to 2, but y stays 0, so the vertical input term in AdjustVelocity
        // is always zero.
        noCamInput =  Vector3.ClampMagnitude(moveDir, 2);
        
        // Without a look transform the axes keep their previous values, which are zero at start
        // and give no horizontal movement.
        if(lookTransform)
        {
            upAxis = lookTransform.up;
            rightAxis = lookTransform.right;
            forwardAxis = lookTransform.forward;
            
        }

        
        if (input.CycleTechniquePressed())
        {
            CycleCamMode();
        }
        if (input.InteractPressed() )
        {
            DebugSettings.settings.noClipHudActive = !DebugSettings.settings.noClipHudActive;
            SetNoClipHud(DebugSettings.settings.noClipHudActive);
        }

        AdjustVelocity();

        // With less than 0.1 of stick input the displacement is cut to 1%, so the camera
        // effectively stops.
        if (moveDir.magnitude < 0.1f)
        {
            velocity *= 0.01f;
        }

        transform.position += yAdj + velocity;

        // Re-pinning every frame keeps the kinematic player at the offset and facing along it.
        if (DebugSettings.settings.noClipKrilMode == KrilMode.SnapToCam)
        {
            krilOffset.gameObject.SetActive(true);
            Player.singlePlayer.rb.transform.localPosition = Vector3.zero;
            Player.singlePlayer.view.transform.rotation = krilOffset.rotation;

        }
        else
        {
            krilOffset.gameObject.SetActive(false);

        }
    }

    /// <summary>
    /// Alternates between SnapToCam and On, and Off also leads to SnapToCam, so cycling never
    /// selects Off.
    /// </summary>
    public void CycleCamMode()
    {
        switch (DebugSettings.settings.noClipKrilMode)
        {
            case KrilMode.SnapToCam:
                DebugSettings.settings.noClipKrilMode = KrilMode.On;
                break;
            case KrilMode.On:
                DebugSettings.settings.noClipKrilMode = KrilMode.SnapToCam;
                break;
            case KrilMode.Off:
                DebugSettings.settings.noClipKrilMode = KrilMode.SnapToCam;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        SetPlayerActive(true, DebugSettings.settings.noClipKrilMode);
        NoClipHUD.instance.SetKrilModeText();
    }
    
    
    private float moveYAxis;
    Vector3 yAdj;
    /// <summary>
    /// Each axis gets its target (input times speed) minus the current velocity along that axis.
    /// The vector is clamped to acceleration times unscaled delta time, so it still works at
    /// timeScale 0, then replaces velocity, scaled by input strength. Example with maxSpeed 10,
    /// maxAcceleration 10, delta 0.02, full forward input from rest and zero connectionVelocity:
    /// the target 10 clamps to a 0.2 forward step. On the next frame 10 - 0.2 = 9.8 clamps to 0.2
    /// again, so the step stays 0.2. yAdj uses half the speed and the same clamp.
    /// </summary>
    private void AdjustVelocity()
    {
        float acceleration = input.SprintHeld() ? maxSprintingAcceleration : maxAcceleration;
        float speed        = input.SprintHeld() ? maxSpeedSprinting : maxSpeed;
        Vector3 xAxis = rightAxis;
         Vector3 zAxis = forwardAxis;
         Vector3 _up = upAxis;
         

        Vector3 relativeVelocity = velocity - connectionVelocity;
         Vector3 adjustment;
        adjustment.x = noCamInput.x * speed - Vector3.Dot(relativeVelocity, xAxis);
        adjustment.z = noCamInput.z * speed - Vector3.Dot(relativeVelocity, zAxis);
        adjustment.y = noCamInput.y * speed - Vector3.Dot(relativeVelocity, _up);

        adjustment = Vector3.ClampMagnitude(adjustment, acceleration * Time.unscaledDeltaTime);
        yAdj = Vector3.up * (moveYAxis * (input.SprintHeld() ? maxSpeedSprinting/2f : maxSpeed/2f));
        yAdj = Vector3.ClampMagnitude(yAdj, acceleration * Time.unscaledDeltaTime);
        velocity = (xAxis * adjustment.x + zAxis * adjustment.z + _up * adjustment.y) * noCamInput.magnitude;
    }

    /// <summary>
    /// Removes the part of direction that lies along normal, then normalizes; a direction parallel
    /// to normal gives Vector3.zero.
    /// </summary>
    private Vector3 ProjectDirectionOnPlane(Vector3 direction, Vector3 normal) =>
        (direction - normal * Vector3.Dot(direction, normal)).normalized;

    [SerializeField, Range(0f, 100f)]
    private float maxAcceleration = 10f, maxSprintingAcceleration = 10f;

    [SerializeField, Range(0f, 100f)]
    private float maxSpeed = 10f, maxSpeedSprinting = 10f;

    [ReadOnly] public Vector3 velocity, desiredVelocity, connectionVelocity;
    public Transform lookTransform;
    [ReadOnly] public  Vector3 upAxis, rightAxis, forwardAxis;

}
