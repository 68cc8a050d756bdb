/*
 * Keeps, in one ScriptableObject asset, an unlocked flag for every value of eight progress enums,
 * one list of flag objects per game area, and lets callers read a flag by indexing with an enum
 * value. Each flag list has a parallel lookup list (the fields ending in LT) holding the same ids
 * in the same order. GetProgressIndex turns an enum value into a list position through that lookup
 * list, and appends a new flag to both lists when the value is not found. In the editor, OnEnable
 * runs Init, which rebuilds every flag list in enum-value order while keeping unlocked states,
 * then rebuilds the lookup lists from them, then refreshes names. Inspector buttons that add,
 * remove or reorder flags leave the lookup lists as they were, and running Init afterwards
 * realigns them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelbeLia;
using NaughtyAttributes;
using UnityEngine;


/// <summary>
/// Unity serializes the public list fields with the asset, so flags changed by the inspector
/// buttons are held in the asset's lists. The flag classes and enums are nested here, so other code
/// names them as ProgressData.ShallowsBool, ProgressData.ShallowsProgress and so on.
/// </summary>
[CreateAssetMenu(menuName = "Game Data/Progress Data")]
public class ProgressData : ScriptableObject
{
    
    #region Events

    /// <summary>
    /// Flag for one ShallowsProgress value. The id is the key that FixLists, DetectOldBools and the
    /// lookup lists match on, while name is only text derived from id.
    /// </summary>
    [System.Serializable]
    public class ShallowsBool : ProgressBool
    {
        /// <summary>
        /// Unity stores an enum field as its integer value. Renaming a ShallowsProgress member
        /// keeps this link, but renumbering one leaves the stored number pointing at no member or
        /// at a different one.
        /// </summary>
        public ShallowsProgress id;

        /// <summary>
        /// Starts locked. ToString gives the member name for a declared value, e.g.
        /// ShallowsProgress.TookDamage gives "TookDamage", and the digits for an undeclared one,
        /// e.g. (ShallowsProgress)5 gives "5".
        /// </summary>
        public ShallowsBool(ShallowsProgress e)
        {
            name = e.ToString();
            id = e;
            unlocked = false;
        }

        /// <summary>
        /// Rebuilds name from id on every call. Enum.GetName returns null for a number with no
        /// declared member, so a stale id ends with a null name rather than the digits the
        /// constructor would give.
        /// </summary>
        public override void ChangeName()
        {
            name = System.Enum.GetName(typeof(ShallowsProgress), id);
        }
    }

    /// <summary>
    /// Same shape as ShallowsBool, keyed by OpenOceanProgress and kept in openOceanBools.
    /// </summary>
    [System.Serializable]
    public class OpenOceanBool : ProgressBool
    {
        public OpenOceanProgress id;

        public OpenOceanBool(OpenOceanProgress e)
        {
            this.name = e.ToString();
            id = e;
            unlocked = false;
        }

        public override void ChangeName()
        {
            name = System.Enum.GetName(typeof(OpenOceanProgress), id);
        }
    }

    /// <summary>
    /// Same shape as ShallowsBool, keyed by NewCarciniaProgress and kept in newCarciniaBools.
    /// </summary>
    [System.Serializable]
    public class NewCarciniaBool : ProgressBool
    {
        public NewCarciniaProgress id;

        public NewCarciniaBool(NewCarciniaProgress e)
        {
            this.name = e.ToString();
            id = e;
            unlocked = false;
        }

        public override void ChangeName()
        {
            name = System.Enum.GetName(typeof(NewCarciniaProgress), id);
        }
    }

    /// <summary>
    /// Same shape as ShallowsBool, keyed by ExpiredGroveProgress and kept in expiredGroveBools.
    /// </summary>
    [System.Serializable]
    public class ExpiredGroveBool : ProgressBool
    {
        public ExpiredGroveProgress id;

        public ExpiredGroveBool(ExpiredGroveProgress e)
        {
            this.name = e.ToString();
            id = e;
            unlocked = false;
        }

        public override void ChangeName()
        {
            name = System.Enum.GetName(typeof(ExpiredGroveProgress), id);
        }
    }

    /// <summary>
    /// Same shape as ShallowsBool, keyed by ScuttleportProgress and kept in scuttleportBools.
    /// </summary>
    [System.Serializable]
    public class ScuttleportBool : ProgressBool
    {
        public ScuttleportProgress id;

        public ScuttleportBool(ScuttleportProgress e)
        {
            this.name = e.ToString();
            id = e;
            unlocked = false;
        }

        public override void ChangeName()
        {
            name = System.Enum.GetName(typeof(ScuttleportProgress), id);
        }
    }
    /// <summary>
    /// Same shape as ShallowsBool, keyed by TheUnfathomProgress and kept in theUnfathomBools.
    /// </summary>
    [System.Serializable]
    public class TheUnfathomBool : ProgressBool
    {
        public TheUnfathomProgress id;

        public TheUnfathomBool(TheUnfathomProgress e)
        {
            this.name = e.ToString();
            id = e;
            unlocked = false;
        }

        public override void ChangeName()
        {
            name = System.Enum.GetName(typeof(TheUnfathomProgress), id);
        }
    }

    /// <summary>
    /// Same shape as ShallowsBool, keyed by TheBleachedCityProgress and kept in
    /// theBleachedCityBools.
    /// </summary>
    [System.Serializable]
    public class TheBleachedCityBool : ProgressBool
    {
        public TheBleachedCityProgress id;

        public TheBleachedCityBool(TheBleachedCityProgress e)
        {
            this.name = e.ToString();
            id = e;
            unlocked = false;
        }

        public override void ChangeName()
        {
            name = System.Enum.GetName(typeof(TheBleachedCityProgress), id);
        }
    }

    /// <summary>
    /// Same shape as ShallowsBool, keyed by TrashIslandProgress and kept in trashIslandBools.
    /// </summary>
    [System.Serializable]
    public class TrashIslandBool : ProgressBool
    {
        public TrashIslandProgress id;

        public TrashIslandBool(TrashIslandProgress e)
        {
            this.name = e.ToString();
            id = e;
            unlocked = false;
        }

        public override void ChangeName()
        {
            name = System.Enum.GetName(typeof(TrashIslandProgress), id);
        }
    }
    #endregion

    

    /// <summary>
    /// Common base that the indexers return, so callers can read or set unlocked without knowing
    /// the area. It carries no id; each subclass adds one with its own enum type.
    /// </summary>
    [Serializable]
    public class ProgressBool
    {
        public string name;
        /// <summary>
        /// The progress state. New entries start false. FixLists copies the value across from a
        /// matching old entry, and the Complete buttons set it true for a whole area.
        /// </summary>
        public bool unlocked = false;
        

        /// <summary>
        /// Does nothing in the base class, so GetIDString on a plain ProgressBool returns whatever
        /// name was stored. Each subclass overrides it to rebuild name from its id.
        /// </summary>
        public virtual void ChangeName()
        {
            
        }

        /// <summary>
        /// Refreshes name before returning it, so the result follows the current id even if the
        /// stored name was stale. For an id with no declared member the result is null.
        /// </summary>
        public string GetIDString()
        {
            ChangeName();
            return name;
        }
    }

    /// <summary>
    /// Order matters here. FixLists replaces every flag list with new objects in enum-value order.
    /// CreateLT then rebuilds each lookup list from those new lists, so position i in both refers
    /// to the same id. AssignNames runs last. Running CreateLT before FixLists would leave lookup
    /// positions matching the old order.
    /// </summary>
    [Button]
    public void Init()
    {
        FixLists();
        CreateLT();
        AssignNames();
    }
    
    /// <summary>
    /// Rebuilds each area list from scratch, with one new entry per declared enum value that takes
    /// unlocked from the first old entry with the same id. Old entries with undeclared ids are
    /// dropped, later duplicates lose their state, and the order becomes that of Enum.GetValues.
    /// Each list must already exist, since Find is called on it and null lists are not replaced
    /// here.
    /// </summary>
    [Button]
    public void FixLists()
    {
        // Enum.GetValues sorts by numeric value, not by declaration. For ShallowsProgress this
        // puts GotFirstShell (500) before SawLevelUpTutorial (550), although the enum declares
        // them the other way round.
        var currentShallowsEnums = ((ShallowsProgress[]) Enum.GetValues(typeof(ShallowsProgress))).ToList();
        var replacementList = new List<ShallowsBool>();
        foreach (ShallowsProgress priorShallowsEnum in currentShallowsEnums)
        {
            ShallowsBool newBool = new ShallowsBool(priorShallowsEnum);
            // Find returns the first match, so if the old list held this id twice, only the first
            // copy's unlocked state is carried over.
            ShallowsBool match = shallowsBools.Find(x => x.id == newBool.id);
            if (match != null)
            {
                newBool.unlocked = match.unlocked;
            }
            replacementList.Add(newBool);
        }
        // The field now refers to a new list object. shallowsLT still reflects the old order until
        // CreateLT runs.
        shallowsBools = replacementList;
        
        // The same rebuild is repeated for the remaining seven areas, each with its own enum type
        // and list.
        var currentNCEnums = ((NewCarciniaProgress[]) Enum.GetValues(typeof(NewCarciniaProgress))).ToList();
        var replacementList2 = new List<NewCarciniaBool>();
        foreach (NewCarciniaProgress priorNCEnum in currentNCEnums)
        {
            NewCarciniaBool newBool = new NewCarciniaBool(priorNCEnum);
            NewCarciniaBool match = newCarciniaBools.Find(x => x.id == newBool.id);
            if (match != null)
            {
                newBool.unlocked = match.unlocked;
            }
            replacementList2.Add(newBool);
        }
        newCarciniaBools = replacementList2;
        
        var currentOOEnums = ((OpenOceanProgress[]) Enum.GetValues(typeof(OpenOceanProgress))).ToList();
        var replacementList3 = new List<OpenOceanBool>();
        foreach (OpenOceanProgress priorOOEnum in currentOOEnums)
        {
            OpenOceanBool newBool = new OpenOceanBool(priorOOEnum);
            OpenOceanBool match = openOceanBools.Find(x => x.id == newBool.id);
            if (match != null)
            {
                newBool.unlocked = match.unlocked;
            }
            replacementList3.Add(newBool);
        }
        openOceanBools = replacementList3;
        
        var currentGroveEnums = ((ExpiredGroveProgress[]) Enum.GetValues(typeof(ExpiredGroveProgress))).ToList();
        var replacementList4 = new List<ExpiredGroveBool>();
        foreach (ExpiredGroveProgress priorGroveEnum in currentGroveEnums)
        {
            ExpiredGroveBool newBool = new ExpiredGroveBool(priorGroveEnum);
            ExpiredGroveBool match = expiredGroveBools.Find(x => x.id == newBool.id);
            if (match != null)
            {
                newBool.unlocked = match.unlocked;
            }
            replacementList4.Add(newBool);
        }
        expiredGroveBools = replacementList4;
        
        var currentScuttleEnums = ((ScuttleportProgress[]) Enum.GetValues(typeof(ScuttleportProgress))).ToList();
        var replacementList5 = new List<ScuttleportBool>();
        foreach (ScuttleportProgress priorScuttleEnum in currentScuttleEnums)
        {
            ScuttleportBool newBool = new ScuttleportBool(priorScuttleEnum);
            ScuttleportBool match = scuttleportBools.Find(x => x.id == newBool.id);
            if (match != null)
            {
                newBool.unlocked = match.unlocked;
            }
            replacementList5.Add(newBool);
        }
        scuttleportBools = replacementList5;
        
        var currentUnfathomEnums = ((TheUnfathomProgress[]) Enum.GetValues(typeof(TheUnfathomProgress))).ToList();
        var replacementList6 = new List<TheUnfathomBool>();
        foreach (TheUnfathomProgress priorUnfathomEnum in currentUnfathomEnums)
        {
            TheUnfathomBool newBool = new TheUnfathomBool(priorUnfathomEnum);
            TheUnfathomBool match = theUnfathomBools.Find(x => x.id == newBool.id);
            if (match != null)
            {
                newBool.unlocked = match.unlocked;
            }
            replacementList6.Add(newBool);
        }
        theUnfathomBools = replacementList6;
        
        var currentBleachEnums = ((TheBleachedCityProgress[]) Enum.GetValues(typeof(TheBleachedCityProgress))).ToList();
        var replacementList7 = new List<TheBleachedCityBool>();
        foreach (TheBleachedCityProgress priorBleachEnum in currentBleachEnums)
        {
            TheBleachedCityBool newBool = new TheBleachedCityBool(priorBleachEnum);
            TheBleachedCityBool match = theBleachedCityBools.Find(x => x.id == newBool.id);
            if (match != null)
            {
                newBool.unlocked = match.unlocked;
            }
            replacementList7.Add(newBool);
        }
        theBleachedCityBools = replacementList7;
        
        var currentTrashIslandEnums = ((TrashIslandProgress[]) Enum.GetValues(typeof(TrashIslandProgress))).ToList();
        var replacementList8 = new List<TrashIslandBool>();
        foreach (TrashIslandProgress priorTrashIslandEnum in currentTrashIslandEnums)
        {
            TrashIslandBool newBool = new TrashIslandBool(priorTrashIslandEnum);
            TrashIslandBool match = trashIslandBools.Find(x => x.id == newBool.id);
            if (match != null)
            {
                newBool.unlocked = match.unlocked;
            }
            replacementList8.Add(newBool);
        }
        trashIslandBools = replacementList8;
    }

    /// <summary>
    /// Runs Init whenever Unity enables the asset inside the editor, including editor play mode. In
    /// a built player Application.isEditor is false, so the serialized lists are used as stored,
    /// with no rebuild.
    /// </summary>
    private void OnEnable()
    {
        if (Application.isEditor)
        {
            Init();
        }
    }

    /// <summary>
    /// Within each list, finds entries that share a name and keeps only the first of each group.
    /// Matching is by name, not id, so names must be current; Init or AssignNames refresh them.
    /// Example: names A, B, A, A at positions 0 to 3. While i is 0, positions 2 and 3 are marked. i
    /// = 2 and i = 3 are then skipped because those items are already marked, leaving A, B.
    /// </summary>
    [Button]
    public void RemoveDuplicatesFromList()
    {
        // One removal list serves all eight areas. Items are collected first and removed
        // afterwards, so no removal shifts positions while the loops are still indexing.
        List<ProgressBool> toRemove = new List<ProgressBool>();
        for (int i = 0; i < shallowsBools.Count; i++)
        {
            var item1 = shallowsBools[i];

            // Skipping items that are already marked stops a later duplicate from marking the
            // first copy, which would remove every member of the group.
            if (!toRemove.Contains(item1))
            {
                for (int j = 0; j < shallowsBools.Count; j++)
                {
                    var item2 = shallowsBools[j];
                    // i != j compares positions, so an entry never matches itself even though its
                    // name equals its own.
                    if (item1.name == item2.name && (i != j))
                    {
                        toRemove.Add(item2);
                    }
                }
            }
        }
        for (int i = 0; i < newCarciniaBools.Count; i++)
        {
            var item1 = newCarciniaBools[i];
            if (!toRemove.Contains(item1))
            {
                for (int j = 0; j < newCarciniaBools.Count; j++)
                {
                    var item2 = newCarciniaBools[j];
                    if (item1.name == item2.name && (i != j))
                    {
                        toRemove.Add(item2);
                    }
                }
            }
        }
        for (int i = 0; i < openOceanBools.Count; i++)
        {
            var item1 = openOceanBools[i];
            if (!toRemove.Contains(item1))
            {
                for (int j = 0; j < openOceanBools.Count; j++)
                {
                    var item2 = openOceanBools[j];
                    if (item1.name == item2.name && (i != j))
                    {
                        toRemove.Add(item2);
                    }
                }
            }
        }
        for (int i = 0; i < expiredGroveBools.Count; i++)
        {
            var item1 = expiredGroveBools[i];
            if (!toRemove.Contains(item1))
            {
                for (int j = 0; j < expiredGroveBools.Count; j++)
                {
                    var item2 = expiredGroveBools[j];
                    if (item1.name == item2.name && (i != j))
                    {
                        toRemove.Add(item2);
                    }
                }
            }
        }
        for (int i = 0; i < scuttleportBools.Count; i++)
        {
            var item1 = scuttleportBools[i];
            if (!toRemove.Contains(item1))
            {
                for (int j = 0; j < scuttleportBools.Count; j++)
                {
                    var item2 = scuttleportBools[j];
                    if (item1.name == item2.name && (i != j))
                    {
                        toRemove.Add(item2);
                    }
                }
            }
        }
        for (int i = 0; i < theUnfathomBools.Count; i++)
        {
            var item1 = theUnfathomBools[i];
            if (!toRemove.Contains(item1))
            {
                for (int j = 0; j < theUnfathomBools.Count; j++)
                {
                    var item2 = theUnfathomBools[j];
                    if (item1.name == item2.name && (i != j))
                    {
                        toRemove.Add(item2);
                    }
                }
            }
        }
        for (int i = 0; i < theBleachedCityBools.Count; i++)
        {
            var item1 = theBleachedCityBools[i];
            if (!toRemove.Contains(item1))
            {
                for (int j = 0; j < theBleachedCityBools.Count; j++)
                {
                    var item2 = theBleachedCityBools[j];
                    if (item1.name == item2.name && (i != j))
                    {
                        toRemove.Add(item2);
                    }
                }
            }
        }
        for (int i = 0; i < trashIslandBools.Count; i++)
        {
            var item1 = trashIslandBools[i];
            if (!toRemove.Contains(item1))
            {
                for (int j = 0; j < trashIslandBools.Count; j++)
                {
                    var item2 = trashIslandBools[j];
                    if (item1.name == item2.name && (i != j))
                    {
                        toRemove.Add(item2);
                    }
                }
            }
        }
        // Each marked item is tried against every area list. Contains and Remove compare object
        // references, so the item leaves only the list that actually holds it. The as cast there
        // always matches that list's element type.
        foreach (var removeable in toRemove)
        {
            if (shallowsBools.Contains(removeable))
            {
                shallowsBools.Remove(removeable as ShallowsBool);
            }

            if (newCarciniaBools.Contains(removeable))
            {
                newCarciniaBools.Remove(removeable as NewCarciniaBool);
            }

            if (expiredGroveBools.Contains(removeable))
            {
                expiredGroveBools.Remove(removeable as ExpiredGroveBool);
            }

            if (openOceanBools.Contains(removeable))
            {
                openOceanBools.Remove(removeable as OpenOceanBool);
            }

            if (scuttleportBools.Contains(removeable))
            {
                scuttleportBools.Remove(removeable as ScuttleportBool);
            }


            if (theUnfathomBools.Contains(removeable))
            {
                theUnfathomBools.Remove(removeable as TheUnfathomBool);
            }

            if (theBleachedCityBools.Contains(removeable))
            {
                theBleachedCityBools.Remove(removeable as TheBleachedCityBool);
            }

            if (trashIslandBools.Contains(removeable))
            {
                trashIslandBools.Remove(removeable as TrashIslandBool);
            }
        }
    }

    /// <summary>
    /// Removes the first occurrence of old from the given list, compared by reference. An item that
    /// is not present leaves the list unchanged.
    /// </summary>
    public void RemoveBool(ProgressBool old, List<ProgressBool> boolList)
    {
        if (boolList.Contains(old))
        {
            boolList.Remove(old);
        }
    }

    /// <summary>
    /// Unlike FixLists, this keeps existing entries, their order and any duplicates. It only
    /// appends a locked entry for each declared value that has none, so new values land at the end.
    /// Null lists are replaced with empty ones first. The lookup lists do not gain the appended ids
    /// until Init rebuilds them.
    /// </summary>
    [Button]
    public void AddNewBools()
    {
        if (shallowsBools == null)
            shallowsBools = new List<ShallowsBool>();
        if (expiredGroveBools == null)
            expiredGroveBools = new List<ExpiredGroveBool>();
        if (openOceanBools == null)
            openOceanBools = new List<OpenOceanBool>();
        if (newCarciniaBools == null)
            newCarciniaBools = new List<NewCarciniaBool>();
        if (scuttleportBools == null)
            scuttleportBools = new List<ScuttleportBool>();
        if (theUnfathomBools == null)
            theUnfathomBools = new List<TheUnfathomBool>();
        if (theBleachedCityBools == null)
            theBleachedCityBools = new List<TheBleachedCityBool>();
        if (trashIslandBools == null)
            trashIslandBools = new List<TrashIslandBool>();
        foreach (var shallowsEnum in ((ShallowsProgress[]) Enum.GetValues(typeof(ShallowsProgress))))
        {
            
            // Find returns null only when no entry has this id, and that is the only case that
            // adds. Existing entries are never altered.
            if (shallowsBools.Find(x => x.id == shallowsEnum) == null)
            {
                ShallowsBool newBool = new ShallowsBool(shallowsEnum);
                shallowsBools.Add(newBool);
            }
        }
        foreach (var enumItem in ((ExpiredGroveProgress[])Enum.GetValues(typeof(ExpiredGroveProgress))))
        {
            
            if (expiredGroveBools.Find(x => x.id == enumItem) == null)
            {
                ExpiredGroveBool newBool = new ExpiredGroveBool(enumItem);
                expiredGroveBools.Add(newBool);
            }
        }
        foreach (var enumItem in ((OpenOceanProgress[])Enum.GetValues(typeof(OpenOceanProgress))))
        {
            
            if (openOceanBools.Find(x => x.id == enumItem) == null)
            {
                OpenOceanBool newBool = new OpenOceanBool(enumItem);
                openOceanBools.Add(newBool);
            }
        }
        foreach (var enumItem in ((NewCarciniaProgress[])Enum.GetValues(typeof(NewCarciniaProgress))))
        {
            
            if (newCarciniaBools.Find(x => x.id == enumItem) == null)
            {
                NewCarciniaBool newBool = new NewCarciniaBool(enumItem);
                newCarciniaBools.Add(newBool);
            }
        }
        foreach (var enumItem in ((ScuttleportProgress[])Enum.GetValues(typeof(ScuttleportProgress))))
        {
            
            if (scuttleportBools.Find(x => x.id == enumItem) == null)
            {
                ScuttleportBool newBool = new ScuttleportBool(enumItem);
                scuttleportBools.Add(newBool);
            }
        }
        foreach (var enumItem in ((TheUnfathomProgress[])Enum.GetValues(typeof(TheUnfathomProgress))))
        {
            if (theUnfathomBools.Find(x => x.id == enumItem) == null)
            {
                TheUnfathomBool newBool = new TheUnfathomBool(enumItem);
                theUnfathomBools.Add(newBool);
            }
        }
        foreach (var enumItem in ((TheBleachedCityProgress[])Enum.GetValues(typeof(TheBleachedCityProgress))))
        {
            if (theBleachedCityBools.Find(x => x.id == enumItem) == null)
            {
                TheBleachedCityBool newBool = new TheBleachedCityBool(enumItem);
                theBleachedCityBools.Add(newBool);
            }
        }
        foreach (var enumItem in ((TrashIslandProgress[])Enum.GetValues(typeof(TrashIslandProgress))))
        {
            if (trashIslandBools.Find(x => x.id == enumItem) == null)
            {
                TrashIslandBool newBool = new TrashIslandBool(enumItem);
                trashIslandBools.Add(newBool);
            }
        }
    }
    /// <summary>
    /// Removes bools from scriptable object lists if they don't exist anymore.
    /// Debug purposes only.
    /// </summary>
    [Button]
    public void DetectOldBools()
    {
        // Names are refreshed first so that the log messages show current names. For an id with no
        // declared member, that name is null.
        AssignNames();
        
        // Removal is deferred to the last loop, because removing inside the index loops would
        // shift later entries down one and skip the entry that follows.
        var removalList = new List<ProgressBool>();
        var realShallowsList = ((ShallowsProgress[])Enum.GetValues(typeof(ShallowsProgress))).ToList();
        for (int i = 0; i < shallowsBools.Count; i++)
        {
            // An entry stays whenever its id equals any declared value, whatever its position.
            // Only numbers no longer declared, such as a member deleted or renumbered after data
            // was saved, are collected.
            if (!realShallowsList.Contains(shallowsBools[i].id))
            {
                Teltavex.LogError($"Shallows: {shallowsBools[i].name} with value {shallowsBools[i].name} is not real anymore. Take away.");
                removalList.Add(shallowsBools[i]);
            }
        }
        var realNEWCARCINIALIST = ((NewCarciniaProgress[])Enum.GetValues(typeof(NewCarciniaProgress))).ToList();
        for (int i = 0; i < newCarciniaBools.Count; i++)
        {
            if (!realNEWCARCINIALIST.Contains(newCarciniaBools[i].id))
            {
                Teltavex.LogError($"NC: {newCarciniaBools[i].name} with value {newCarciniaBools[i].name} is not real anymore. Take away.");
                removalList.Add(newCarciniaBools[i]);
            }
        }
        var realOPENOCEANLIST = ((OpenOceanProgress[])Enum.GetValues(typeof(OpenOceanProgress))).ToList();
        for (int i = 0; i < openOceanBools.Count; i++)
        {
            if (!realOPENOCEANLIST.Contains(openOceanBools[i].id))
            {
                Teltavex.LogError($"OO: {openOceanBools[i].name} with value {openOceanBools[i].id} at index {i} is not real anymore. Take away.");
                removalList.Add(openOceanBools[i]);
            }
        }
        var realGROVELIST = ((ExpiredGroveProgress[])Enum.GetValues(typeof(ExpiredGroveProgress))).ToList();
        for (int i = 0; i < expiredGroveBools.Count; i++)
        {
            if (!realGROVELIST.Contains(expiredGroveBools[i].id))
            {
                Teltavex.LogError($"grove: {expiredGroveBools[i].name} with value {expiredGroveBools[i].name} is not real anymore. Take away.");
                removalList.Add(expiredGroveBools[i]);
            }
        }
        var realScuttleList = ((ScuttleportProgress[])Enum.GetValues(typeof(ScuttleportProgress))).ToList();
        for (int i = 0; i < scuttleportBools.Count; i++)
        {
            if (!realScuttleList.Contains(scuttleportBools[i].id))
            {
                Teltavex.LogError($"scuttle: {scuttleportBools[i].name} with value {scuttleportBools[i].name} is not real anymore. Take away.");
                removalList.Add(scuttleportBools[i]);
            }
        }
        var realUnfathomList = ((TheUnfathomProgress[])Enum.GetValues(typeof(TheUnfathomProgress))).ToList();
        for (int i = 0; i < theUnfathomBools.Count; i++)
        {
            if (!realUnfathomList.Contains(theUnfathomBools[i].id))
            {
                Teltavex.LogError($"unfathom: {theUnfathomBools[i].name} with value {theUnfathomBools[i].name} is not real anymore. Take away.");
                removalList.Add(theUnfathomBools[i]);
            }
        }
        var realBleachList = ((TheBleachedCityProgress[])Enum.GetValues(typeof(TheBleachedCityProgress))).ToList();
        for (int i = 0; i < theBleachedCityBools.Count; i++)
        {
            if (!realBleachList.Contains(theBleachedCityBools[i].id))
            {
                Teltavex.LogError($"bleach: {theBleachedCityBools[i].name} with value {theBleachedCityBools[i].name} is not real anymore. Take away.");
                removalList.Add(theBleachedCityBools[i]);
            }
        }
        var realTrashIslandList = ((TrashIslandProgress[])Enum.GetValues(typeof(TrashIslandProgress))).ToList();
        for (int i = 0; i < trashIslandBools.Count; i++)
        {
            if (!realTrashIslandList.Contains(trashIslandBools[i].id))
            {
                Teltavex.LogError($"{trashIslandBools[i].id} is not real anymore. Take away.");
                removalList.Add(trashIslandBools[i]);
            }
        }
        // Each collected item came from one typed area list. Only the cast matching its own flag
        // type yields non-null, so the item leaves only that list.
        for (int i = 0; i < removalList.Count; i++)
        {
            var item = removalList[i] as ShallowsBool;
            if (item != null)
                shallowsBools.Remove(item);
            var item2 = removalList[i] as NewCarciniaBool;
            if (item2 != null)
                newCarciniaBools.Remove(item2);
            var item3 = removalList[i] as OpenOceanBool;
            if (item3 != null)
                openOceanBools.Remove(item3);
            var item4 = removalList[i] as ExpiredGroveBool;
            if (item4 != null)
                expiredGroveBools.Remove(item4);
            var item5 = removalList[i] as ScuttleportBool;
            if (item5 != null)
                scuttleportBools.Remove(item5);
            var item6 = removalList[i] as TheUnfathomBool;
            if (item6 != null)
                theUnfathomBools.Remove(item6);
            var item7 = removalList[i] as TheBleachedCityBool;
            if (item7 != null)
                theBleachedCityBools.Remove(item7);
            var item8 = removalList[i] as TrashIslandBool;
            if (item8 != null)
                trashIslandBools.Remove(item8);
        }
    }


    /// <summary>
    /// Used when the caller only has an Enum. Each is test unboxes the value and routes it to the
    /// matching area's GetProgressIndex, which may append a new flag, so a read can grow the lists.
    /// Any other enum type, and a null argument, falls through to the error log and returns null. A
    /// caller with a statically typed value such as ShallowsProgress.TookDamage binds to the typed
    /// indexers below, since they need no conversion to Enum.
    /// </summary>
    public ProgressBool this[Enum e]
    {
        get
        {
            if (e is ShallowsProgress index)
            {
                return shallowsBools[GetProgressIndex(index)];
            }

            if (e is ExpiredGroveProgress index2)
            {
                return expiredGroveBools[GetProgressIndex(index2)];
            }
 
            if (e is OpenOceanProgress index3)
            {
                return openOceanBools[GetProgressIndex(index3)];
            }
 
            if (e is NewCarciniaProgress index4)
            {
                return newCarciniaBools[GetProgressIndex(index4)];
            }
            if (e is TheUnfathomProgress index5)
            {
                return theUnfathomBools[GetProgressIndex(index5)];
            }
 
            if (e is TheBleachedCityProgress index6)
            {
                return theBleachedCityBools[GetProgressIndex(index6)];
            }
 
            if (e is TrashIslandProgress index7)
            {
                return trashIslandBools[GetProgressIndex(index7)];
            }
 
            if (e is ScuttleportProgress index8)
            {
                return scuttleportBools[GetProgressIndex(index8)];
            }

            Teltavex.LogError("Tried to access invalid save bool.");
            return null;
        }
    }

    

    /// <summary>
    /// The position from the lookup list is used directly on the flag list. These return the right
    /// flag only while both lists line up, which CreateLT and GetProgressIndex maintain.
    /// </summary>
    public ProgressBool this[ShallowsProgress e] => shallowsBools[GetProgressIndex(e)];
    public ProgressBool this[ScuttleportProgress e] => scuttleportBools[GetProgressIndex(e)];

    public ProgressBool this[ExpiredGroveProgress e] => expiredGroveBools[GetProgressIndex(e)];
    public ProgressBool this[OpenOceanProgress e] => openOceanBools[GetProgressIndex(e)];
    public ProgressBool this[NewCarciniaProgress e] => newCarciniaBools[GetProgressIndex(e)];

    public ProgressBool this[TheUnfathomProgress e] => theUnfathomBools[GetProgressIndex(e)];
    public ProgressBool this[TrashIslandProgress e] => trashIslandBools[GetProgressIndex(e)];
    public ProgressBool this[TheBleachedCityProgress e] => theBleachedCityBools[GetProgressIndex(e)];
    

    public void CheckAllProgress()
    {
    }
    #region ProgressData

    /// <summary>
    /// Flag list for the Shallows area. Its order is whatever the last FixLists, AddNewBools,
    /// ResetArraysToMax or GetProgressIndex call left. After CreateLT, position i pairs with
    /// shallowsLT[i].
    /// </summary>
    public List<ShallowsBool> shallowsBools = new List<ShallowsBool>();

    /// <summary>
    /// Lookup list of ids that mirrors shallowsBools. ReadOnly only blocks editing in the
    /// NaughtyAttributes inspector; CreateLT clears it and refills it from shallowsBools.
    /// </summary>
    [ReadOnly]
    public List<ShallowsProgress> shallowsLT = new List<ShallowsProgress>();

    #region Shallows Enums

    /// <summary>
    /// Values are stored as numbers, so the gaps let a new member go between existing ones without
    /// changing any saved number. NotSelected is implicitly 0 and comes first in Enum.GetValues, so
    /// each area list gets a flag for it too.
    /// </summary>
    public enum ShallowsProgress
    {
        NotSelected,
        SawIntroCutscene = 100,
        FinishedLoanSharkSequence = 200,
        CrossedThreshold = 300,
        RangoonChase = 325,
        TookDamage = 350,
        EnteredShallows = 400,
        /// <summary>
        /// Declared before GotFirstShell but numerically larger, so it follows GotFirstShell in
        /// every list built from Enum.GetValues.
        /// </summary>
        SawLevelUpTutorial = 550,
        GotFirstShell = 500,
        /// <summary>
        /// Each Seen member sits just below its Defeated partner (590 and 600 here), so the pair
        /// stays adjacent in value order.
        /// </summary>
        NephroSeen = 590,
        NephroDefeated = 600,


        FrontGateOpened = 700,
        GotStringQuest = 800,
        JumpedOnPipe = 850,
        PipeNettingShortcut1 = 870,
        PipeNettingShortcut2 = 880,
        MoonCavesNettingShortcut = 890,

        TalkedToMoonsnail = 900,
        KilledMoonCavesGhostCrab = 920,
        UnlockedUmamiShop = 950,


        PearlPickedUp = 1000,
        EnteredFallenSlacktide = 1050,


        JuiceDoorOpen = 1100,
        TowerNettingShortcut = 1150,

        BigDoorOpen = 1200,


        LobsterWallPermaBroken = 1300,


        DuchessSeen = 1390,
        DuchessDefeated = 1400,


        GardenDoorOpen = 1450,

        RoyalSplitterSeen = 1490,
        RoyalSplitterDefeated = 1500,

        BottleBrusierSeen = 1590,
        BottleBrusierDefeated = 1600,
    }
    #endregion
    
    /// <summary>
    /// Flag list for the Expired Grove area. Position i pairs with expiredGroveLT[i] after
    /// CreateLT.
    /// </summary>
    public List<ExpiredGroveBool> expiredGroveBools = new List<ExpiredGroveBool>();
    
    /// <summary>
    /// Lookup ids for expiredGroveBools, rebuilt by CreateLT.
    /// </summary>
    [ReadOnly]
    public List<ExpiredGroveProgress> expiredGroveLT = new List<ExpiredGroveProgress>();
    /// <summary>
    /// Numbered from 10 upward. TopodaReset at 305 comes directly after TopodaDefeated at 300 in
    /// value order.
    /// </summary>
    public enum ExpiredGroveProgress
    {
        NotSelected,
        EnteredGrove = 10,
        OilDrumShortcutNetting1 = 50,
        OilDrumShortcutNetting2 = 75,
        ReachedRainbowRiver = 80,
        HasDroppedBridge = 100,
        HeikeaSeen = 140,
        HeikeaDefeated = 150,
        CaveShortcut = 175,
        GateHasOpened = 200,
        SniperDefeated = 250,
        TopodaSeen = 290,
        TopodaDefeated = 300,
        TopodaReset = 305,
        UnlockedTechniqueShop = 400,
        ScuttleportShortcutTo = 500,
        ScuttleportShortcutFrom = 600,
        LichenthropeSeen = 690,
        LichenthropeDefeated = 700,
        OilDrumBrusierSeen = 790,
        OilDrumBrusierDefeated = 800,
    }
    
    /// <summary>
    /// Flag list for the Open Ocean area. Position i pairs with openOceanLT[i] after CreateLT.
    /// </summary>
    public List<OpenOceanBool> openOceanBools = new List<OpenOceanBool>();
    
    /// <summary>
    /// Lookup ids for openOceanBools, rebuilt by CreateLT.
    /// </summary>
    [ReadOnly]
    public List<OpenOceanProgress> openOceanLT = new List<OpenOceanProgress>();
    /// <summary>
    /// BroomCliffsNettingShortcut2 at 55 sits between 50 and 60, which is how the gaps let a member
    /// be inserted without renumbering.
    /// </summary>
    public enum OpenOceanProgress
    {
        NotSelected,
        EnteredOpenOcean = 10,
        CenterVistaNettingShortcut = 20,
        GarbagePlateauNettingShortcut = 30,
        AnchorCaveNettingShortcut = 40,
        BroomCliffsNettingShortcut1 = 50,
        BroomCliffsNettingShortcut2 = 55,
        CoralOutcroppingNettingShortcut = 60,

        CoralOutcroppingEelectrocute = 70,
        AnchorCaveEelectrocute = 80,
        GarbageMagnetEelectrocute = 90,
        GarbagePlateauEelectrocute = 100,
        BroomCliffsEelectrocute = 110,
        GroveEelectrocute = 120,
        DollyAcquired = 290,
        CrabRaveKilled = 300,
        PagurusSeen = 390,
        PagurusDefeated = 400,
    }
    
    /// <summary>
    /// Flag list for the New Carcinia area. Position i pairs with newCarciniaLT[i] after CreateLT.
    /// </summary>
    public List<NewCarciniaBool> newCarciniaBools = new List<NewCarciniaBool>();
    
    /// <summary>
    /// Lookup ids for newCarciniaBools, rebuilt by CreateLT.
    /// </summary>
    [ReadOnly]
    public List<NewCarciniaProgress> newCarciniaLT = new List<NewCarciniaProgress>();
    /// <summary>
    /// TradeRouteShortcut is 5, below EnteredNewCarcinia at 10, so it comes second in value order,
    /// right after NotSelected.
    /// </summary>
    public enum NewCarciniaProgress
    {
        NotSelected,
        TradeRouteShortcut = 5,

        EnteredNewCarcinia = 10,

        VisitedAllShops = 100,


        SeenGarbageDayScene = 200,
        BrokeCoolCrystal = 225,
        GotAnyMap = 250,
        GotExpiredGroveMap = 300,
        PlacedExpiredGroveMap = 310,
        GotFlotsamValeMap = 400,
        PlacedFlotsamValeMap = 410,
        GotPagurusMap = 500,
        PlacedPagurusMap = 510,
        LeftCitySincePlacingMap = 520,
        CompletedMap = 600,
    }
    
    /// <summary>
    /// Flag list for the Scuttleport area. Position i pairs with scuttleportLT[i] after CreateLT.
    /// </summary>
    public List<ScuttleportBool> scuttleportBools = new List<ScuttleportBool>();
    
    /// <summary>
    /// Lookup ids for scuttleportBools, rebuilt by CreateLT.
    /// </summary>
    [ReadOnly]
    public List<ScuttleportProgress> scuttleportLT = new List<ScuttleportProgress>();
    /// <summary>
    /// Some member names here also appear in TheUnfathomProgress, such as ReachedPinBarge. They are
    /// separate enum types, so each has its own flag in its own list.
    /// </summary>
    public enum ScuttleportProgress
        {
        NotSelected,

        
        InkertonFought = 25,

        
        ConsortiumShortcut = 50,
        LookoutShortcut = 100,
        LowSwampShortcut = 125,
        LowSwampShortcut2 = 130,
        AirPocketShortcut = 135,


        PostBossUpCurrent = 145,


        LookoutCrane = 150,

        BlockerCrane = 175,

        CaveCrane = 200,


        FreedShromp = 210,

        
        FacilitiesEntrance = 225, 

        
        EnteredFacilities = 250,


        FirstMagnets = 300,
        ReachedFirstMagnetPlatform = 310,
        ReachedSecondMagnetPlatform = 320,
        ReachedThirdMagnetPlatform = 330,
        PlatformShortcutReel = 350,


        ElevatorActivated = 400,
        SurvivorsCraneActivated = 475,
        OfficeShuttersOn = 500,

        
        TrashReturn = 550,

        
        ScrubbersOn = 600,

        
        PropanePlatformDescend = 700,

        RoofShortcut = 750,
        ScaffoldingRaise = 800,
        
        
        VoltaiSeen = 840,
        VoltaiDefeated = 850,


        BossShuttersOpen = 900, 
        BoatPowered = 1000,


        ReachedPinBarge = 1100,
        
        
        ConsortiumSeen = 1190,
        ConsortiumDefeated = 1200,
        

        RolandSeen = 1290,
        RolandDefeated = 1300,
        
        RollerBrusierSeen = 1390,
        RollerBrusierDefeated = 1400,
        

        TwinPistolsSeen = 1490,
        TwinPistolsDefeated = 1500,


    }
    
    /// <summary>
    /// Flag list for The Unfathom area. Position i pairs with theUnfathomLT[i] after CreateLT.
    /// </summary>
    public List<TheUnfathomBool> theUnfathomBools = new List<TheUnfathomBool>();
    
    /// <summary>
    /// Lookup ids for theUnfathomBools, rebuilt by CreateLT.
    /// </summary>
    [ReadOnly]
    public List<TheUnfathomProgress> theUnfathomLT = new List<TheUnfathomProgress>();
    /// <summary>
    /// Value order follows the numbers, so the early members run 5, 10, 25, 40, 50, 59, 69, 75, 100
    /// in that order.
    /// </summary>
    public enum TheUnfathomProgress
    {
        
        NotSelected,
        SawDeepIntroScene = 5,
        ConfirmedTreasureEmpty = 10,
        NemmaSavedKril = 25,
        ReachedPinBarge = 40,
        ShockDoor1 = 50,
        PetrochSeen = 59,
        PetrochDefeated = 69,
        ActivatedPetrochShell = 75,
        GlowstickA = 100,
        
        GlowstickB = 200,
        ShockDoor2 = 250,

        GlowstickC = 300,


        ShortcutDoor1 = 350,
        GlowstickD = 400,
        
        GlowstickE = 500,


        GlowstickF = 600,
        GlowstickG = 700,


        GlowstickH = 800,
        GlowstickI = 900,


        ShortcutDoor2 = 950,
        GlowstickJ = 1000,
        
        GlowstickK  = 1100,
        ShockDoor3 = 1150,
        GlowstickL = 1200,


        GlowstickM = 1300,
        GlowstickN = 1400,
        GlowstickO = 1500,
        GlowstickP = 1600,
        GlowstickQ = 1700,
        GlowstickR = 1800,
        GlowstickS = 1900,


        GlowstickT = 2000,
        
        GlowstickU = 2100,
        ShortcutDoor3 = 2150,
        GlowstickV = 2200,


        GlowstickW = 2300,
        GlowstickX = 2400,
        GlowstickY = 2500,
        GlowstickZ = 2600,
        
        ShockDoor4 = 2700,
        ShockDoor5 = 2800,
        ShockDoor6 = 2900,
        
        ShortcutReel1 = 2950,
        ShortcutReel2 = 2975,
        
        InkertonSeen = 2990,
        InkertonDefeated = 3000,
    }
    
    /// <summary>
    /// Flag list for the Bleached City area. Position i pairs with theBleachedCityLT[i] after
    /// CreateLT.
    /// </summary>
    public List<TheBleachedCityBool> theBleachedCityBools = new List<TheBleachedCityBool>();
    
    /// <summary>
    /// Lookup ids for theBleachedCityBools, rebuilt by CreateLT.
    /// </summary>
    [ReadOnly]
    public List<TheBleachedCityProgress> theBleachedCityLT = new List<TheBleachedCityProgress>();
    /// <summary>
    /// Every member has a distinct number, so Enum.GetValues yields exactly one entry per declared
    /// name and FixLists builds one flag for each.
    /// </summary>
    public enum TheBleachedCityProgress
    {
        NotSelected,
        SpokeToKonche = 50,
        ElevatorDescent = 100,
        EnteredBleachedCopse = 110,
        ShortcutStart = 125,
        ShortcutIsland = 150,
        ShortcutGate = 160,
        FrontGate1 = 165,
        FrontGate2 = 180,
        FrontGate3 = 190,
        SawChitanScene = 195,
        LayerCakeFragment = 200,
        ShortcutNetting = 250,
        ShortcutNetting2 = 275,
        ShortcutNetting3 = 285,
        ChainedPillars = 300,
        SecretElevator = 325,
        ShortcutWallFragment = 350,
        PillarElevator = 400,
        ShortcutBridge = 450,
        BounceFragment = 500,
        HermitHomeTimer = 525,
        BleachedKingSeen = 540,
        BleachedKingKilled = 550,
        PrayaDubiaSeen = 590,
        PrayaDubiaKilled = 600,
        BleachedKingFakeSeen = 690,
        BleachedKingFakeKilled = 700,


        PrayaDubiaPhase2Seen = 790,
        PrayaDubiaPhase2Killed = 800,

        FirthTookWhorl = 900,
    }
    
    /// <summary>
    /// Flag list for the Trash Island area. Position i pairs with trashIslandLT[i] after CreateLT.
    /// </summary>
    public List<TrashIslandBool> trashIslandBools = new List<TrashIslandBool>();
    
    /// <summary>
    /// Lookup ids for trashIslandBools, rebuilt by CreateLT.
    /// </summary>
    [ReadOnly]
    public List<TrashIslandProgress> trashIslandLT = new List<TrashIslandProgress>();
    /// <summary>
    /// Enum.GetValues lists 0, 50, 90, 100 in that order, and GetCount(typeof(TrashIslandProgress))
    /// returns 4.
    /// </summary>
    public enum TrashIslandProgress
    {
        NotSelected,
        PointOfNoReturnActive = 50,
        FirthSeen = 90,
        FirthDefeated = 100
    }
    

    /// <summary>
    /// Makes sure every list exists, then refills each lookup list from its flag list in the same
    /// order. Afterwards the lookup list at position i equals the flag list's id at position i, for
    /// every i in each area. If a flag list holds an id twice, IndexOf finds the first copy, so
    /// later copies are never reached through the indexers.
    /// </summary>
    private void CreateLT()
    {
        if (shallowsLT == null)
            shallowsLT = new List<ShallowsProgress>();
        if (expiredGroveLT == null)
            expiredGroveLT = new List<ExpiredGroveProgress>();
        if (newCarciniaLT == null)
            newCarciniaLT = new List<NewCarciniaProgress>();
        if (openOceanLT == null)
            openOceanLT = new List<OpenOceanProgress>();
        if (scuttleportLT == null)
            scuttleportLT = new List<ScuttleportProgress>();
        if (theUnfathomLT == null)
            theUnfathomLT = new List<TheUnfathomProgress>();
        if (theBleachedCityLT == null)
            theBleachedCityLT = new List<TheBleachedCityProgress>();
        if (trashIslandLT == null)
            trashIslandLT = new List<TrashIslandProgress>();
        if (shallowsBools == null)
            shallowsBools = new List<ShallowsBool>();
        if (expiredGroveBools == null)
            expiredGroveBools = new List<ExpiredGroveBool>();
        if (newCarciniaBools == null)
            newCarciniaBools = new List<NewCarciniaBool>();
        if (openOceanBools == null)
            openOceanBools = new List<OpenOceanBool>();
        if (scuttleportBools == null)
            scuttleportBools = new List<ScuttleportBool>();
        if (theUnfathomBools == null)
            theUnfathomBools = new List<TheUnfathomBool>();
        if (theBleachedCityBools == null)
            theBleachedCityBools = new List<TheBleachedCityBool>();
        if (trashIslandBools == null)
            trashIslandBools = new List<TrashIslandBool>();
        // Clear keeps the same list object but drops every old id, so positions from a previous
        // order do not survive.
        shallowsLT.Clear();
        foreach (var l in shallowsBools)
        {
            shallowsLT.Add(l.id);
        }

        expiredGroveLT.Clear();
        for (int i = 0; i < expiredGroveBools.Count; i++)
        {
            expiredGroveLT.Add(expiredGroveBools[i].id);
        }
        newCarciniaLT.Clear();
        for (int i = 0; i < newCarciniaBools.Count; i++)
        {
            newCarciniaLT.Add(newCarciniaBools[i].id);
        }
        openOceanLT.Clear();
        for (int i = 0; i < openOceanBools.Count; i++)
        {
            openOceanLT.Add(openOceanBools[i].id);
        }
        
        scuttleportLT.Clear();
        for (int i = 0; i < scuttleportBools.Count; i++)
        {
            scuttleportLT.Add(scuttleportBools[i].id);
        }
        
        theUnfathomLT.Clear();
        for (int i = 0; i < theUnfathomBools.Count; i++)
        {
            theUnfathomLT.Add(theUnfathomBools[i].id);
        }
        
        theBleachedCityLT.Clear();
        for (int i = 0; i < theBleachedCityBools.Count; i++)
        {
            theBleachedCityLT.Add(theBleachedCityBools[i].id);
        }
        
        trashIslandLT.Clear();
        for (int i = 0; i < trashIslandBools.Count; i++)
        {
            trashIslandLT.Add(trashIslandBools[i].id);
        }
    }

    /// <summary>
    /// Counts declared names, e.g. 4 for TrashIslandProgress. Two names sharing one number would be
    /// counted twice.
    /// </summary>
    public int GetCount(Type e)
        {
            string[] names = Enum.GetNames(e);
            return names.Length;
        }
    
        /// <summary>
        /// Returns the position of e in Enum.GetValues, which is sorted by value.
        /// ShallowsProgress.GotFirstShell gives 7 and SawLevelUpTutorial gives 8, and a number with
        /// no declared member gives -1. This position is unrelated to the lookup-list positions
        /// used for indexing.
        /// </summary>
        public int GetIndex(Enum e)
        {
            return Array.IndexOf(Enum.GetValues(e.GetType()), e);
        }
    
        /// <summary>
        /// Searches the lookup list linearly. When the id is absent, a new locked flag is appended
        /// to both lists in one step, keeping them aligned, and its position is returned. For
        /// example, with 3 ids present an unknown id is added at position 3 and 3 is returned.
        /// Callers index the flag list with the result, so the two lists must already line up.
        /// </summary>
        public int GetProgressIndex(ShallowsProgress choice)
        {
            
            if (shallowsLT.Contains(choice))
                return shallowsLT.IndexOf(choice);
            return AddNewProgress(choice);
            // C# allows a local function to be declared after the return. This one runs only when
            // the id is missing, and IndexOf then finds the entry just added at the end.
            int AddNewProgress(ShallowsProgress e)
            {
                var nb = new ShallowsBool(e);
                shallowsLT.Add(nb.id);
                shallowsBools.Add(nb);
                return shallowsLT.IndexOf(e);
            }
        }
        /// <summary>
        /// Same lookup-or-append as the Shallows overload, on expiredGroveLT and expiredGroveBools.
        /// </summary>
        public int GetProgressIndex(ExpiredGroveProgress choice)
        {
            
            if (expiredGroveLT.Contains(choice))
                return expiredGroveLT.IndexOf(choice);
            return AddNewProgress(choice);
            int AddNewProgress(ExpiredGroveProgress e)
            {
                var nb = new ExpiredGroveBool(e);
                expiredGroveLT.Add(nb.id);
                expiredGroveBools.Add(nb);
                return expiredGroveLT.IndexOf(e);
            }
        }
        /// <summary>
        /// Same lookup-or-append as the Shallows overload, on openOceanLT and openOceanBools.
        /// </summary>
        public int GetProgressIndex(OpenOceanProgress choice)
        {
            
            if (openOceanLT.Contains(choice))
                return openOceanLT.IndexOf(choice);
            return AddNewProgress(choice);
            int AddNewProgress(OpenOceanProgress e)
            {
                var nb = new OpenOceanBool(e);
                openOceanLT.Add(nb.id);
                openOceanBools.Add(nb);
                return openOceanLT.IndexOf(e);
            }
        }
        /// <summary>
        /// Same lookup-or-append as the Shallows overload, on newCarciniaLT and newCarciniaBools.
        /// </summary>
        public int GetProgressIndex(NewCarciniaProgress choice)
        {
            
            if (newCarciniaLT.Contains(choice))
                return newCarciniaLT.IndexOf(choice);
            return AddNewProgress(choice);
            int AddNewProgress(NewCarciniaProgress e)
            {
                var nb = new NewCarciniaBool(e);
                newCarciniaLT.Add(nb.id);
                newCarciniaBools.Add(nb);
                return newCarciniaLT.IndexOf(e);
            }
        }
        /// <summary>
        /// Same lookup-or-append as the Shallows overload, on scuttleportLT and scuttleportBools.
        /// </summary>
        public int GetProgressIndex(ScuttleportProgress choice)
        {
            if (scuttleportLT.Contains(choice))
                return scuttleportLT.IndexOf(choice);
            return AddNewProgress(choice);
            int AddNewProgress(ScuttleportProgress e)
            {
                var nb = new ScuttleportBool(e);
                scuttleportLT.Add(nb.id);
                scuttleportBools.Add(nb);
                return scuttleportLT.IndexOf(e);
            }
        }
        /// <summary>
        /// Same lookup-or-append as the Shallows overload, on theUnfathomLT and theUnfathomBools.
        /// </summary>
        public int GetProgressIndex(TheUnfathomProgress choice)
        {
            if (theUnfathomLT.Contains(choice))
                return theUnfathomLT.IndexOf(choice);
            return AddNewProgress(choice);
            int AddNewProgress(TheUnfathomProgress e)
            {
                var nb = new TheUnfathomBool(e);
                theUnfathomLT.Add(nb.id);
                theUnfathomBools.Add(nb);
                return theUnfathomLT.IndexOf(e);
            }
        }
        /// <summary>
        /// Same lookup-or-append as the Shallows overload, on theBleachedCityLT and
        /// theBleachedCityBools.
        /// </summary>
        public int GetProgressIndex(TheBleachedCityProgress choice)
        {
           
            if (theBleachedCityLT.Contains(choice))
                return theBleachedCityLT.IndexOf(choice);
            return AddNewProgress(choice);
            
            int AddNewProgress(TheBleachedCityProgress e)
            {
                var nb = new TheBleachedCityBool(e);
                theBleachedCityLT.Add(nb.id);
                theBleachedCityBools.Add(nb);
                return theBleachedCityLT.IndexOf(e);
            }
        }
        /// <summary>
        /// Same lookup-or-append as the Shallows overload, on trashIslandLT and trashIslandBools.
        /// </summary>
        public int GetProgressIndex(TrashIslandProgress choice)
        {
            if (trashIslandLT.Contains(choice))
                return trashIslandLT.IndexOf(choice);
            return AddNewProgress(choice);
            int AddNewProgress(TrashIslandProgress e)
            {
                var nb = new TrashIslandBool(e);
                trashIslandLT.Add(nb.id);
                trashIslandBools.Add(nb);
                return trashIslandLT.IndexOf(e);
            }
        }
        #endregion



        /// <summary>
        /// Only rewrites each name from its id. List order, ids and unlocked states are untouched,
        /// so the lookup lists stay valid. Every list must be non-null, since each is enumerated
        /// directly.
        /// </summary>
        [Button]
        public void AssignNames()
        {
            foreach (var b in shallowsBools)
            {
                b.ChangeName();
            }

            foreach (var b in newCarciniaBools)
            {
                b.ChangeName();
            }

            foreach (var b in openOceanBools)
            {
                b.ChangeName();
            }

            foreach (var b in expiredGroveBools)
            {
                b.ChangeName();
            }

            foreach (var b in scuttleportBools)
            {
                b.ChangeName();
            }

            foreach (var b in theUnfathomBools)
            {
                b.ChangeName();
            }

            foreach (var b in theBleachedCityBools)
            {
                b.ChangeName();
            }

            foreach (var b in trashIslandBools)
            {
                b.ChangeName();
            }
        }
        #region DEBUG
        /// <summary>
        /// Replaces every area list with one fresh locked flag per declared value, in value order,
        /// discarding all unlocked states. The lookup lists are not rebuilt here, so until Init
        /// runs they may still describe the previous order.
        /// </summary>
        [Button("Debug: Reset Arrays")]
        public void ResetArraysToMax()
        {
            shallowsBools = new List<ShallowsBool>();
            expiredGroveBools = new List<ExpiredGroveBool>();
            openOceanBools = new List<OpenOceanBool>();
            newCarciniaBools = new List<NewCarciniaBool>();
            scuttleportBools = new List<ScuttleportBool>();
            theUnfathomBools = new List<TheUnfathomBool>();
            theBleachedCityBools = new List<TheBleachedCityBool>();
            trashIslandBools = new List<TrashIslandBool>();
            foreach (var enumItem in ((ShallowsProgress[])Enum.GetValues(typeof(ShallowsProgress))))
            {
                var newBool = new ShallowsBool(enumItem);
                shallowsBools.Add(newBool);
            }
            foreach (var enumItem in ((ExpiredGroveProgress[])Enum.GetValues(typeof(ExpiredGroveProgress))))
            {
                var newBool = new ExpiredGroveBool(enumItem);
                expiredGroveBools.Add(newBool);
            }
            foreach (var enumItem in ((OpenOceanProgress[])Enum.GetValues(typeof(OpenOceanProgress))))
            {
                var newBool = new OpenOceanBool(enumItem);
                openOceanBools.Add(newBool);
            }
            foreach (var enumItem in ((NewCarciniaProgress[])Enum.GetValues(typeof(NewCarciniaProgress))))
            {
                var newBool = new NewCarciniaBool(enumItem);
                newCarciniaBools.Add(newBool);
            }
            foreach (var enumItem in ((ScuttleportProgress[])Enum.GetValues(typeof(ScuttleportProgress))))
            {
                var newBool = new ScuttleportBool(enumItem);
                scuttleportBools.Add(newBool);
            }
            foreach (var enumItem in ((TheUnfathomProgress[])Enum.GetValues(typeof(TheUnfathomProgress))))
            {
                var newBool = new TheUnfathomBool(enumItem);
                theUnfathomBools.Add(newBool);
            }
            foreach (var enumItem in ((TheBleachedCityProgress[])Enum.GetValues(typeof(TheBleachedCityProgress))))
            {
                var newBool = new TheBleachedCityBool(enumItem);
                theBleachedCityBools.Add(newBool);
            }
            foreach (var enumItem in ((TrashIslandProgress[])Enum.GetValues(typeof(TrashIslandProgress))))
            {
                var newBool = new TrashIslandBool(enumItem);
                trashIslandBools.Add(newBool);
            }
        }

        /// <summary>
        /// Marks every flag in the Shallows list unlocked, including the NotSelected entry. Order
        /// and lookup lists are unaffected.
        /// </summary>
        [Button]
        public void CompleteShallows()
        {
            foreach (var boo in shallowsBools)
            {
                boo.unlocked = true;
            }
        }

        /// <summary>
        /// Marks every New Carcinia flag unlocked, including NotSelected.
        /// </summary>
        [Button]
        public void CompleteNC()
        {
            foreach (var boo in newCarciniaBools)
            {
                boo.unlocked = true;
            }
        }

        /// <summary>
        /// Marks every Expired Grove flag unlocked, including NotSelected.
        /// </summary>
        [Button]
        public void CompleteTheGrove()
        {
            foreach (var boo in expiredGroveBools)
            {
                boo.unlocked = true;
            }
        }

        /// <summary>
        /// Marks every Scuttleport flag unlocked, including NotSelected.
        /// </summary>
        [Button]
        public void CompleteScuttleport()
        {
            foreach (var boo in scuttleportBools)
            {
                boo.unlocked = true;
            }
        }

        /// <summary>
        /// Marks every Open Ocean flag unlocked, including NotSelected.
        /// </summary>
        [Button]
        public void CompleteOpenOcean()
        {
            foreach (var boo in openOceanBools)
            {
                boo.unlocked = true;
            }
        }

        /// <summary>
        /// Marks every Unfathom flag unlocked, including NotSelected.
        /// </summary>
        [Button]
        public void CompleteUnfathom()
        {
            foreach (var boo in theUnfathomBools)
            {
                boo.unlocked = true;
            }
        }

        /// <summary>
        /// Marks every Bleached City flag unlocked, including NotSelected.
        /// </summary>
        [Button]
        public void CompleteBleachedCity()
        {
            foreach (var boo in theBleachedCityBools)
            {
                boo.unlocked = true;
            }
        }
        #endregion
}
