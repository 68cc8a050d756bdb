/*
 * Tints the health bar each frame after the base bar update: the scour colour when the player is
 * scoured with no equipped shell, otherwise the gunk colour when gunked, else the default colours.
 */
using UnityEngine;

public class HealthBar : UIBar {
    public Color gunkColor;
    public Color scourColor;

    protected override void Update()
    {
        base.Update();
        if (!Player.singlePlayer)
        {
            return;
        }

        if (Player.singlePlayer.scoured && !Player.singlePlayer.HasEquippedShell)
        {
            SetColorOverride(scourColor, scourColor);
            return;
        }

        if (Player.singlePlayer.gunked)
        {
            SetColorOverride(gunkColor, gunkColor);
        }
        else
        {
            ResetColor();
        }
    }


}
