/*
 * Builds explicit controller navigation for a menu's Selectables laid out as a vertical list, a
 * horizontal list or a grid. InitializeNavigation deduplicates listElements (found from children
 * when autoDetectListElements is set), keeps the active, interactable ones in activeList and gives
 * each its neighbours, looping at the list ends; the selectOn fields supply grid edges and the
 * directions across a list. Update rebuilds everything when an element in activeList stops being
 * valid, and the starting selection can be taken from the first active child with a Button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using NaughtyAttributes;
using System.Collections.Generic;
using System.Linq;

public class ButtonList : MenuElement
{
    public Transform listTransform;
    public LISTLAYOUT layout;
    public enum LISTLAYOUT
    {
        Vertical, Horizontal, Grid
    }


    public bool autoDetectListElements;

    [HideIf("autoDetectListElements")]
    public List<Selectable> listElements;
    public bool useFirstActive;

    /// <summary>
    /// Vertical lists compute up and down themselves, so only left and right are shown; horizontal
    /// lists the reverse.
    /// </summary>
    [HideIf("isVertical")]
    public Selectable selectOnUp, selectOnDown;
    [HideIf("isHorizontal")]
    public Selectable selectOnLeft, selectOnRight;
    [ShowIf("isGrid")]
    public int maxGridWidth;
    [ShowIf("isGrid")]
    public int maxGridHeight;


    public bool isGrid => layout == LISTLAYOUT.Grid;
    public bool isVertical => layout == LISTLAYOUT.Vertical;
    public bool isHorizontal => layout == LISTLAYOUT.Horizontal;

    protected List<Selectable> activeList = new List<Selectable>();

    public virtual void Refresh()
    {
        if (autoDetectListElements)
        {
            AutoDetectElements();
        }
        InitializeNavigation();
    }

    [Button("Auto Detect Elements")]
    public void AutoDetectElements()
    {
        // This overload skips inactive children but includes a Selectable on this object itself.
        listElements = GetComponentsInChildren<Selectable>().ToList();

        string s = "Detected elements in window " + window.gameObject.name;
        foreach (var item in listElements)
        {
            s += "\n" + item.gameObject.name;
        }
    }

    protected override void OnEnable()
    {
        EnableInit();
        base.OnEnable();
    }

    public void EnableInit()
    {
        if (autoDetectListElements)
        {
            AutoDetectElements();
        }

        // Started on the GameManager, so the coroutine's lifetime is tied to that object rather
        // than this one.
        GameManager.instance.StartCoroutine(RefreshListRoutine());
    }

    IEnumerator RefreshListRoutine()
    {
        // Waiting for the end of the frame lets this frame's changes land before the layout is
        // forced to rebuild.
        yield return new WaitForEndOfFrame();
        LayoutRebuilder.ForceRebuildLayoutImmediate(listTransform as RectTransform);
    }


    public override void Initialize()
    {
        if (listTransform == null) listTransform = transform;

        InitializeNavigation();
        InitializeSelection();
    }

    public virtual void InitializeSelection()
    {
        if (useFirstActive)
        {
            var firstActive = FindFirstActive();
            if (firstActive)
            {
                // With no active child that has a Button, the previous starting selection is kept.
                _startingSelectedObject = firstActive.GetComponent<Button>();
            }
        }        
    }

    public override Selectable Select()
    {
        InitializeSelection();
        return GetStartingSelectedObject();
    }

    public GameObject FindFirstActive()
    {
        if (listTransform)
        {
            for (int i = 0; i < listTransform.childCount; i++)
            {
                if (listTransform.GetChild(i).gameObject.activeSelf)
                {
                    if (listTransform.GetChild(i).gameObject.GetComponent<Button>())
                    {
                        return listTransform.GetChild(i).gameObject;
                    }
                }
            }
        }
        return null;
    }

    void RemoveDuplicatesFromListElements()
    {
        var newList = new List<Selectable>();
        for (int i = 0; i < listElements.Count; i++)
        {
            if (newList.Contains(listElements[i])) continue;
            newList.Add(listElements[i]);
        }
        listElements = newList;
    }

    public virtual void InitializeNavigation()
    {
        RemoveDuplicatesFromListElements();
        // Elements that fail ElementValid are left out, so their neighbours link straight past
        // them.
        activeList = listElements.Where(e => ElementValid(e)).ToList();

        for (int i = 0; i < (activeList).Count; i++)
        {
            Navigation extra = new Navigation
            {
                mode = Navigation.Mode.Explicit
            };
            if (isVertical)
            {
                extra = InitNavigationVertical(extra, i);
            }
            else if (isHorizontal)
            {
                extra = InitNavigationHorizontal(extra, i);
            }
            else if (isGrid)
            {
                extra = InitNavigationGrid(extra, i);
            }

            //The buttonflag can have this "override" where we just want to do nothing here
            ButtonFlag bf = ButtonFlag.GetButtonFlagFromSelectable(activeList[i]);
            if (!bf || !bf.ignoreParentNavigation)
            {
                activeList[i].navigation = extra;
            }
        }
    }

    Navigation InitNavigationGrid(Navigation n, int index)
    {
        // maxGridWidth must be above zero; with width 3, index 7 gives row 2, column 1.
        int row = (int)(index / maxGridWidth);
        int column = (int)index - (row * maxGridWidth);

        if (column == 0)
        {
            if (selectOnLeft != null)
            {
                n.selectOnLeft = selectOnLeft;
            }
            else
            {
                // Left from the first column wraps to the row's last cell, clamped to the final
                // element for a short row: width 3 with 7 elements, index 6 gives min(8, 6) = 6,
                // itself.
                int wrapped = Mathf.Min((row + 1) * (maxGridWidth) - 1, activeList.Count - 1);
                n.selectOnLeft = activeList[wrapped];
            }
        }
        else
        {
            n.selectOnLeft = activeList[index - 1];
        }

        // The right edge is the last column or, in a short final row, the last element; right then
        // wraps to the row's first cell.
        if (column >= maxGridWidth - 1 || index >= activeList.Count - 1)
        {
            if (selectOnRight != null)
            {
                n.selectOnRight = selectOnRight;
            }
            else
            {
                int wrapped = row * maxGridWidth;
                n.selectOnRight = activeList[wrapped];
            }
        }
        else
        {
            n.selectOnRight = activeList[index + 1];
        }

        if (row == 0)
        {
            if (selectOnUp != null)
            {
                n.selectOnUp = selectOnUp;
            }
            else
            {
                
                // Up from the top row steps upward from the last configured row until the cell in
                // this column exists: width 3, height 3, 7 elements, column 2 tries 8, which is
                // out of range, then settles on 5.
                int lastRow = maxGridHeight - 1;
                int wrapped = (lastRow) * (maxGridWidth) + column;

                while(wrapped >= activeList.Count && lastRow >= 0)
                {
                    lastRow--;
                    wrapped = (lastRow) * (maxGridWidth) + column;
                }
                n.selectOnUp = activeList[wrapped];
            }
        }
        else
        {
            int wrapped = (row - 1) * (maxGridWidth) + column;
            n.selectOnUp = activeList[wrapped];
        }

        if (row == maxGridHeight - 1)
        {
            if (selectOnDown != null)
            {
                n.selectOnDown = selectOnDown;
            }
            else
            {
                n.selectOnDown = activeList[column];
            }
        }
        else
        {
            // A missing cell below also wraps to the top of the column: width 3 with 7 elements,
            // index 4 tries 7 and falls back to 1.
            int wrapped = (row + 1) * (maxGridWidth) + column;
            if (wrapped >= activeList.Count)
            {
                wrapped = column;
            }
            n.selectOnDown = activeList[wrapped];
        }

        return n;
    }

    Navigation InitNavigationVertical(Navigation n, int index)
    {
        if (index == 0)
        {
            // Up from the first element goes to the last, and down from the last returns to the
            // first, so the list loops.
            n.selectOnUp = activeList[activeList.Count - 1];
        }
        else
        {
            n.selectOnUp = activeList[index - 1];
        }

        if (index == activeList.Count - 1)
        {
            n.selectOnDown = activeList[0];
        }
        else
        {
            n.selectOnDown = activeList[index + 1];
        }

        // Sliders keep left and right empty so that input stays on the slider instead of leaving
        // the list.
        if (!(activeList[index] is Slider))
        {
            n.selectOnLeft = selectOnLeft;
            n.selectOnRight = selectOnRight;
        }

        return n;
    }

    Navigation InitNavigationHorizontal(Navigation n, int index)
    {
        if (index == 0)
        {
            n.selectOnLeft = activeList[activeList.Count - 1];
        }
        else
        {
            n.selectOnLeft = activeList[index - 1];
        }

        if (index == activeList.Count - 1)
        {
            n.selectOnRight = activeList[0];
        }
        else
        {
            n.selectOnRight = activeList[index + 1];
        }

        if (!(activeList[index] is Slider))
        {
            n.selectOnUp = selectOnUp;
            n.selectOnDown = selectOnDown;
        }

        return n;
    }

    protected virtual bool ElementValid(Selectable s)
    {
        // Requires the element to exist, its own GameObject to be active and it to be
        // interactable; subclasses can narrow this.
        return (s && s.gameObject.activeSelf && s.interactable);
    }

    protected override void Update()
    {
        base.Update();
        // Rebuilds once on the first invalid element; elements that become valid again are only
        // picked up by a later InitializeNavigation or Refresh.
        for (int i = 0; i < activeList.Count; i++)
        {
            if (ElementValid(activeList[i]) == false)
            {
                InitializeNavigation();
                break;
            }
        }
    }

}
