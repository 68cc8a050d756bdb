/*
 * Holds level prefabs, shell lists, tuning arrays and progress counters in one asset, reached
 * through GameManager.instance.assetCollection. Shell lookups search the shells list by prefab
 * name, and inventoryShells is rebuilt from the same list. Per-level item counts live in
 * itemTracking and umami counts in totalUmamiCrystals. Both need their Init methods before counts
 * are recorded.
 */
using NaughtyAttributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

[CreateAssetMenu(menuName = "Meta Data/Asset List Collection")]
public class AssetListCollection : ScriptableObject
{
    /// <summary>
    /// Static access goes through GameManager's instance, so it works only once that manager exists
    /// and has this asset assigned.
    /// </summary>
    public static AssetListCollection instance => GameManager.instance.assetCollection;

    #region Level Assets
    public GameObject moonjellyPlatformPrefab;
    public GameObject moonjellyPoint;
    public GameObject moonjellyRespawnPrompt;
    public GameObject dispatchInteractPrefab;
    public GameObject wackableDecoyPrefab;
    public GameObject noClipPrefab;
    public GameObject chumPrefab;
    public GameObject lanternfishPrefab;
    public GameObject fredrickPrefab;

    public List<Shell> shells = new List<Shell>();
    public List<Shell> unlistedShells = new List<Shell>();
    public List<ShellCollectable> inventoryShells = new List<ShellCollectable>();

    #endregion

    #region Player Settings
    public float[] NoneSomeLotsSpeed = { 0, 0.155f, 0.33f };

    #endregion

    #region Meta Settings
    /// <summary>
    /// Because this array is static, Unity does not serialize it, so its values live in code and
    /// cannot be edited on the asset.
    /// </summary>
    public static int[] InsuranceTiers = { 500, 750, 1000, 2500, 5000, 7500 };

    #endregion

    #region Skill Tree
    public SkillTreeData[] skillTreeData;

    /// <summary>
    /// Scans every entry without stopping, so when several entries share a skill the last one wins;
    /// returns null when none match.
    /// </summary>
    public SkillTreeData GetData(SkillTreeUnlocks id)
    {
        SkillTreeData data = null;
        for (int i = 0; i < skillTreeData.Length; i++)
        {
            if (skillTreeData[i].skill == id)
                data = skillTreeData[i];
        }
        return data;
    }
    #endregion

    public void InitAll()
    {
        InitShells();
    }

    [ContextMenu("Init Shells")]
    public void InitShells()
    {
    }

    // Get all collectable shells in the collection and update the inventoryShells list
    [Button]
    public void CollectAllCollectableShells()
    {
        inventoryShells.Clear();
        for (int i = 0; i < shells.Count; i++)
        {
            // The list is cleared first so each rerun starts fresh, and the Contains check keeps
            // each collectable once even when several shells share it.
            if (!inventoryShells.Contains(shells[i].stats.shellCollectable)) 
                inventoryShells.Add(shells[i].stats.shellCollectable);
        }
    }

    /// <summary>
    /// Returns the first shell whose prefabName equals ID, or null if none does; unlike GetData it
    /// stops at the first match.
    /// </summary>
    public static Shell GetShellPrefab(string ID)
    {
        for (int i = 0; i < instance.shells.Count; i++)
        {
            if (instance.shells[i].prefabName == ID) return instance.shells[i];
        }

        return null;
    }

    [Button]
    public void PrintShellsToCSV()
    {
    }

    public string ToCSV()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("Name,Health,Weight,DEF,Ability");
        foreach (Shell s in shells)
        {
            string abilityName = "None";
            var ability = s.stats.umamiAbility;
            // With no ability assigned the column reads None; for example, startingHealth 100,
            // weight 2, defStat 5 and no ability end the row with ,100,2,5,None.
            if (ability)
            {
                abilityName = ability.name;
            }
            sb.Append('\n')
                .Append(s.stats.localizedDisplayName)
                .Append("," + s.stats.startingHealth.ToString())
                .Append("," + s.stats.weight.ToString())
                .Append("," + s.stats.defStat.ToString())
                .Append("," + abilityName);
        }

        return sb.ToString();
    }

    [Serializable]
    public class UmamiTracking
    {
        /// <summary>
        /// Indexed directly by the Level enum value, so values 0 through 9 fit; unlike itemTracking
        /// there is no minus-one shift.
        /// </summary>
        public int[] levels = new int[10];
        public int total;

        public void Init()
        {
            levels = new int[10];
            total = 0;
        }

        public int GetAmount(Level level)
        {
            return levels[(int)level];
        }

        public void SetAmount(Level level, int amount)
        {
            levels[(int)level] = amount;
        }
        public void AddAmount(Level level, int amount)
        {
            levels[(int)level] = levels[(int)level] + amount;
        }

        /// <summary>
        /// total is refreshed only here, and SetAmount and AddAmount leave it stale; for example,
        /// levels[2] = 5 and levels[4] = 3 give a total of 8.
        /// </summary>
        public void CalculateTotal()
        {
            int temp = 0;
            for (int i = 0; i < levels.Length; i++)
            {
                temp += levels[i];
            }
            total = temp;
        }
    }


    /// <summary>
    /// The initializer leaves all nine slots null; InitItemTracking replaces the array with nine
    /// live trackers, which TrackItem needs before it can record anything.
    /// </summary>
    public ItemTracking[] itemTracking = new ItemTracking[9];

    public UmamiTracking totalUmamiCrystals;

    public void TrackItem(CollectableItemData item, Level currentLevel)
    {
        // The Level value is shifted down by one, so value 1 writes slot 0 and value 9 writes slot
        // 8.
        itemTracking[(int)currentLevel - 1].TrackItem(item);
    }

    public void InitItemTracking()
    {
        itemTracking = ItemTracking.CreateNewArray();
    }

    public void InitUmamiTracking()
    {
        totalUmamiCrystals.Init();
    }

    [Button]
    public void CalculateTotal()
    {
        totalUmamiCrystals.CalculateTotal();
    }
}
