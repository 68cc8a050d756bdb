using NaughtyAttributes;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CascadingActivator : ProgressReaderBase
{
    [Serializable]
    public class CascadingActivatorEntry
    {
        public GameObject content;
        public CascadingActivatorEntryLogicMode mode;
        public ChoiceEnum[] showIf;

        public enum CascadingActivatorEntryLogicMode
        {
            OR = 0, //only 1 needs to be true for content to be valid
            AND = 1, //all need to be true for content to be valid
        }
    }
    [InfoBox(
        "This is a progress reader designed to control a progressing state of something throughout the game.\r\n" +
        " * it ensures that exactly one of the entries in the content list will be active.\r\n" +
        " * the contentList is designed to be structured in chronological order, and as such the LATER elements on the list take priority.\r\n" +
        " * IE: if entry 3 fulfills its requirements, it will be visible, and entries 0-2 will NOT, regardless of their validity.")]
    public GameObject defaultContent;
    public List<CascadingActivatorEntry> contentList;

    public override bool showDefaultEvents
    {
        get
        {
            return false;
        }
    }

    protected void Awake()
    {
        GameManager.events.OnProgressCheck += CheckProgressData;
        // Applies the current save state right away, so the objects are correct before any
        // progress-check event fires.
        CheckProgressData(CrabFile.current.progressData);
    }
    protected virtual void OnDestroy()
    {
        GameManager.events.OnProgressCheck -= CheckProgressData;
    }

    /// <summary>
    /// OR passes on the first unlocked choice and AND fails on the first locked one. With an empty
    /// showIf, OR gives false and AND gives true.
    /// </summary>
    private bool ContentValid(CascadingActivatorEntry entry, ProgressData data)
    {
        for (int i = 0; i < entry.showIf.Length; i++)
        {
            bool unlocked = data[ParseChoice(entry.showIf[i])].unlocked;
            //OR: return true on first passing value
            if (unlocked && entry.mode == CascadingActivatorEntry.CascadingActivatorEntryLogicMode.OR)
            {
                return true;
            }
            //AND: return false on first failing value
            if (!unlocked && entry.mode == CascadingActivatorEntry.CascadingActivatorEntryLogicMode.AND)
            {
                return false;
            }
        }
        //default values if the loop is completed
        //OR: no value passed, so the content is not valid
        if (entry.mode == CascadingActivatorEntry.CascadingActivatorEntryLogicMode.OR)
        {
            return false;
        }
        //AND: return true only if the loop succeeds
        else if (entry.mode == CascadingActivatorEntry.CascadingActivatorEntryLogicMode.AND)
        {
            return true;
        }
        //default fallback: return false
        return false;
    }

    /// <summary>
    /// Exactly one object ends up active: the last valid entry, or defaultContent when no entry is
    /// valid.
    /// </summary>
    public override void UpdateState(ProgressData data)
    {
        //assume our default case (defaultContent) should be active. however, it shouldn't be if at least 1 valid object is loaded.
        bool defaultShouldBeActive = true;
        
        // Walks the list from the end so the latest valid entry wins; once one is found, every
        // earlier entry is switched off.
        for (int i = contentList.Count - 1; i >= 0; i--)
        {
            CascadingActivatorEntry entry = contentList[i];
            // Null entries are skipped entirely, so their content is left in whatever state it
            // already had.
            if (entry == null)
            {
                continue;
            }
            //if we've already found a valid game object, disable this one and skip the check. The last added item in the list should have priority, hence the "step backwards" the loop is taking.
            if (!defaultShouldBeActive)
            {
                if (entry.content)
                {
                    entry.content.SetActive(false);
                }
                continue;
            }
            if (ContentValid(entry, data))
            {
                if (entry.content)
                {
                    entry.content.SetActive(true);
                }
                defaultShouldBeActive = false;
            }
            else if (entry.content)
            {
                entry.content.SetActive(false);
            }
        }
        // defaultContent must be assigned, because it is set on every update.
        defaultContent.SetActive(defaultShouldBeActive);
    }
}
