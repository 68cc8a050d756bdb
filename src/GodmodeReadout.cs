using UnityEngine;
using TMPro;
// Code for displaying text at the top of the viewport about whether GodMode is enabled and what mode is selected.
public class GodmodeReadout : MonoBehaviour
{
    public TextMeshProUGUI header;
    public TextMeshProUGUI body;
    /// <summary>
    /// Header and body are shown only while god mode is on; the body text is updated either way.
    /// </summary>
    public void SetUI()
    {
        header.gameObject.SetActive(GameManager.instance.IsGodMode());
        body.gameObject.SetActive(GameManager.instance.IsGodMode());
        SetBody(DebugSettings.settings.godModeSettings.godMode.name);
    }

    public void SetBody(string bodyText)
    {
        body.text = bodyText;
    }
}
