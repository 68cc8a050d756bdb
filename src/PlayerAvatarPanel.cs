/*
 * Switches the player puppet renderer on and off with this panel, and releases the puppet camera's
 * texture when the panel is disabled.
 */
using UnityEngine;

public class PlayerAvatarPanel : MonoBehaviour
{
    void OnEnable()
    {
        GUIManager.instance.playerPuppetRenderer.SetActive(true);
    }

    void OnDisable()
    {
        GUIManager.instance.playerPuppetRenderer.SetActive(false);
        GUIManager.instance.PlayerPuppetCamera.targetTexture.Release();
    }
}
