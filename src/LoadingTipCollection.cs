/*
 * Stores loading tip entries as an asset and picks random tips that the current save allows,
 * avoiding repeats until every eligible tip has been shown.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[CreateAssetMenu(menuName ="Meta Data/Loading Tip Collection")]
public class LoadingTipCollection : ScriptableObject
{
    public string importPrefix;

    public List<LoadingTipEntry> loadingTips = new List<LoadingTipEntry>();

    [Serializable]
    public class LoadingTipEntry
    {
        [Localized]
        public string index;

        public bool requireSkill;
        public SkillTreeUnlocks skillRequired;

        public bool requireProgress;
        public ProgressReaderBase.ChoiceEnum progressRequired;

        /// <summary>
        /// With no current CrabFile every tip is allowed; otherwise each enabled requirement must
        /// be unlocked in that save.
        /// </summary>
        public bool CanDisplay()
        {
            if (CrabFile.current)
            {
                if (requireSkill && !CrabFile.current.unlocks[skillRequired].unlocked) { return false; }
                if (requireProgress && !CrabFile.current.progressData[ProgressReaderBase.ParseChoice(progressRequired)].unlocked) { return false; }
            }
            return true;
        }
    }

    /// <summary>
    /// Static, so the seen history is shared by every collection and lasts until cleared; entries
    /// are matched by their index string.
    /// </summary>
    public static List<string> displayedEntries = new List<string>();
    public string GetRandomEntry()
    {
        var eligibleEntries = loadingTips.Where(t => t.CanDisplay());
        var unseenEntries = eligibleEntries.Where(t => !displayedEntries.Contains(t.index));
        // Once every eligible tip has been seen, the history is cleared and the pick is drawn from
        // all eligible tips; that pick is not recorded, so it can come up again on the next call.
        if (unseenEntries.Count() == 0)
        {
            displayedEntries.Clear();
            return Util.RandomSelection(eligibleEntries, t => 1).index;
        }
        var choice = Util.RandomSelection(unseenEntries, t => 1).index;
        displayedEntries.Add(choice);
        return choice;
    }
}
