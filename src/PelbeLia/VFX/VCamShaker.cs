/*
 * Adds the shared camera shake in the Finalize stage once the shaker's shared data is initialized.
 * The displacement for all active shakes at the camera's transform is scaled by the global
 * strength and applied as position and orientation corrections, leaving the raw state unchanged.
 */
using Cinemachine;
using CameraShake;
using UnityEngine;

namespace PelbeLia.VFX
{
    [DisallowMultipleComponent]
    public class VCamShaker : CinemachineExtension
    {
        protected override void PostPipelineStageCallback(
            CinemachineVirtualCameraBase vcam, 
            CinemachineCore.Stage stage,
            ref CameraState state,
            float deltaTime)
        {
            if (stage != CinemachineCore.Stage.Finalize || !CameraShaker.sharedDataIsInitialized) return;
 
            Displacement displacement = CameraShaker.ComputeDisplacement(
                CameraShaker.ActiveShakes, 
                vcam.transform.position, 
                vcam.transform.rotation);

            state.PositionCorrection += CameraShaker.Strength * displacement.position;
            state.OrientationCorrection *= Quaternion.Euler(CameraShaker.Strength * displacement.eulerAngles);
        }
    }
}
