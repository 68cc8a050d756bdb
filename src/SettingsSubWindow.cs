/*
 * A settings page inside the options menu whose back action works in two steps: the first press
 * moves the selection to its tab button, and a press while that tab is selected, or a Pause press,
 * closes both this window and the parent OptionsMenu.
 */
using UnityEngine;
using Rewired;
using NaughtyAttributes;

public class SettingsSubWindow : MenuWindow
{
    [BoxGroup("Alternate Closing Behavior")]
    [Required]
    public GameObject tabButton;

    OptionsMenu optionsMenu;

    protected override void Awake()
    {
        base.Awake();
        optionsMenu = GetComponentInParent<OptionsMenu>();
    }

    protected override void UpdateClose()
    {
        if (!closing && closePressed)
        {
            if (ReInput.players.GetPlayer(0).GetButtonDown("Pause") || GUIManager.instance.joystickSelectedElement == tabButton)
            {
                Close(true);
                optionsMenu.Close(true);
            }
            else
            {
                GUIManager.instance.SetSelectedObject(tabButton);
            }


        }
    }


}
