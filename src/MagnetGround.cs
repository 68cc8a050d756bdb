/*
 * Ground surface under an electromagnet that plays the collide sounds once when the player lands
 * on it while the magnet is pulling. It also reports magnet contact to the player.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
public class MagnetGround : MonoBehaviour
{
    public ElectroMagnet pullRange;
    private bool playedSound;

    void Update()
    {
        // Re-arms the sound once the magnet stops pulling.
        if (!pullRange.zooping) playedSound = false;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (!playedSound && pullRange.zooping)
        {
            if (collision.gameObject.layer == Player.LAYER)
            {
                playedSound = true;
                AudioManager.PlayOneShot("Environment/Facilities_Magnet_Collide",
                    Player.singlePlayer.transform.position);
                AudioManager.PlayOneShot("BlockMetal", Player.singlePlayer.transform.position);
            }
        }
    }

    /// <summary>
    /// This is set for any colliding object, and so is the reset on exit.
    /// </summary>
    private void OnCollisionStay(Collision coll)
    {
        
        Player.singlePlayer.onMagnet = true;
    }

    private void OnCollisionExit(Collision coll)
    {
        Player.singlePlayer.onMagnet = false;
        playedSound                  = false;
    }
}
