/*
 * Holds one save file's player state as a ScriptableObject: health, umami, the equipped shell and
 * hammer, spawn location, corpse, and a nested set of analytics counters. Static methods copy live
 * Player state into CrabFile.current.locationData, and the Spawn*FromSave coroutines read it back,
 * respawn the equipment and restore its health after a 0.1 second wait. Spawn mode changes go
 * through SetSpawnIn, which keeps the previous mode for RevertSpawnIn. The value -1 in the health
 * fields and an empty ID mean nothing is stored, and the restore methods reset the fields to these
 * values once they have applied them.
 */
using System;
using NaughtyAttributes;
using System.Collections;
using UnityEngine;
using PelbeLia;

[CreateAssetMenu(fileName = "NewPlayerLocation", menuName = "Game Data/PlayerLocation Data")]
public class PlayerLocationData : ScriptableObject
{
    [System.Serializable]
    public class FileAnalytics
    {
        public int lastSlotSavedIn;

        public float totalPlayTime;
        public long totalPlayTimeLong;
        public long timeOfSaveLong;

        /// <summary>
        /// Sized for four entries; the getter rebuilds it when serialization leaves it null or
        /// shorter than four, so callers can always index 0 to 3.
        /// </summary>
        private int[] _timeOfSave = new int[4];
        public int[] timeOfSave
        {
            get
            {
                if (_timeOfSave == null || _timeOfSave.Length < 4)
                    _timeOfSave = new int[4];

                return _timeOfSave;
            }
            set
            {
                _timeOfSave = value;
            }
        }

        public void ResetHeals()
        {
            timesHealedSinceLastRest = 0;
        }

        public int timesSaved;
        public int clipsTotal;
        public AssetListCollection.UmamiTracking UmamiCrystalsTotal = new AssetListCollection.UmamiTracking();
        public float totalDamageTaken;
        public bool hasFallenOff;
        public int timesHealedSinceLastRest;

        public int minutesSinceLastSave
        {
            get
            {
                // The tick difference from DateTime.Now is computed first but used only when a
                // save time exists. Example: a save 90.8 minutes ago gives TotalMinutes 90.8, and
                // the cast truncates it to 90.
                var diff = TimeSpan.FromTicks(PlayerLocationData.GetCurrentDateTime() - timeOfSaveLong);

                if (timeOfSaveLong != 0)
                {
                    return (int)diff.TotalMinutes;
                }
                else
                {
                    // A stored time of zero means the file was never saved, so this reports 0
                    // rather than minutes counted from DateTime ticks zero.
                    return 0;
                }
            }
        }

        public void SetFallOff() {
            // The flag makes the achievement value get sent only on the first fall.
            if (!hasFallenOff)
            {
                hasFallenOff = true;
                AchievementThrower.SetValue("Misc_HasFallenOff", 1);
            }
        }

        public void SavePlaytime()
        {
            // Only the long field is written here; totalPlayTime is left untouched.
            totalPlayTimeLong = GameManager.instance.sessionTime;
        }
    }

    public FileAnalytics analytics = new FileAnalytics();

    [BoxGroup("Player Info")]
    public float playerHealth;

    [BoxGroup("Player Info")]
    public float umami;

    [BoxGroup("Player Info")]
    public string shellID;

    [BoxGroup("Player Info")]
    public float shellHealth;

    [BoxGroup("Player Info")]
    public bool kintsugi;

    [BoxGroup("Player Info")]
    public string hammerID;

    [BoxGroup("Player Info")]
    public float hammerHp;

    [BoxGroup("Player Spawn Info")]
    public Level currentLevel;

    [BoxGroup("Player Spawn Info")]
    public Level lastActivatedMSSLevel;

    [BoxGroup("Player Spawn Info")]
    [EnableIf("useWorldIndex")]
    public int worldIndex;

    [BoxGroup("Player Spawn Info")]
    [DisableIf("useWorldIndex")]
    public int mssIndex;

    [BoxGroup("Player Spawn Info")]
    [DisableIf("useWorldIndex")]
    public int lastActivatedMSSIndex;

    [BoxGroup("Player Spawn Info")]
    public SpawnIn lastSpawnIn;

    [BoxGroup("Player Spawn Info")]
    public SpawnIn spawnIn;

    [BoxGroup("Player Spawn Info")]
    public bool setSectionActive;

    [BoxGroup("Player Spawn Info")]
    public int activeSection;

    [BoxGroup("Player Spawn Info")]
    public int[] extraSections;

    [BoxGroup("Player Spawn Info")]
    [ReadOnly]
    public string recentAreaNameIndex;

    [BoxGroup("Player Spawn Info")]
    public bool useMoonJellyport;

    [BoxGroup("Player Spawn Info")]
    public Vector3 spawnPos;

    [BoxGroup("Player Spawn Info")]
    public Vector3 spawnFDir;

    [BoxGroup("Corpse Info")]
    public bool hasCorpse;

    [BoxGroup("Corpse Info")]
    [EnableIf("hasCorpse")]
    public PlayerCorpse.CorpseData corpseData;

    public bool shellKintsugi;

    public bool shellHouseWarming;

    /// <summary>
    /// Referenced by name from the EnableIf and DisableIf attributes above.
    /// </summary>
    private bool useWorldIndex
    {
        get
        {
            return spawnIn == SpawnIn.WorldPoint;
        }
    }

    public string GetDateFormat()
    {
        // Indexes the array by the enum's ordinal, so DateFormat and dateFormats must stay in the
        // same order. Example: Japanese gives YearMonthDay, which is 2, which gives "yyyy/MM/dd".
        return dateFormats[(int)dateFormat];
    }

    public PlayerLocationData Replicate()
    {
        return Instantiate(this);
    }

    public enum DateFormat
    {
        MonthDayYear,
        DayMonthYear,
        YearMonthDay
    }

    public enum SpawnIn
    {
        MSS,
        WorldPoint,
        AnyPos,
        Zone,
        Max
    }

    public DateFormat dateFormat
    {
        get
        {
            switch (LocalizedText.currentLanguage)
            {
                case LocalizedText.Language.English:
                    return DateFormat.MonthDayYear;

                case LocalizedText.Language.Korean:
                case LocalizedText.Language.Japanese:
                case LocalizedText.Language.SimplifiedChinese:
                case LocalizedText.Language.TraditionalChinese:
                    return DateFormat.YearMonthDay;

                default:
                    return DateFormat.DayMonthYear;
            }
        }
    }

    public static string[] dateFormats = new string[]
    {
        "MM/dd/yyyy", //English
        "dd/MM/yyyy", //All other languages
        "yyyy/MM/dd"  //Korean, Japanese, Simplified Chinese, Traditional Chinese
    };



    public void OnEnable()
    {
    }

    public void Init()
    {
        //check for first time loads
        if ((currentLevel == Level.NoLevel) || (currentLevel == Level.MAX)) { currentLevel = Level.TheShallows; }
        // The level fallback also runs in edit mode, but the MSS check needs GameManager, so it
        // runs only in play mode.
        if (!Application.isPlaying) { return; }

        // A saved MSS index that no longer exists in the level sends the player to world point 0
        // instead.
        if ((spawnIn == SpawnIn.MSS) && !IsMSSIndexValid()) { SetLocationToStart(); }
    }

    public bool IsMSSIndexValid()
    {
        try
        {
            // Any exception, such as a missing GameManager or no entry for currentLevel, is caught
            // below and treated as invalid.
            var mssCollection = GameManager.instance.mssCollection[currentLevel].Length;
            return (mssIndex < mssCollection) ? true : false;
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            return false;
        }

    }

    public void SetLocationToStart()
    {
        // This assigns spawnIn directly instead of calling SetSpawnIn, so lastSpawnIn keeps its
        // old value.
        spawnIn = SpawnIn.WorldPoint;
        worldIndex = 0;
        mssIndex = 0;
    }

    public void SetLastActivatedMSS(Level level, int mssIndex)
    {
        lastActivatedMSSLevel = level;
        lastActivatedMSSIndex = mssIndex;
    }

    public void SetSpawnerMSS(Level newLevel, int newMssIndex)
    {
        useMoonJellyport = false;
        // Going through SetSpawnIn records the old mode for RevertSpawnIn; worldIndex is zeroed
        // because only mssIndex applies in MSS mode.
        SetSpawnIn(SpawnIn.MSS);
        worldIndex = 0;
        currentLevel = newLevel;
        mssIndex = newMssIndex;
    }

    public void SetSpawnWorldPoint(Level newLevel, int index)
    {
        SetSpawnIn(SpawnIn.WorldPoint);
        useMoonJellyport = false;

        mssIndex = 0;
        worldIndex = index;
        currentLevel = newLevel;
    }

    public void AssignCorpseData(PlayerCorpse.CorpseData data)
    {
        hasCorpse = true;
        corpseData = data;
    }

    public void ClearCorpseData()
    {
        hasCorpse = false;
        corpseData = new PlayerCorpse.CorpseData();
    }

    public void SetSpawnIn(SpawnIn spawn)
    {
        // Returning on an unchanged mode keeps lastSpawnIn from being overwritten with the current
        // mode. Example: MSS, then AnyPos, then AnyPos again leaves lastSpawnIn as MSS, so a
        // revert returns to MSS.
        if (spawn == spawnIn)
            return;

        lastSpawnIn = spawnIn;
        spawnIn = spawn;
    }

    public void RevertSpawnIn()
    {
        // lastSpawnIn is not updated, so a second revert gives the same mode again.
        spawnIn = lastSpawnIn;
    }

    public void SetLocationFromDebug()
    {
        // The mode is set on this instance, but the other fields go to
        // CrabFile.current.locationData; these match only when this object is the current file's
        // data.
        SetSpawnIn(DebugSettings.settings.spawnIn);
        CrabFile.current.locationData.useMoonJellyport = DebugSettings.settings.useMoonJelly;
        CrabFile.current.locationData.currentLevel = DebugSettings.settings.dest;
        CrabFile.current.locationData.mssIndex = DebugSettings.settings.mssIndex;
        CrabFile.current.locationData.worldIndex = DebugSettings.settings.worldIndex;
        CrabFile.current.locationData.spawnPos = DebugSettings.settings.spawnPos;
        CrabFile.current.locationData.spawnFDir = DebugSettings.settings.spawnFDir;
    }

    public void RemoveCorpseData()
    {
        corpseData = new PlayerCorpse.CorpseData();
        hasCorpse = false;
    }

    public static void CollectPlaceInWorld()
    {
        // Nothing is saved while the player is inside a moon shell or a level is loading.
        if (Player.singlePlayer.inMoonShell || LevelDirector.instance.isLoading) { return; }

        Vector3 myPos = Player.singlePlayer.rb.transform.position;
        var lastMSS = LevelDirector.GetLastMoonSnailShell();
        // With no moon snail shell, the distance check below measures against the world origin.
        Vector3 lastMSSPos = lastMSS == null ? Vector3.zero : lastMSS.transform.position;
        Vector3 lastWorldPointPos = LevelDirector.GetLastWorldPoint().transform.position;

        // The shell and hammer are saved before the distance checks, so they are recorded even
        // when the player is near a warp spot.
        SaveShell();
        SaveHammer();

        //if player is close enough to warp spot, return
        if (Vector3.Distance(myPos, lastMSSPos) < 40f) { return; }
        if (Vector3.Distance(myPos, lastWorldPointPos) < 40f) { return; }


        var locationData = CrabFile.current.locationData;

        locationData.playerHealth = Player.singlePlayer.health;
        locationData.umami = Player.singlePlayer.umami;

        // A zero vector counts as having no safe spot. In that case the spawn mode and position
        // are left alone, but health, umami and kintsugi are still stored.
        if (Player.singlePlayer.currentSafeSpot != Vector3.zero)
        {
            locationData.SetSpawnIn(SpawnIn.AnyPos);
            
            locationData.spawnPos = Player.singlePlayer.currentSafeSpot;
            locationData.spawnFDir = Player.singlePlayer.transform.forward.ZeroY();

            // The active and extra sections are taken from the first level manager only, matching
            // SetLoadedSectionActive.
            CrabFile.current.locationData.SetLoadedSections(LevelDirector.instance.levelManagers[0].activeSection, LevelDirector.instance.levelManagers[0].loadedSectionIndexs);
        }
        locationData.kintsugi = Player.singlePlayer.canKintsugi;
    }

    public static void SaveShell()
    {
        var locationData = CrabFile.current.locationData;

        // An empty ID marks that no shell is saved, either because none is equipped or because it
        // cannot be saved. The health then becomes -1.
        locationData.shellID = Player.singlePlayer.HasEquippedShell && Player.singlePlayer.equippedShell.canBeSaved ? Player.singlePlayer.equippedShell.stats.shellCollectable.name : "";
        locationData.shellHealth = locationData.shellID == "" ? -1 : Player.singlePlayer.equippedShell.health;
        // These two flags depend only on a shell being equipped, not on canBeSaved.
        locationData.shellKintsugi = Player.singlePlayer.HasEquippedShell && Player.singlePlayer.equippedShell.kintsugiTriggered;
        locationData.shellHouseWarming = Player.singlePlayer.HasEquippedShell && Player.singlePlayer.equippedShell.housewarmingUsed;
    }

    public static void SaveHammer()
    {
        var locationData = CrabFile.current.locationData;

        // Uses the Unity object's bool conversion, so a destroyed hammer counts as none.
        locationData.hammerID = Player.singlePlayer.equippedShellHammer ? Player.singlePlayer.equippedShellHammer.stats.shellCollectable.name : "";
        locationData.hammerHp = locationData.hammerID == "" ? -1 : Player.singlePlayer.equippedShellHammer.health;
    }

    public void ResetPlayerSessionData()
    {
        // Resets to the "nothing stored" sentinels; the hammer fields are not touched.
        playerHealth = -1;
        umami = -1;
        shellHealth = -1;
        shellID = "";
    }

    public IEnumerator SpawnHammerFromSave()
    {
        // The wait and the health restore are inside this branch, so nothing happens when no
        // hammer ID is saved or a hammer is already held.
        if ((CrabFile.current.locationData.hammerID != "") && (Player.singlePlayer.equippedShellHammer == null))
        {
            ShellCollectable scInv = CrabFile.current.inventoryData[CrabFile.current.locationData.hammerID].LookupItem() as ShellCollectable;
            if (scInv)
            {
                Player.singlePlayer.SpawnHammer(scInv.GetShellPrefab()); 
                // Clearing the ID afterwards keeps a second run from spawning the hammer again.
                CrabFile.current.locationData.hammerID = "";
            }
            else
            {
                Teltavex.LogError("TRIED TO SPAWN WITH: " + CrabFile.current.locationData.hammerID + " but it doesnt work");
            }
            yield return new WaitForSeconds(0.1f);
            LowerHammerHealthOnStart();
        }
    }

    public IEnumerator SpawnShellFromSave()
    {
        // Unlike the hammer version, the wait, the health restore and the flag restore below run
        // even when no shell is spawned.
        if ((CrabFile.current.locationData.shellID != "") && (Player.singlePlayer.HasEquippedShell == false))
        {
            ShellCollectable scInv = CrabFile.current.inventoryData[CrabFile.current.locationData.shellID].LookupItem() as ShellCollectable;
            if (scInv)
            {
                Player.singlePlayer.SpawnShell(scInv.GetShellPrefab());
                CrabFile.current.locationData.shellID = "" ;
            }
            else
            {
                Teltavex.LogError("TRIED TO SPAWN WITH: " + CrabFile.current.locationData.shellID + " but it doesnt work");
            }
        }
        // The 0.1 second wait comes before the saved health is applied to the equipped shell.
        yield return new WaitForSeconds(0.1f);
        LowerShellHealthOnStart();

        if (Player.singlePlayer.HasEquippedShell)
        {
            Player.singlePlayer.equippedShell.kintsugiTriggered = CrabFile.current.locationData.shellKintsugi;
            if (Player.singlePlayer.equippedShell.kintsugiTriggered) { Player.singlePlayer.equippedShell.SetKintsugiGraphicsOn(); }
            Player.singlePlayer.equippedShell.housewarmingUsed = CrabFile.current.locationData.shellHouseWarming;
        }
        
    }

    [Button]
    public void LowerShellHealthOnStart()
    {
        // Zero counts as a valid shell health, so a shell saved at 0 is restored at 0. The -1
        // written afterwards stops the value from being applied twice.
        if (CrabFile.current.locationData.shellHealth >= 0)
        {
            Player.singlePlayer.equippedShell.SetHealth(CrabFile.current.locationData.shellHealth);
            CrabFile.current.locationData.shellHealth = -1;
        }
    }
    public void LowerHammerHealthOnStart()
    {
        // Hammer health must be above zero, so a saved 0 is not applied and stays stored.
        if (CrabFile.current.locationData.hammerHp > 0)
        {
            Player.singlePlayer.equippedShellHammer.SetHealth(CrabFile.current.locationData.hammerHp);
            CrabFile.current.locationData.hammerHp = -1;
        }
    }

    public void SetLoadedSections(int aSection, int[] oSections)
    {
        activeSection = aSection;
        // The array reference itself is stored, so later changes to the caller's array show up
        // here.
        extraSections = oSections;
    }

    public void SetLoadedSectionActive()
    {
        // Hands the stored sections back to the first level manager, the same one
        // CollectPlaceInWorld read them from.
        LevelDirector.instance.levelManagers[0].SetSectionActive(activeSection, extraSections);
    }

    [Button]
    public void TestAnyPos()
    {
        LevelDirector.SetPlayerPosition(spawnPos, spawnFDir);
    }

    [Button]
    public void SetDateTime()
    {
        analytics.timeOfSaveLong = GetCurrentDateTime();
    }

    public static long GetCurrentDateTime()
    {
        // Local time in 100 nanosecond ticks, the same units minutesSinceLastSave subtracts.
        return DateTime.Now.Ticks;
    }
}
