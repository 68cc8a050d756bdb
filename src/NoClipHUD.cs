/*
 * Debug HUD that shows the KrilMode stored in DebugSettings by colouring three labels: one with
 * the on colour and two with the off colour.
 */
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
public class NoClipHUD : MonoBehaviour
{
    private static NoClipHUD _instance;
    public static NoClipHUD instance
    {
        get
        {
            if (_instance == null)
            {
                // The true argument also finds the HUD while its GameObject is inactive, since
                // NoClipCam hides and shows it.
                _instance = FindObjectOfType<NoClipHUD>(true);
            }
            return _instance;
        }
        set => _instance = value;
    }
    public Color on;
    public Color off;
    public TextMeshProUGUI holdingKrilText, krilOnText, krilOffText;

    /// <summary>
    /// Refreshing on enable keeps the labels current after the HUD has been hidden.
    /// </summary>
    private void OnEnable()
    {
        SetKrilModeText();
    }

    private void Start()
    {
        if (instance == null) instance = this;
    }

    [Button]
    public void SetKrilModeText()
    {
        var krilMode = DebugSettings.settings.noClipKrilMode;
        
                holdingKrilText.color = krilMode == NoClipCam.KrilMode.SnapToCam ? on : off;
                krilOnText.color = krilMode == NoClipCam.KrilMode.On ? on : off;
                krilOffText.color = krilMode == NoClipCam.KrilMode.Off ? on : off;
    }
}
