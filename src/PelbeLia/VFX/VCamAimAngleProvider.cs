/*
 * Drives a Cinemachine FreeLook camera's axes from the player's camera input. Cinemachine polls
 * GetAxisValue once per axis, and it returns zero when the component is disabled, a required
 * singleton or the follow target is missing, the player's controls are blocked, the player is
 * dead, or the frame delta is about zero. Otherwise GetAxisValue_impl reads the 2D camera input
 * and scales x by the yaw gain and y by the pitch gain from the shared camera settings. Start must
 * find a FreeLook on the same object, or the component disables itself. A NaN result or an
 * exception is logged and replaced by zero.
 */
using Cinemachine;
using UnityEngine;

using AxisState = Cinemachine.AxisState;

namespace PelbeLia.VFX
{
    [DisallowMultipleComponent]
    public class VCamAimAngleProvider : MonoBehaviour, AxisState.IInputAxisProvider
    {
        /// <summary>
        /// When Start finds no FreeLook, the component disables itself, so the !enabled check in
        /// GetAxisValue returns before _vCam.Follow is read.
        /// </summary>
        private CinemachineFreeLook _vCam;

        /// <summary>
        /// Read again on every access from the camera controller singleton, so the gains follow
        /// whatever settings that instance holds at the time.
        /// </summary>
        private static CameraSettings Settings => CameraController.instance.settings;

        private void Start()
        {
            _vCam = GetComponent<CinemachineFreeLook>();
            if (_vCam == null)
            {
                Teltavex.LogError(LoggerType.Camera, "No FreeLook cam attached! This script is broken", this);
                enabled = false;
            }
        }

        /// <summary>
        /// Returns true for a non-null reference. On null it warns only in play mode, so edit-mode
        /// polls stay silent, and then returns false.
        /// </summary>
        private bool CheckMissingAndWarn<T>(T reference, string name) where T : class
        {
            if (reference != null) return true;

            if (Application.isPlaying) Teltavex.LogWarning(LoggerType.Camera, 
                $"No {name} found while in PlayMode!");

            return false;
        }

        public float GetAxisValue(int axis)
        {
            // The checks run left to right and stop at the first failure, so the player fields and
            // _vCam.Follow are read only after the earlier references exist.
            if (!enabled || !CheckMissingAndWarn(global::Player.singlePlayer, "player singleton")
                         || !CheckMissingAndWarn(CameraController.instance, "camera controller singleton")
                         || !CheckMissingAndWarn(_vCam.Follow, "vcam follow target")) return 0;
            
            if (global::Player.singlePlayer.blockControls || global::Player.singlePlayer.dead) return 0;
            
            // A zero frame delta means time is paused, and returning zero keeps the camera still.
            if (Mathf.Approximately(0, Time.deltaTime)) return 0;
            
            try
            {
                float val = GetAxisValue_impl(axis);
                if (float.IsNaN(val))
                {
                    Teltavex.LogWarning(LoggerType.Camera,
                        "GetAxisValue_impl returned a NaN! Refusing to pass through.");
                    return 0;
                }
                return val;
            }
            catch (System.Exception e)
            {
                Teltavex.LogError(LoggerType.Camera, $"Something broke when trying to get a valid axis value: {e}", this);
                return 0;
            }
        }

        /// <summary>
        /// Input components that are about zero give 0 instead of a scaled value. For example,
        /// input (0.5, 0) with yaw gain 200 gives 100 for the horizontal axis and 0 for the
        /// vertical axis.
        /// </summary>
        private float GetAxisValue_impl(int axis)
        {
            Vector2 input = global::Player.singlePlayer.input.GetCameraAxis();
            switch (axis)
            {
                case (int) AxisAffected.HorizontalAxis:
                    return !Mathf.Approximately(0, input.x) ? input.x * Settings.BaseYawGain : default;
                
                case (int) AxisAffected.VerticalAxis:
                    return !Mathf.Approximately(0, input.y) ? input.y * Settings.BasePitchGain : default;

                // An axis number other than horizontal or vertical is logged and yields 0.
                default:
                    Teltavex.LogWarning(LoggerType.Camera,
                        $"{nameof(VCamAimAngleProvider)} polled for axis {axis}, ignoring.");
                    return default;
            }
        }
    }
}
