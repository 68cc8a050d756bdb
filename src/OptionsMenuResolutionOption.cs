/*
 * A variant of the enum option that cycles through UserSettings.resolutions instead of enumOptions
 * and labels the button with the raw size, such as 1920x1080, with no fill color or preset
 * handling.
 */
using UnityEngine;
using PelbeLia;

public class OptionsMenuResolutionOption : OptionsMenuOption
{
    protected override void SwitchEnum()
    {
        currentEnum++;
        if (currentEnum >= UserSettings.resolutions.Count)
        {
            currentEnum = 0;
        }
        Teltavex.LogError("Current enum is " + currentEnum);
        if (confirmPrompt)
        {
            RefreshConfirmButton();
        }
        else
        {
            UpdateEnum();
        }
        UpdateEnumText();
    }

    protected override void UpdateEnumText()
    {
        enumButtonText.SetText(UserSettings.resolutions[currentEnum].width + "x" + UserSettings.resolutions[currentEnum].height);
    }
}
