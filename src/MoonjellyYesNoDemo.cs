/*
 * In demo mode, fades the yes/no window's No label to half alpha and disables that button.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoonjellyYesNoDemo : MonoBehaviour
{
    private YesNoMenuWindow yesNo;

    public void Awake()
    {
        if (DebugSettings.settings.debugBuildSettings.demoModeActive)
        {
            yesNo = gameObject.GetComponent<YesNoMenuWindow>();
            Color currentColorLabel = yesNo.noButton.label.color;
            // Keeps the label's RGB and changes only alpha.
            Color newColor = new Color(currentColorLabel.r, currentColorLabel.g, currentColorLabel.b, 0.5f);
            yesNo.noButton.label.color = newColor;
            yesNo.noButton.button.interactable = false;
        }
    }
}
