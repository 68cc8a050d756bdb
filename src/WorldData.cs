/*
 * Asset holding one LevelData per level, with a lazily loaded shared default and a deep-copy
 * helper. globalWorldData loads StarterWorldData from Resources on first use and caches it in a
 * static field. Replicate clones the asset and each level so that edits to the copy leave the
 * source untouched. GetDataFromLevel maps a Level value to its field.
 */
using System;
using NaughtyAttributes;
using UnityEngine;

[CreateAssetMenu(fileName = "NewWorldData", menuName = "Game Data/Levels/World Data")]
public class WorldData : ScriptableObject
{
	public LevelData shallows;
	public LevelData newCarcinia;
	public LevelData openOcean;
	public LevelData expiredGrove;
	public LevelData scuttleport;
	public LevelData pinBarge;
	public LevelData unfathom;
	public LevelData bleachedCity;
	public LevelData trashIsland;

	private static WorldData _worldData = null;
	
	public static WorldData globalWorldData 
	{
		get
		{
			// Unity's object bool check also treats a destroyed object as missing, so a destroyed
			// cached asset is loaded again.
			if (_worldData)
				return _worldData;
			return _worldData = Resources.Load<WorldData>("Data/WorldData/StarterWorldData");
		}
	}

	public static WorldData Replicate(WorldData original)
	{
		WorldData wd = Instantiate(original);
		wd.shallows = Instantiate(original.shallows);
		wd.openOcean = Instantiate(original.openOcean);
		wd.newCarcinia = Instantiate(original.newCarcinia);
		wd.expiredGrove = Instantiate(original.expiredGrove);
		wd.scuttleport = Instantiate(original.scuttleport);
		wd.pinBarge = Instantiate(original.pinBarge);
		wd.unfathom = Instantiate(original.unfathom);
		wd.bleachedCity = Instantiate(original.bleachedCity);
		// Only trashIsland is checked. When it is missing, the copy keeps the reference that the
		// first Instantiate copied.
		if(original.trashIsland)
			wd.trashIsland = Instantiate(original.trashIsland);
		return wd;
	}

	public LevelData GetDataFromLevel(Level l)
	{
		LevelData d = null;
		switch(l)
		{
			// NoLevel and MAX give null, and values outside the enum throw.
			case(Level.NoLevel):
				d = null;
				break;
			case(Level.TheShallows):
				d = shallows;
				break;
			case(Level.NewCarcinia):
				d = newCarcinia;
				break;
			case(Level.TheOpenOcean):
				d = openOcean;
				break;
			case(Level.TheExpiredGrove):
				d = expiredGrove;
				break;
			case(Level.Scuttleport):
				d = scuttleport;
				break;
			case(Level.PinBarge):
				d = pinBarge;
				break;
			case(Level.TheUnfathom):
				d = unfathom;
				break;
			case(Level.TheBleachedCity):
				d = bleachedCity;
				break;
			case(Level.TrashIsland):
				d = trashIsland;
				break;
			case(Level.MAX):
				d = null;
				break;
			default:
				throw new ArgumentOutOfRangeException(nameof(l), l, null);
		}
		return d;
	}
}
