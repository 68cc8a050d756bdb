using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;
using Rewired;

public class MenuWindowTabbed : MenuWindow
{
    [BoxGroup("Tabbed Menu")] public List<MenuWindow> tabs = null;
    [BoxGroup("Tabbed Menu")] public int startingTabIndex = 0;
    [BoxGroup("Tabbed Menu")] public string tabLeftAction;
    [BoxGroup("Tabbed Menu")] public string tabRightAction;
    [BoxGroup("Tabbed Menu")] protected int currentTabIndex = 0;
    [BoxGroup("Tabbed Menu")] public LocalizedText headerText = null; //[Optional]
    [BoxGroup("Tabbed Menu")] public LocalizedText leftArrowText = null; //[Optional]
    [BoxGroup("Tabbed Menu")] public LocalizedText rightArrowText = null; //[Optional]

    /// <summary>
    /// Null entries are removed first, so the index refers to the compacted list. The chosen tab
    /// opens and every other tab closes.
    /// </summary>
    public void SetTab(int index)
    {
        for (int i = tabs.Count - 1; i >= 0; i--)
        {
            if (tabs[i] == null) tabs.RemoveAt(i); //Clean up null entries
        }
        for (int i = 0; i < tabs.Count; i++)
        {
            if (tabs[i])
            {
                if (i == index)
                {
                    tabs[i].Open();
                    if (headerText) headerText.SetIndex(tabs[i].displayName);
                    // The arrow labels wrap at the ends. With 4 tabs, tab 0 shows tab 3's name on
                    // the left, and tab 3 shows tab 0's name on the right.
                    if(leftArrowText) leftArrowText.SetIndex(tabs[i == 0 ? tabs.Count - 1 : i - 1].displayName);
                    if (rightArrowText) rightArrowText.SetIndex(tabs[i == tabs.Count - 1 ? 0 : i + 1].displayName);
                }
                else
                {
                    tabs[i].Close();
                }
            }
        }
    }

    protected override MenuWindow OpenWindow()
    {
        bool wasOpen = windowActive;
        var instace = base.OpenWindow();
        // When the previous selection is remembered, the shown tab is left as it was, and so is
        // currentTabIndex if the window was still open.
        if (!rememberPreviousSelection) SetTab(startingTabIndex);
        if (!rememberPreviousSelection || !wasOpen) currentTabIndex = startingTabIndex;
        return instace;
    }

    /// <summary>
    /// Steps by dir and wraps at both ends, skipping null entries. tabCount starts at Count + 1, so
    /// the loop stops after that many adjustments and falls back to the tab it started from.
    /// </summary>
    virtual public void SwitchTabs(int dir)
    {
        int startIndex = currentTabIndex;
        currentTabIndex += dir;
        if (tabs.Count <= 1) return; //Left and right mean nothing if there's just one tab in the list. No point in looping
        int tabCount = tabs.Count + 1; //Make window checks to prevent infinite loops
        do
        {
            if (currentTabIndex < 0)
            {
                currentTabIndex = tabs.Count - 1; //if they go left from tab 0, go to last tab (-1 becomes tabs.Count - 1)
                tabCount--;
            }
            if (currentTabIndex >= tabs.Count) //if they go right from the last tab, go to tab 0
            {
                currentTabIndex = 0;
                tabCount--;
                    
            }
            if (tabs[currentTabIndex] == null)
            {
                // Null entries are skipped one slot at a time in dir's direction, even when dir is
                // larger than 1.
                currentTabIndex += Mathf.Clamp(dir, -1, 1); //Try going to the next index in the specified direction
                tabCount--;
            }
        } 
        while((currentTabIndex < 0 || currentTabIndex >= tabs.Count || tabs[currentTabIndex] == null) && tabCount > 0);
        if (tabCount == 0) currentTabIndex = startIndex; //If couldn't find any menus to go to
        AudioManager.PlayOneShot("UI/UI_Scroll_Slider");
        SetTab(currentTabIndex);
    }

    public void TabLeft()
    {
        SwitchTabs(-1);
    }
    public void TabRight()
    {
        SwitchTabs(1);
    }

    protected void UpdateTabControls()
    {
        if (!PreventPauseMenuTabbing.tabbingPrevented)
        {
            if (GUIManager.uiInputPlayer.GetNegativeButtonDown("TabScroll")) TabLeft();
            if (GUIManager.uiInputPlayer.GetButtonDown("TabScroll")) TabRight();
        }
    }

    /// <summary>
    /// The top status updates every frame in play mode. Input and selection tracking run only while
    /// this window is active.
    /// </summary>
    protected override void Update()
    {
        if (Application.isPlaying)
        {
            UpdateTopStatus();
            if (windowActive)
            {
                UpdateInput();
                UpdatePreviousSelectedObject();
            }
        }
    }

    protected override void UpdateInput()
    {
        base.UpdateInput();
        UpdateTabControls();
    }

    protected override void FinishClosing()
    {
        for (int i = 0; i < tabs.Count; i++)
        {
            if (tabs[i]) tabs[i].Close(); //Accounts for any tabs that might still be open (if the close animation of a window and a window opening from it's return clash)
        }
        base.FinishClosing();
    }
}
