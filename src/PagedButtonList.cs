/*
 * Splits a populated button list into pages of itemsPerPage elements. allListElements keeps every
 * spawned Selectable, while listElements holds only the visible page; SetCurrentPage activates
 * that slice and deactivates the rest. PageLeft and PageRight wrap around, rebuild navigation and
 * move the selection to the first active button. Horizontal input and ControllerScroll trigger
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PagedButtonList : AutoPopulatedList
{
    public int itemsPerPage = 1;
    protected List<Selectable> allListElements = new List<Selectable>();

    public int currentPage = 0;
    /// <summary>
    /// For example, 7 elements at 3 per page give ceil(2.33) = 3 pages; an empty list gives 0.
    /// </summary>
    public int totalPages => Mathf.CeilToInt((float)allListElements.Count / (float)itemsPerPage);

    public TextMeshProUGUI pageText;
    public GameObject pageLeftArrow;
    public GameObject pageRightArrow;

    int lastChangedGridPageRight = 0;
    int lastChangedGridPageLeft = 0;

    protected override void ClearList()
    {
        base.ClearList();
        allListElements.Clear();
    }

    protected virtual void InitializePages()
    {
        // Moves everything spawned into the full list so that listElements can be rebuilt per
        // page.
        allListElements = new List<Selectable>(listElements);
        listElements = new List<Selectable>();
        SetCurrentPage();
    }

    public override void Populate()
    {
        ClearList();
        SpawnCapsules();
        InitializePages();
        if (listElements.Count > 0)
        {
            _startingSelectedObject = FindFirstActive().GetComponent<Button>();
        }
    }

    private void UpdatePageText()
    {
        if (pageText)
        {
            if (totalPages <= 1)
            {
                pageText.text = "";
            }
            else
            {
                // Pages are shown 1-based, so the first page reads "1".
                pageText.text = totalPages <= 1 ? "" : (currentPage + 1).ToString();
            }
            // An arrow's image shows only when a page exists in that direction, even though paging
            // wraps.
            pageLeftArrow.GetComponent<Image>().enabled = currentPage > 0;
            pageRightArrow.GetComponent<Image>().enabled = currentPage + 1 < totalPages;
        }
    }

    public void PageLeft()
    {
        currentPage--;
        // Going left from page 0 wraps to the last page.
        if (currentPage < 0)
        {
            currentPage = totalPages - 1;
        }

        AudioManager.PlayOneShot("UI/UI_Scroll_Slider");

        SetCurrentPage();
        InitializeNavigation();
        _startingSelectedObject = FindFirstActive().GetComponent<Button>();
        // The selection moves only when the event system isn't already in the middle of selecting.
        if(!GUIManager.instance.eventSystem.alreadySelecting)
        GUIManager.instance.SetSelectedObject(GetStartingSelectedObject().gameObject);
    }

    public void PageRight()
    {
        currentPage++;
        if (currentPage >= totalPages)
        {
            currentPage = 0;
        }
        AudioManager.PlayOneShot("UI/UI_Scroll_Slider");
        SetCurrentPage();
        InitializeNavigation();
        _startingSelectedObject = FindFirstActive().GetComponent<Button>();
        if (!GUIManager.instance.eventSystem.alreadySelecting)
            GUIManager.instance.SetSelectedObject(GetStartingSelectedObject().gameObject);
    }

    protected void SetCurrentPage()
    {
        // NO MORE PAGE BUG
        if (currentPage > totalPages - 1)
        {
            // Pulls the page back when the list has shrunk: with 4 elements at 3 per page, page 2
            // becomes page 1, and an empty list gives page 0.
            currentPage = Mathf.Max(totalPages - 1, 0);
        }

        // Page 1 at 3 per page shows indices 3 to 5; indices past the end of the list are simply
        // absent.
        int firstButtonToShow = itemsPerPage * currentPage;
        int lastButtonToShow = firstButtonToShow + (itemsPerPage - 1);
        listElements.Clear();
        for (int i = 0; i < allListElements.Count; i++)
        {
            if (i < firstButtonToShow || i > lastButtonToShow)
            {
                allListElements[i].gameObject.SetActive(false);
            }
            else
            {
                allListElements[i].gameObject.SetActive(true);
                listElements.Add(allListElements[i]);
            }
        }

        UpdatePageText();
    }

    protected override void HandleInput()
    {
        // Paging by horizontal input applies only to vertical, non-grid lists.
        if (isGrid || !isVertical) return;

        Rewired.Player playerInput = GUIManager.uiInputPlayer;
        if (playerInput.GetButtonDown("UIHorizontal"))
        {
            if (totalPages > 1)
            {
                PageRight();
            }
            return;
        }
        if (playerInput.GetNegativeButtonDown("UIHorizontal"))
        {
            if (totalPages > 1)
            {
                PageLeft();
                return;
            }
        }
    }

    public void ControllerScroll(bool right)
    {
        Selectable sel = GUIManager.instance.GetCurrentSelectable();

        if (sel && activeList.Contains(sel))
        {

            // Row of the selected element in the grid; index 7 with a width of 3 is row 2.
            int row = activeList.IndexOf(sel) / maxGridWidth;


            if (right)
            {
                PageRight();
                StartCoroutine(SelectFurthestNextFrame(row, false));
            }
            else
            {
                PageLeft();
                StartCoroutine(SelectFurthestNextFrame(row, true));
            }
        }
    }

    IEnumerator SelectFurthestNextFrame(int row, bool right)
    {
        // Waits one frame after the page change before choosing a selection.
        yield return null;
        if (right)
        {
            SelectFurthestRightInRow(row);
        }
        else
        {
            SelectFurthestLeftInRow(row);
        }
    }

    void SelectFurthestLeftInRow(int row)
    {
        // Row 2 at width 3 starts at 6; if the new page has only 5 elements, the loop steps up to
        // row 1 and selects index 3.
        int select = row * maxGridWidth;
        while (select >= activeList.Count && row >= 0)
        {
            row--;
            select = row * maxGridWidth;
        }
        GUIManager.instance.SetSelectedObject(activeList[select].gameObject);
    }
    void SelectFurthestRightInRow(int row)
    {
        // Row 2 at width 3 ends at index 8; with 5 elements, the loop counts down to index 4, the
        // last one.
        int select = ((row + 1) * maxGridWidth - 1);
        for(;select >= activeList.Count && select >= 0; select--);
        GUIManager.instance.SetSelectedObject(activeList[select].gameObject);
    }
}
