/*
 * Child window of the status panel for picking the tech for one slot. While open it blocks manual
 * closing of the pause menu and closes itself when the status panel goes inactive. On close it
 * releases that lock and redraws the status panel's tech slots. SetSlot records the slot and, when
 * that slot is filled, keeps its current tech in startingData.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Rewired;
using System.Collections;
using DG.Tweening;
using TMPro;


public class TechMenu : MenuWindow
{
    public PauseMenuManager pauseMenu;
    public TechButtonList buttonList;
    public StatusPanel statusPanel;
    public UIThumbnailWindow thumbnail;
    public int slot;

    [HideInInspector]
    public AdaptationCollectable cachedTech;
    AdaptationCollectable startingData;
    protected override void Update()
    {
        // Checked before base.Update each frame, so this menu closes as soon as its parent panel
        // is inactive.
        if (statusPanel.windowActive == false)
        {
            print("CLOSED");
            Close();
        }
        base.Update();
    }

    protected override void FinishClosing()
    {
        pauseMenu.preventManualClosing = false;
        statusPanel.SetTechSlots();
        base.FinishClosing();
    }

    protected override IEnumerator CustomOpenRoutine()
    {
        pauseMenu.preventManualClosing = true;
        // The status thumbnail is cleared only when the slot already has a tech equipped.
        if (Player.singlePlayer.EquippedUmamiAttack(slot) != null)
        {
            statusPanel.thumbnail.Clear();
        }
        return base.CustomOpenRoutine();
    }
    
    public void SetSlot(int choice)
    {
        slot = choice;
        if (Player.singlePlayer.EquippedUmamiAttack(slot))
        {
            startingData = Player.singlePlayer.EquippedUmamiAttack(slot);
        }
    }

}
