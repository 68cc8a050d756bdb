/*
 * Wears like any shell but, when not worn as a hammer, moves the camera by its own offset;
 * removing it puts the camera offset back to zero.
 */
using DG.Tweening;
using NaughtyAttributes;
using UnityEngine;

public class ShellGun : Shell
{
    public ParticleSystem muzzleFire;
    public Vector3 shellPanPositionOffset;
    public override void OnWear(Transform wearSpot, bool wearAsHammer = false)
    {
        base.OnWear(wearSpot, wearAsHammer);

        if(!wearAsHammer)
            CameraController.instance.shellPanPositionOffset = shellPanPositionOffset;
    }
    public override void OnRemove(bool wasHammer = false)
    {
        base.OnRemove(false);

        CameraController.instance.shellPanPositionOffset = Vector3.zero;
    }
}
