using System;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;

/// <summary>
/// The player's five stats. Each stat is the sum of its base, level, upgrade and shell parts
/// (the base total) and its stowaway and modifier parts (the extra total).
/// </summary>
public class StatBlock : MonoBehaviour
{
    public enum StatType { VIT, DEF, ATK, MSG, RES }

    public enum StatArrays { Base, Level, Upgrades, Stowaways }

    [Serializable]
    public class GameStat
    {
        public StatType type;
        public int value;
        public string source;

        public GameStat(StatType type, int value, string source)
        {
            this.type = type;
            this.value = value;
            this.source = source;
        }

        /// <summary>
        /// One entry per stat type, at the index of its enum value, all at 0.
        /// </summary>
        public static GameStat[] CreateNewArray()
        {
            var array = new GameStat[Enum.GetValues(typeof(StatType)).Length];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = new GameStat((StatType)i, 0, "");
            }
            return array;
        }
    }

    /// <summary>
    /// Ordered VIT, DEF, ATK, MSG, RES. VIT 20 at VITScale 5 gives 100 health.
    /// </summary>
    [SerializeField] private int[] startingStats = { 20, 0, 0, 0, 0 };

    [ReadOnly, SerializeField] private GameStat[] baseStats = GameStat.CreateNewArray();
    [ReadOnly, SerializeField] private GameStat[] levelStats = GameStat.CreateNewArray();
    [ReadOnly, SerializeField] private GameStat[] upgradeStats = GameStat.CreateNewArray();
    [ReadOnly, SerializeField] private GameStat[] stowawayStats = GameStat.CreateNewArray();
    [ReadOnly] public GameStat fromShell;
    [ReadOnly, SerializeField] private List<GameStat> statModifiers = new List<GameStat>();

    private Player _player;
    private Player player
    {
        get
        {
            if (_player == null)
            {
                _player = GetComponent<Player>();
            }
            return _player;
        }
    }

    public GameStat[] this[StatArrays array]
    {
        get
        {
            switch (array)
            {
                case StatArrays.Base:
                    return baseStats;
                case StatArrays.Level:
                    return levelStats;
                case StatArrays.Upgrades:
                    return upgradeStats;
                case StatArrays.Stowaways:
                    return stowawayStats;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// Rebuilds every saved part from the current file. Shell, stowaway and modifier parts are
    /// kept, since their owners set them.
    /// </summary>
    public void Init()
    {
        InitBaseStats();
        SetLevelStats();
        SetUmamiUpgrades();
        SetUpgrade(StatType.VIT, player.stats.vitFromBloodstar, CrabFile.current.inventoryData.stats.hpTier, "Bloodstar");
        SetUpgrade(StatType.ATK, player.stats.atkFromForkUpgrade, CrabFile.current.inventoryData.stats.forkTier, "Fork");
    }

    /// <summary>
    /// Basic umami training adds one step of MSG to the base.
    /// </summary>
    public void InitBaseStats()
    {
        baseStats = GameStat.CreateNewArray();
        for (int i = 0; i < baseStats.Length; i++)
        {
            baseStats[i].value = startingStats[i];
            baseStats[i].source = "Base";
        }

        if (CrabFile.current.unlocks[SkillTreeUnlocks.BasicUmamiTraining].unlocked)
        {
            baseStats[(int)StatType.MSG].value += player.stats.msgPerUmamiTraining;
        }
    }

    /// <summary>
    /// Levels come from the "Level_" inventory slot of each stat; a missing slot reads as 0.
    /// </summary>
    public void SetLevelStats()
    {
        for (int i = 0; i < levelStats.Length; i++)
        {
            var slot = CrabFile.current.inventoryData["Level_" + (StatType)i];
            levelStats[i].value = slot != null ? slot.amount : 0;
            levelStats[i].source = "Level";
        }
    }

    /// <summary>
    /// Each of the three umami trainings adds msgPerUmamiTraining MSG.
    /// </summary>
    public void SetUmamiUpgrades()
    {
        int trainings = 0;
        if (CrabFile.current.unlocks[SkillTreeUnlocks.UmamiTrainingA].unlocked) trainings++;
        if (CrabFile.current.unlocks[SkillTreeUnlocks.UmamiTrainingB].unlocked) trainings++;
        if (CrabFile.current.unlocks[SkillTreeUnlocks.UmamiTrainingC].unlocked) trainings++;

        upgradeStats[(int)StatType.MSG].value = trainings * player.stats.msgPerUmamiTraining;
        upgradeStats[(int)StatType.MSG].source = "Umami Training";
    }

    /// <summary>
    /// The maximum health follows at once; current health is kept.
    /// </summary>
    public void SetBloodStar(int tier)
    {
        SetUpgrade(StatType.VIT, player.stats.vitFromBloodstar, tier, "Bloodstar");
        player.EditMaxHealth();
    }

    public void SetForkTier(int tier)
    {
        SetUpgrade(StatType.ATK, player.stats.atkFromForkUpgrade, tier, "Fork");
    }

    /// <summary>
    /// The tier indexes the table and is clamped to it.
    /// </summary>
    private void SetUpgrade(StatType type, float[] table, int tier, string source)
    {
        upgradeStats[(int)type].value = table.Length > 0 ? Mathf.RoundToInt(table[Mathf.Clamp(tier, 0, table.Length - 1)]) : 0;
        upgradeStats[(int)type].source = source;
    }

    /// <summary>
    /// The stats are summed per type into this block's own array, so later changes to the given
    /// array do not carry over.
    /// </summary>
    public void SetStowawayStats(GameStat[] stats)
    {
        stowawayStats = GameStat.CreateNewArray();
        for (int i = 0; i < stats.Length; i++)
        {
            if (stats[i] != null)
            {
                stowawayStats[(int)stats[i].type].value += stats[i].value;
            }
        }
    }

    /// <summary>
    /// Modifiers are kept by reference, so the same instance must be passed to remove one. A
    /// modifier already held is not added twice.
    /// </summary>
    public void AddNewStatModifier(GameStat stat)
    {
        if (stat != null && !statModifiers.Contains(stat))
        {
            statModifiers.Add(stat);
        }
    }

    public void RemoveStatModifier(GameStat stat)
    {
        statModifiers.Remove(stat);
    }

    public int currentLevel
    {
        get
        {
            int level = 0;
            for (int i = 0; i < levelStats.Length; i++)
            {
                level += levelStats[i].value;
            }
            return level;
        }
    }

    public int GetStatBaseTotal(StatType type)
    {
        int total = baseStats[(int)type].value + levelStats[(int)type].value + upgradeStats[(int)type].value;
        if (fromShell != null && fromShell.type == type)
        {
            total += fromShell.value;
        }
        return total;
    }

    public int GetExtraStatTotal(StatType type)
    {
        int total = stowawayStats[(int)type].value;
        for (int i = 0; i < statModifiers.Count; i++)
        {
            if (statModifiers[i].type == type)
            {
                total += statModifiers[i].value;
            }
        }
        return total;
    }

    public int GetStatTotal(StatType type)
    {
        return GetStatBaseTotal(type) + GetExtraStatTotal(type);
    }

    /// <summary>
    /// The base total times the multiplier, rounded; 0.5 on a base ATK of 10 gives 5.
    /// </summary>
    public int MultiplyBaseStat(StatType type, float multiplier)
    {
        return Mathf.RoundToInt(GetStatBaseTotal(type) * multiplier);
    }

    public float CalculateBaseHealth(float scale)
    {
        return GetStatBaseTotal(StatType.VIT) * scale;
    }

    public float CalculateExtraHealth(float scale)
    {
        return GetExtraStatTotal(StatType.VIT) * scale;
    }

    public float CalculateTotalHealth(float scale, int potential = 0)
    {
        return (GetStatTotal(StatType.VIT) + potential) * scale;
    }

    /// <summary>
    /// A multiplier around 1: each point adds scale, so 10 ATK at 0.07 gives 1.7.
    /// </summary>
    public float CalculateDamageMod(StatType type, float scale, int potential = 0)
    {
        return 1f + (GetStatTotal(type) + potential) * scale;
    }

    /// <summary>
    /// RES times scale. With RESScale it is flat damage; with a small scale it is a fraction.
    /// </summary>
    public float GetResReduction(float scale, int potential = 0)
    {
        return (GetStatTotal(StatType.RES) + potential) * scale;
    }

    public float GetDamageResist()
    {
        return GetResistFromDef(GetStatTotal(StatType.DEF));
    }

    /// <summary>
    /// The fraction of damage DEF removes. It rises with diminishing returns and never reaches 1:
    /// at DEFScale 0.03, 10 DEF gives 0.23 and 50 DEF gives 0.6.
    /// </summary>
    public static float GetResistFromDef(int def)
    {
        float scaled = Mathf.Max(0, def) * Player.singlePlayer.stats.statBlockValues.DEFScale;
        return scaled / (1f + scaled);
    }
}
