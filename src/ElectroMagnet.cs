/*
 * Magnet trigger zone that pulls the player toward magnetForceTarget. The pull acts while the
 * player is visually blocking with an equipped shell that is metallic, or with any equipped shell
 * if the IsMagnetic stowaway value is above zero. While the player is inside, the animator's
 * Magnetic float and the HUD compass flag are set on every physics step. On the first step of a
 * pull a zoop sound plays and the camera zooms out. EndMagnet undoes the glide, zoom and zooping
 * state when the pull condition fails or the last player collider leaves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ElectroMagnet : MonoBehaviour
{

    public float maxForce = 50f;
    public const string magneticString = "Magnetic";
    public Transform magnetForceTarget;
    public const float EXTRACAMERADISTANCE = 16f;
    /// <summary>
    /// Player colliders now inside; the player may have several, so the zone counts as left only
    /// when this list is empty.
    /// </summary>
    List<Collider> colliders = new List<Collider>();

    /// <summary>
    /// True while a pull is running, so its start and end effects each happen once per pull.
    /// </summary>
    public bool zooping;

    void Awake()
    {

    }

    void FixedUpdate()
    {

    }

    void OnTriggerStay(Collider other)
    {
        if(other.gameObject.layer == Player.LAYER)
        {
            Player.singlePlayer.anim.SetFloat(magneticString, 1f);
            GUIManager.instance.HUD.compassUnderMagnet = true;
            if (!colliders.Contains(other))
            {
                colliders.Add(other);
            }
            if (Player.singlePlayer.visuallyBlocking && Player.singlePlayer.HasEquippedShell)
            {
                if (Player.singlePlayer.equippedShell.stats.shellMaterial == ShellStats.SHELLMATERIAL.Metallic || PassengerManager.GetStowawayModValue(StowawayModType.IsMagnetic) > 0f)
                {
                    // Only the direction comes from here; maxForce sets the strength passed to
                    // GlideMaintain.
                    Vector3 force = (magnetForceTarget.position - Player.singlePlayer.transform.position).normalized;
                    Player.singlePlayer.GlideMaintain(maxForce, force);
                    Player.singlePlayer.StopRolling();
                    // Sound and camera zoom fire only on the first step of a pull.
                    if (!zooping)
                    {
                        zooping = true;
                        AudioManager.PlayOneShot("Environment/Facilities_Magnet_Zoop", Player.singlePlayer.transform.position);
                        CameraController.instance.extraZoomDistance = EXTRACAMERADISTANCE;
                    }
                    // Returning here skips EndMagnet so the pull goes on.
                    return;
                }
            }
            // Reached whenever the shell condition fails; EndMagnet does nothing unless a pull was
            // running.
            EndMagnet();
        }
    }

    void OnTriggerExit(Collider other)
    {
        if(other.gameObject.layer == Player.LAYER)
        {
            if (colliders.Contains(other))
            {
                colliders.Remove(other);
            }
            // Only when no player collider remains are the HUD flag and animator float cleared.
            if (colliders.Count == 0)
            {
                GUIManager.instance.HUD.compassUnderMagnet = false;
                Player.singlePlayer.anim.SetFloat(magneticString, 0f);
                EndMagnet();
            }
        }
    }

    void EndMagnet()
    {
        if (zooping)
        {
            Player.singlePlayer.GlideResume();
            zooping = false;
            CameraController.instance.extraZoomDistance = 0f;
            AudioManager.PlayOneShot("Environment/Facilities_Magnet_Release");
        }
    }
}
