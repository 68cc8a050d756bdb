/*
 * Child window of the status panel for choosing a stowaway for one passenger slot. SetSlot must
 * run before opening so the list knows whether to preselect the stowaway already in that slot.
 * While open it blocks manual closing of the pause menu and closes itself whenever the status
 * panel goes inactive. On close it releases that lock and redraws the status panel's slots and
 * weight counter.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Rewired;
using System.Collections;
using DG.Tweening;
using TMPro;


public class PassengerMenu : MenuWindow
{
    public PauseMenuManager pauseMenu;
    public PassengerButtonList buttonList;
    public StatusPanel statusPanel;
    public UIThumbnailWindow thumbnail;
    public ButtonFlag[] buttons;
    public StowawayWeightCounter counter;

    [HideInInspector]
    public int slot;

    protected override void Update()
    {
        // Checked before base.Update each frame, so this menu does not outlive its parent panel.
        if(statusPanel.windowActive == false)
        {
            print("CLOSED");
            Close();
        }
        base.Update();
    }

    protected override void FinishClosing()
    {
        pauseMenu.preventManualClosing = false;
        statusPanel.SetStowawaySlots();
        base.FinishClosing();
    }

    protected override IEnumerator CustomOpenRoutine()
    {
        pauseMenu.preventManualClosing = true;
        // If the chosen slot is occupied, all passenger stats are removed and recalculated and max
        // health is reapplied before the status text is redrawn.
        if (PassengerManager.instance.activeStowaways[slot])
        {
            PassengerManager.instance.RemoveAllStats();
            PassengerManager.instance.CalculateAllMods();
            Player.singlePlayer.EditMaxHealth();
            statusPanel.SetStatText();
            statusPanel.thumbnail.Clear();
        }
        SetWeight();
        return base.CustomOpenRoutine();
    }

    public void SetWeight()
    {
        counter.SetCounter(PassengerManager.instance.currentWeight);
    }

    protected override IEnumerator CustomCloseRoutine()
    {
        statusPanel.stowawayCounter.SetCounter(PassengerManager.instance.currentWeight);
        statusPanel.SetStatText();
        return base.CustomCloseRoutine();
    }

    public void SetSlot(int choice)
    {
        slot = choice;
        // An occupied slot makes the list start on its current stowaway. An empty one falls back
        // to the first active button.
        if (PassengerManager.instance.activeStowaways[slot] != null)
        {
            buttonList.SetStartingSelection(PassengerManager.instance.activeStowaways[slot]);
            buttonList.useFirstActive = false;
        }
        else
        {
            buttonList.useFirstActive = true;
        }
    }
    /// <summary>
    /// Cancel or Pause closes this menu unless its own preventManualClosing is set.
    /// </summary>
    protected override bool closePressed => preventManualClosing ? false : GUIManager.uiInputPlayer.GetButtonDown("UICancel") || GUIManager.uiInputPlayer.GetButtonDown("Pause");
}
