/*
 * Each frame, tints the bar with scourColor while the player is scoured and has a shell equipped;
 * otherwise resets its color.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public class ArmorBar : UIBar
{
    public Color scourColor;

    protected override void Update()
    {
        base.Update();
        if (Player.singlePlayer == null)
            return;

        if (Player.singlePlayer.scoured && Player.singlePlayer.HasEquippedShell)
            SetColorOverride(scourColor, scourColor);
        else ResetColor();
    }
}
