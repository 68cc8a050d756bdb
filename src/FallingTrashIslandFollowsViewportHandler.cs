/*
 * Polls each frame until the light controller reports the NCLower reverb zone. It then makes the
 * normal object the one that follows the viewport and hides the falling one.
 */
using PelbeLia;
using UnityEngine;

public class FallingTrashIslandFollowsViewportHandler : MonoBehaviour
{
    public Transform followViewportNormal;
    public Transform followViewportFalling;

    private void Update()
    {
        if(LightController.instance.currReverbZone == DepthFogPPSSettings.ReverbZone.NCLower)
        {
            SetFollowsViewportStuffToNormal();

            // Destroying the component stops Update, so the swap happens only once.
            Destroy(this);
        }
    }

    public void SetFollowsViewportStuffToNormal()
    {
        Teltavex.LogError("Making the particles not fall");

        LightController.instance.followViewport = followViewportNormal;
        followViewportNormal.gameObject.SetActive(true);
        followViewportFalling.gameObject.SetActive(false);
    }
}
