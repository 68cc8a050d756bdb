/*
 * Central lookup asset that maps each zone to its shell collectables, world points and section
 * save data. Shells sit in per-zone arrays selected by two indexers: one keyed by the teleport
 * panel's zone, which includes QuickTravel, and one keyed by Level, which does not. World point
 * and section lookups also switch on Level; they return null for NoLevel and throw for any level
 * without a case. Replicate clones an asset with Instantiate, so a copy can be changed without
 * touching the shared asset.
 */
using NaughtyAttributes;
using UnityEngine;
using System;

[CreateAssetMenu(fileName = "NewMSSCollection", menuName = "Game Data/Levels/MSS Collection")]
public class MSSCollection : ScriptableObject
{
    // MSS DATA HEADER //
    [Foldout("MSS DATA HEADER")]
    public MSSCollectable[] QuickTravel = new MSSCollectable[10];
    
    [Foldout("MSS DATA HEADER")]
    public MSSCollectable[] TheShallows = new MSSCollectable[10];
    
    [Foldout("MSS DATA HEADER")]
    public MSSCollectable[] OpenOcean = new MSSCollectable[10];
    
    [Foldout("MSS DATA HEADER")]
    public MSSCollectable[] NewCarcinia = new MSSCollectable[10];
    
    [Foldout("MSS DATA HEADER")]
    public MSSCollectable[] TheExpiredGrove = new MSSCollectable[10];
    
    [Foldout("MSS DATA HEADER")]
    public MSSCollectable[] Scuttleport = new MSSCollectable[10];
    
    [Foldout("MSS DATA HEADER")]
    public MSSCollectable[] PinBarge = new MSSCollectable[10];
    
    [Foldout("MSS DATA HEADER")]
    public MSSCollectable[] TheUnfathom = new MSSCollectable[10];
    
    [Foldout("MSS DATA HEADER")]
    public MSSCollectable[] TheBleachedCity = new MSSCollectable[10];
    
    [Foldout("MSS DATA HEADER")]
    public MSSCollectable[] TrashIsland = new MSSCollectable[10];
    
    // WORLDPOINT DATA HEADER //
    
    [Foldout("WORLDPOINT DATA HEADER")]
    public WorldPointData[] TheShallowsWorld;
    
    /// <summary>
    /// World point arrays have no default size, and GetWorldPointData falls back to element 0, so
    /// each array needs at least one entry.
    /// </summary>
    [Foldout("WORLDPOINT DATA HEADER")]
    public WorldPointData[] OpenOceanWorld;
    
    [Foldout("WORLDPOINT DATA HEADER")]
    public WorldPointData[] NewCarciniaWorld;
    
    [Foldout("WORLDPOINT DATA HEADER")]
    public WorldPointData[] TheExpiredGroveWorld;
    
    [Foldout("WORLDPOINT DATA HEADER")]
    public WorldPointData[] ScuttleportWorld;
    
    [Foldout("WORLDPOINT DATA HEADER")]
    public WorldPointData[] PinBargeWorld;
    
    [Foldout("WORLDPOINT DATA HEADER")]
    public WorldPointData[] TheUnfathomWorld;
    
    [Foldout("WORLDPOINT DATA HEADER")]
    public WorldPointData[] TheBleachedCityWorld;
    
    [Foldout("WORLDPOINT DATA HEADER")]
    public WorldPointData[] TrashIslandWorld;
    
    // SECTION DATA HEADER //
    
    [Foldout("SECTION DATA HEADER")]
    public SectionSaveFileData[] shallowsSectionData;
    
    /// <summary>
    /// Section arrays are read by GetSectionData with no bounds fallback, so each needs an entry
    /// for every index a caller passes.
    /// </summary>
    [Foldout("SECTION DATA HEADER")]
    public SectionSaveFileData[] ncSectionData;
   
    [Foldout("SECTION DATA HEADER")]
    public SectionSaveFileData[] ooSectionData;
   
    [Foldout("SECTION DATA HEADER")]
    public SectionSaveFileData[] groveSectionData;
    
    [Foldout("SECTION DATA HEADER")]
    public SectionSaveFileData[] scuttleSectionData;
    
    [Foldout("SECTION DATA HEADER")]
    public SectionSaveFileData[] pinbargeSectionData;
    
    [Foldout("SECTION DATA HEADER")]
    public SectionSaveFileData[] unfathomSectionData;
    
    [Foldout("SECTION DATA HEADER")]
    public SectionSaveFileData[] bleachedSectionData;

    [Foldout("SECTION DATA HEADER")]
    public SectionSaveFileData[] trashIslandSectionData;
    
    /// <summary>
    /// Copies the asset passed as the argument, not this instance; the returned clone is a new,
    /// separate object.
    /// </summary>
    public MSSCollection Replicate(MSSCollection original)
    {
        return Instantiate(original);
    }

    /// <summary>
    /// QuickTravel can only be reached through this indexer. Any zone value not listed throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public MSSCollectable[] this[TeleportPanel.ZoneSelection zoneSelection] => zoneSelection switch
    {
        TeleportPanel.ZoneSelection.QuickTravel => QuickTravel,
        TeleportPanel.ZoneSelection.TheShallows => TheShallows,
        TeleportPanel.ZoneSelection.OpenOcean => OpenOcean,
        TeleportPanel.ZoneSelection.NewCarcinia => NewCarcinia,
        TeleportPanel.ZoneSelection.TheExpiredGrove => TheExpiredGrove,
        TeleportPanel.ZoneSelection.Scuttleport => Scuttleport,
        TeleportPanel.ZoneSelection.PinBarge => PinBarge,
        TeleportPanel.ZoneSelection.TheUnfathom => TheUnfathom,
        TeleportPanel.ZoneSelection.TheBleachedCity => TheBleachedCity,
        TeleportPanel.ZoneSelection.TrashIsland => TrashIsland,
        _ => throw new ArgumentOutOfRangeException(nameof(zoneSelection), zoneSelection, null)
    };
    
    /// <summary>
    /// NoLevel and any unlisted level throw here, while the world point and section lookups return
    /// null for NoLevel.
    /// </summary>
    public MSSCollectable[] this[Level zoneSelection] => zoneSelection switch
    {
        Level.TheShallows => TheShallows,
        Level.TheOpenOcean => OpenOcean,
        Level.NewCarcinia => NewCarcinia,
        Level.TheExpiredGrove => TheExpiredGrove,
        Level.Scuttleport => Scuttleport,
        Level.PinBarge => PinBarge,
        Level.TheUnfathom => TheUnfathom,
        Level.TheBleachedCity => TheBleachedCity,
        Level.TrashIsland => TrashIsland,
        _ => throw new ArgumentOutOfRangeException(nameof(zoneSelection), zoneSelection, null)
    };
    
    /// <summary>
    /// Returns null when shell is at or past the array's end; for example, with ten slots, shell 10
    /// gives null. A negative shell is not checked and throws.
    /// </summary>
    public string MSSName(Level l, int shell)
    {
        if (shell < this[l].Length) 
            return this[l][shell].GetNameIndex();
        return null;
    }
    
    /// <summary>
    /// An index past the end falls back to element 0 instead of failing; for example, with three
    /// Shallows points, index 5 gives TheShallowsWorld[0]. A negative index is not redirected and
    /// throws.
    /// </summary>
    public WorldPointData GetWorldPointData(Level level, int index) => level switch
    {
        Level.NoLevel => null,
        
        Level.TheShallows => 
            index >= TheShallowsWorld.Length ? TheShallowsWorld[0] : TheShallowsWorld[index],
        
        Level.TheExpiredGrove => 
            index >= TheExpiredGroveWorld.Length ? TheExpiredGroveWorld[0] : TheExpiredGroveWorld[index],
        
        Level.TheOpenOcean => 
            index >= OpenOceanWorld.Length ? OpenOceanWorld[0] : OpenOceanWorld[index],
        
        Level.NewCarcinia => 
            index >= NewCarciniaWorld.Length ? NewCarciniaWorld[0] : NewCarciniaWorld[index],
        
        Level.Scuttleport => 
            index >= ScuttleportWorld.Length ? ScuttleportWorld[0] : ScuttleportWorld[index],
        
        Level.PinBarge => 
            index >= PinBargeWorld.Length ? PinBargeWorld[0] : PinBargeWorld[index],
        
        Level.TheUnfathom => 
            index >= TheUnfathomWorld.Length ? TheUnfathomWorld[0] : TheUnfathomWorld[index],
        
        Level.TheBleachedCity => 
            index >= TheBleachedCityWorld.Length ? TheBleachedCityWorld[0] : TheBleachedCityWorld[index],
        
        Level.TrashIsland => 
            index >= TrashIslandWorld.Length ? TrashIslandWorld[0] : TrashIslandWorld[index],
        
        _ => throw new ArgumentOutOfRangeException(nameof(level), level, null)
    };
    
    /// <summary>
    /// NoLevel gives -1, which is distinct from the 0 returned for a level whose array is empty.
    /// </summary>
    public int GetWorldPointLevelLength(Level level) => level switch
    {
        Level.NoLevel => -1,
        Level.TheShallows => TheShallowsWorld.Length,
        Level.TheExpiredGrove => TheExpiredGroveWorld.Length,
        Level.TheOpenOcean => OpenOceanWorld.Length,
        Level.NewCarcinia => NewCarciniaWorld.Length,
        Level.Scuttleport => ScuttleportWorld.Length,
        Level.PinBarge => PinBargeWorld.Length,
        Level.TheUnfathom => TheUnfathomWorld.Length,
        Level.TheBleachedCity => TheBleachedCityWorld.Length,
        Level.TrashIsland => TrashIslandWorld.Length,
        _ => throw new ArgumentOutOfRangeException(nameof(level), level, null)
    };
    
    /// <summary>
    /// There is no fallback here, unlike GetWorldPointData: an out-of-range index throws
    /// IndexOutOfRangeException.
    /// </summary>
    public SectionSaveFileData GetSectionData(Level level, int index) => level switch
    {
        Level.NoLevel => null,
        Level.TheShallows => shallowsSectionData[index],
        Level.TheExpiredGrove => groveSectionData[index],
        Level.TheOpenOcean => ooSectionData[index],
        Level.NewCarcinia => ncSectionData[index],
        Level.Scuttleport => scuttleSectionData[index],
        Level.PinBarge => pinbargeSectionData[index],
        Level.TheUnfathom => unfathomSectionData[index],
        Level.TheBleachedCity => bleachedSectionData[index],
        Level.TrashIsland => trashIslandSectionData[index],
        _ => throw new ArgumentOutOfRangeException(nameof(level), level, null)
    };
}
