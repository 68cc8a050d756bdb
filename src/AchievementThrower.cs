/*
 * Keeps a static table of Steam achievements, each tied either to a save-file progress flag or to
 * a numeric goal. Gameplay code reports counts through the static SetValue, which finds an entry
 * by id, clamps the value and checks it. CheckBossAchievements and CheckAllAchievements re-check
 * entries against the current save. An entry that meets its goal is sent to Steam only while
 * SteamManager reports it is initialized.
 */
using System.Collections.Generic;
using PelbeLia;
using NaughtyAttributes;
using Steamworks;
using System;

public class AchievementThrower
{
	/// <summary>
	/// Built once when the class is first used, so the adaptation goal is read from
	/// CrabFile.current at that moment and does not change afterwards. Entries with a progress enum
	/// get a goal of 1; 100_0000 is one million, because the underscore is only a digit separator.
	/// </summary>
	public static List<TeltavexAchievement> achievements = new List<TeltavexAchievement>()
	{
		new TeltavexAchievement("BossDefeated_Nephro", ProgressData.ShallowsProgress.NephroDefeated),
		new TeltavexAchievement("BossDefeated_Pathfinder", ProgressData.ShallowsProgress.BottleBrusierDefeated),
		new TeltavexAchievement("BossDefeated_Duchess", ProgressData.ShallowsProgress.DuchessDefeated),
		new TeltavexAchievement("BossDefeated_Lichenthrope", ProgressData.ExpiredGroveProgress.LichenthropeDefeated),
		new TeltavexAchievement("BossDefeated_Heikea", ProgressData.ExpiredGroveProgress.HeikeaDefeated),
		new TeltavexAchievement("BossDefeated_Topoda", ProgressData.ExpiredGroveProgress.TopodaDefeated),
		new TeltavexAchievement("BossDefeated_Consortium", ProgressData.ScuttleportProgress.ConsortiumDefeated),
		new TeltavexAchievement("BossDefeated_Pagurus", ProgressData.OpenOceanProgress.PagurusDefeated),
		new TeltavexAchievement("BossDefeated_Voltai", ProgressData.ScuttleportProgress.VoltaiDefeated),
		new TeltavexAchievement("BossDefeated_Roland", ProgressData.ScuttleportProgress.RolandDefeated),
		new TeltavexAchievement("BossDefeated_Petroc", ProgressData.TheUnfathomProgress.PetrochDefeated),
		new TeltavexAchievement("BossDefeated_Inkerton", ProgressData.TheUnfathomProgress.InkertonDefeated),
		new TeltavexAchievement("BossDefeated_BleachedKing_Fake", ProgressData.TheBleachedCityProgress.BleachedKingFakeKilled),
		new TeltavexAchievement("BossDefeated_BleachedKing_Real", ProgressData.TheBleachedCityProgress.BleachedKingKilled),
		new TeltavexAchievement("BossDefeated_Firth", ProgressData.TrashIslandProgress.FirthDefeated),
		new TeltavexAchievement("BossDefeated_PrayaDubia", ProgressData.TheBleachedCityProgress.PrayaDubiaKilled),
		new TeltavexAchievement("BossDefeated_PrayaDubia_Phase2", ProgressData.TheBleachedCityProgress.PrayaDubiaPhase2Killed),
		new TeltavexAchievement("BossDefeated_OilDrumBrusier", ProgressData.ExpiredGroveProgress.OilDrumBrusierDefeated),
		new TeltavexAchievement("BossDefeated_Royalsplitter", ProgressData.ShallowsProgress.RoyalSplitterDefeated),
		new TeltavexAchievement("BossDefeated_RollerBrusier", ProgressData.ScuttleportProgress.RollerBrusierDefeated),
		new TeltavexAchievement("BossDefeated_TwinPistols", ProgressData.ScuttleportProgress.TwinPistolsDefeated),

		new TeltavexAchievement("Plot_TreasurehuntStart", 1),
		new TeltavexAchievement("Plot_TreasureFound", 1),

		new TeltavexAchievement("CollectLimit_Shells", 1),
		new TeltavexAchievement("CollectLimit_Adaptations", CrabFile.current.inventoryData.GetTotalAdaptationCount - 1),
		new TeltavexAchievement("CollectLimit_KnightHelmet", 1),

		new TeltavexAchievement("UpgradeMax_Fork", 1),

		new TeltavexAchievement("SkillTreeCompleted_Crab", 1),
		new TeltavexAchievement("SkillTreeCompleted_Hermit", 1),
		new TeltavexAchievement("SkillTreeCompleted_Predator", 1),

		new TeltavexAchievement("CollectLimit_Microplastic", 100_0000),
		new TeltavexAchievement("Insurance_Started", 1),

		new TeltavexAchievement("Misc_HasFallenOff", 1),
		new TeltavexAchievement("Misc_ShootCrab", 1),
		new TeltavexAchievement("Plot_HomeShellReturned", 1),

		new TeltavexAchievement("DingDingDing", 1),
	};

	public class TeltavexAchievement
	{
		public string id;
		public int currentValue;
		public int goalValue;
		public Enum progressId; // If given, will use unlocked value of the progressId
		
		public TeltavexAchievement(string name, int goal)
		{
			id = name;
			currentValue = 0;
			goalValue = goal;
			progressId = null;
		}
		public TeltavexAchievement(string name, Enum progressEnum)
		{
			id = name;
			progressId = progressEnum;
			currentValue = 0;
			goalValue = 1;
		}

		/// <summary>
		/// Clamps to the goal before checking, so with a goal of 1 an amount of 5 stores 1. For
		/// progress-backed entries CheckAchievement overwrites the stored amount, so only the save
		/// flag counts.
		/// </summary>
		public void SetValue(int amount)
		{
			currentValue = amount;
			if (currentValue > goalValue)
				currentValue = goalValue;

			CheckAchievement();
		}

		/// <summary>
		/// Returns whether the goal is met and sends the achievement to Steam on every call where
		/// it is met, not only the first; any exception is logged and reported as not met.
		/// </summary>
		public bool CheckAchievement()
		{
			try
			{
				if (progressId != null)
				{
					// Progress-backed entries ignore counted values: the save's unlocked flag
					// becomes 1 or 0, checked against a goal of 1.
					goalValue = 1;
					currentValue = CrabFile.current.progressData[progressId].unlocked ? 1 : 0;
				}

				if (currentValue >= goalValue)
				{
					ThrowAchievement();
				}

				return currentValue >= goalValue;
			}
			catch (Exception e)
			{
				Teltavex.LogError(e);
				return false;
			}
		}
		public void ThrowAchievement()
		{
			try
			{
				if (SteamManager.Initialized)
				{
					// StoreStats uploads what SetAchievement set; failures are written to the
					// console and not thrown further.
					SteamUserStats.SetAchievement(id);
					SteamUserStats.StoreStats();
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
			}
		}
		/// <summary>
		/// Has no lasting effect on progress-backed entries, because CheckAchievement replaces
		/// currentValue from the save.
		/// </summary>
		public void Debug_Complete()
		{
			currentValue = goalValue;
			CheckAchievement();
		}
		/// <summary>
		/// Clears only the local counter; the goal and anything already stored on Steam stay as
		/// they are.
		/// </summary>
		public void Reset()
		{
			currentValue = 0;
		}

		public bool DebugStatus()
		{
			return false;
		}

	}

	// static methods
	public static AchievementThrower.TeltavexAchievement LookupAcheivement(string goalId)
	{
		// Returns the first entry whose id matches exactly, or null when none does; the wrappers
		// below call into the result directly, so the id must be in the table.
		return achievements.Find(x => { return x.id == goalId; });
	}
	
	public static void CheckBossAchievements()
	{
		int achievementCount = achievements.Count;
		for (int i = 0; i < achievementCount; i++)
		{
			// Every id in the table with this prefix is progress-backed, so this re-reads the boss
			// flags from the current save.
			if (achievements[i].id.StartsWith("BossDefeated"))
				achievements[i].CheckAchievement();
		}
	}
	public static void CheckAllAchievements()
	{
		int achievementCount = achievements.Count;
		for (int i = 0; i < achievementCount; i++)
		{
			achievements[i].CheckAchievement();
		}
	}
	public static string DebugAchievement(string id)
	{
		bool bla = LookupAcheivement(id).DebugStatus();
		return $"{id} status is: {bla}";
	}

	public bool CheckAchievement(string choice)
	{
		return LookupAcheivement(choice).CheckAchievement();
	}

	[Button]
	public static void ResetAll()
	{
		int achievementCount = achievements.Count;
		for (int i = 0; i < achievementCount; i++)
		{
			achievements[i].Reset();
		}
	}

	public static void SetValue(string choice, int amount)
	{
		// Count reports are dropped unless the debug build settings mark Steamworks as active.
		if (!DebugSettings.settings.debugBuildSettings.steamworksActive)
			return;

		LookupAcheivement(choice).SetValue(amount);
	}

}
