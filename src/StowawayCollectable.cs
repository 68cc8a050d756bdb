/*
 * Stowaway item data asset: modifiers, stat bonuses, level-gate requirements and shop info, plus
 * the rich text that shows them. GetLocalizedDesc fills the localized description with mod
 * percentages, then adds stat lines and gate lines, building the tags with the static GetStat
 * helpers. ParseStowawaysForModifiers sums the mods of the given stowaways whose gates are met,
 * and keeps a separate sum for stowaways nested in the equipped shell. Gate checks read
 * Player.singlePlayer, so a player must exist before they run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;

[CreateAssetMenu(fileName = "NewPassengerData", menuName = "Game Data/Equippables/Passenger Data")]
public class StowawayCollectable : CollectableItemData
{
	[BoxGroup("Gameplay Data")][SerializeField] public StowawayMod[] modList;
	
	/// <summary>
	/// Stat bonuses, each printed as its own line after the description text.
	/// </summary>
	[BoxGroup("Gameplay Data")] public StatBlock.GameStat[] stats = StatBlock.GameStat.CreateNewArray();
	/// <summary>
	/// Minimum stat totals the player must reach. An empty array means no gate, so LevelGateCheck
	/// returns true.
	/// </summary>
	[BoxGroup("Gameplay Data")] public StatBlock.GameStat[] levelGate = Array.Empty<StatBlock.GameStat>();
	[BoxGroup("Gameplay Data")] public int weight;
	[BoxGroup("Gameplay Data")] public bool worksWhileNaked = false;		
	[BoxGroup("Shop Info")][SerializeField] public int clipCost;			
	[BoxGroup("Shop Info")][SerializeField] public StowawaySize size;		
	
	public override bool isStowaway => true;

	public override string GetLocalizedName()
	{
		// Adds one plus per size step: size value 2 gives the name followed by "++", and
		// PlusPlusPlus adds nothing.
		string smallPlusString = "";
		if (size != StowawaySize.PlusPlusPlus)
			for (int i = 0; i < (int)size; i++)
				smallPlusString += "+";
		
		return LocalizedText.GetText(GetNameIndex()) + smallPlusString;
	}

	public override string GetLocalizedDesc()
	{
		string descString = LocalizedText.GetText(GetSummaryIndex());

		bool endedWhite = false;
		// If the text has a blank line and no <ATK> tag, a white color tag is opened after each
		// blank line and one closing tag is appended at the end. Otherwise the <ATK> tags are
		// turned into color tags further down.
		if (descString.Contains("\n\n") && !descString.Contains("<ATK>"))
		{
			descString = descString.Replace("\n\n", "\n\n<color=white>");
			endedWhite = true;
		}

		// Each mod fills the next "#" in order, so every mod's value appears; a
		// value of 0.15 shows as "+15% ".
		for (int i = 0; i < modList.Length; i++)
		{
			int hashIndex = descString.IndexOf('#');
			if (hashIndex < 0)
				break;
			descString = descString.Remove(hashIndex, 1).Insert(
				hashIndex,
				(modList[i].modValue >= 0f ? "+" : "") + Mathf.RoundToInt(modList[i].modValue * 100f) + "% ");
		}
		
		// Removes a space left before a period or comma, for example when an inserted "+15% " is
		// followed by punctuation.
		descString = descString.Replace(" .",".").Replace(" ,",",");
		
		if(endedWhite)
			descString += "</color>";
		else
			descString = descString.Replace("<ATK>","<color=#ff4259>").Replace("</ATK>","</color>");
		
		descString += "\n\n";
		
		// One line per stat. For example, ATK 3 gives the ATK color tag, "+3", the ATK sprite and
		// the localized label.
		for (int i = 0; i < stats.Length; i++)
			descString += GetStatDisplay(stats[i].type, stats[i].value) + "\n";
		
		if(levelGate.Length > 0)
			descString += "\n";		
		
		//Modify the text for level gate
		for(int i = 0; i < levelGate.Length; i++)
		{			
			string str = "<color=white>"+LocalizedText.GetText("Stowaway_LevelGate") + " </color>";
			// An unmet gate uses a red tag instead of a white one. The #levelGate placeholder gets
			// the required value with no plus sign.
			if(!LevelGateCheck(i))
				str = "<color=red>"+LocalizedText.GetText("Stowaway_LevelGate") + " </color>";
			
			str = str.Replace("#levelGate", GetStatDisplay(levelGate[i].type, levelGate[i].value, false));
			
			descString += str;	
		}
		return descString;
	}

	/// <summary>
	/// Joins the color tag, an optional sign, the value and the label, then closes color and bold.
	/// Negative values keep their minus sign, and passing includePlusSign as false drops the plus
	/// for values of zero or more.
	/// </summary>
	public static string GetStatDisplay(StatBlock.StatType statType, int value, bool includePlusSign = true)
	{
		string statTypeString = GetStatTypeString(statType);
		string statColorString = GetStatColorString(statType);

		return $"{statColorString}{(includePlusSign && value >= 0 ? "+" : "")}{value}{statTypeString}</color></b>";
	}

	/// <summary>
	/// A type other than these five returns an empty string.
	/// </summary>
	public static string GetStatIconString(StatBlock.StatType type)
	{
		string statImageTag = "";

		if (type == StatBlock.StatType.VIT)
			statImageTag = "<sprite=0 tint=1>";
		else if (type == StatBlock.StatType.ATK)
			statImageTag = "<sprite=2 tint=1>";
		else if (type == StatBlock.StatType.DEF)
			statImageTag = "<sprite=1 tint=1>";
		else if (type == StatBlock.StatType.MSG)
			statImageTag = "<sprite=3 tint=1>";
		else if (type == StatBlock.StatType.RES)
			statImageTag = "<sprite=4 tint=1>";

		return statImageTag;
	}

	/// <summary>
	/// The leading space separates the label from the number written before it.
	/// </summary>
	public static string GetStatTypeString(StatBlock.StatType type)
	{
		string statTypeString = "";
		if (type == StatBlock.StatType.VIT)
			statTypeString = $" <sprite=0 tint=1>{LocalizedText.GetText("VIT")}";
		else if (type == StatBlock.StatType.ATK)
			statTypeString = $" <sprite=2 tint=1>{LocalizedText.GetText("ATK")}";
		else if (type == StatBlock.StatType.DEF)
			statTypeString = $" <sprite=1 tint=1>{LocalizedText.GetText("DEF")}";
		else if (type == StatBlock.StatType.MSG)
			statTypeString = $" <sprite=3 tint=1>{LocalizedText.GetText("MSG")}";
		else if (type == StatBlock.StatType.RES)
			statTypeString = $" <sprite=4 tint=1>{LocalizedText.GetText("RES")}";

		return statTypeString;
	}

	public static string GetStatColorString(StatBlock.StatType type)
	{
		string statColorString = "";
		if (type == StatBlock.StatType.VIT)
			statColorString = "<b><color=#ff7519>";
		else if (type == StatBlock.StatType.ATK)
			statColorString = "<b><color=#ff4259>";
		else if (type == StatBlock.StatType.DEF)
			statColorString = "<b><color=#19c1ff>";
		else if (type == StatBlock.StatType.MSG)
			statColorString = "<b><color=#d548ff>";
		else if (type == StatBlock.StatType.RES)
			statColorString = "<b><color=#1bde6f>";
		return statColorString;
	}

	/// <summary>
	/// Combines the STOWAWAY MOD values of all active stowaways into one set of modifiers,<br/>
	/// and stores the values of the stowaways nested in the player's equipped shell<br/>
	/// separately, according to the STOWAWAY MOD TYPE ENUM.
	/// </summary>
	public static StowawayModifiers ParseStowawaysForModifiers(List<StowawayCollectable> activePassengers)
	{
		// Both modifiers and fromShell are indexed by the StowawayModType value, so mods of the
		// same type add together. For example, two mods of 0.1 and 0.05 give 0.15.
		var stowawayValues = new StowawayModifiers();
		// Parse through all of the active passengers
		{
			var len = activePassengers.Count;
			for (int i = 0; i < len; i++)
			{
				StowawayCollectable pd = activePassengers[i];
				if (pd == null)
					continue;
				if (pd.name == InventoryData.EmptyStowawayName)
					continue;            // if it is empty, skip it
				if (!pd.LevelGateCheck())
					continue;            //If Level Gate is not met, also skip it

				for (int j = 0; j < pd.modList.Length; j++)
				{
					StowawayMod pdm = pd.modList[j];
					int index = (int)pdm.stowawayModType;

					stowawayValues.modifiers[index] += pdm.modValue;
				}
			}
		}

		// Handle shell stowaways (store in a separate array, actual player stats will handle precedence later)
		var quack = Player.singlePlayer.equippedShell;
		if (quack == null)
			return stowawayValues;              // if there is no shell, then just return

		if (quack.stats.shellStowaways.Length > 0)
		{
			// Parse through all of the nested stowaways in the shell
			for (int i = 0; i < quack.stats.shellStowaways.Length; i++)
			{
				// Shell stowaways are summed without the empty-name and level-gate checks applied
				// to the active list.
				StowawayCollectable pd = quack.stats.shellStowaways[i];
				if (pd == null)
					continue;

				for (int j = 0; j < pd.modList.Length; j++)
				{
					StowawayMod pdm = pd.modList[j];
					int index = (int)pdm.stowawayModType;

					stowawayValues.fromShell[index] += pdm.modValue; //Store shell stowaways separately
				}
			}
		}
		
		return stowawayValues;
	}
	
	public bool DoesPassengerHaveMod(StowawayModType type)
	{
		// Returns true at the first matching mod; an empty modList gives false.
		for (int i = 0, len = modList.Length; i < len; i++)
			if (modList[i].stowawayModType == type)
				return true;
		return false;
	}
	
	public bool LevelGateCheck()
	{
		for(int i = 0; i < levelGate.Length; i++)
		{
			// A gate fails when its required value is above the player's total for that stat, and
			// an equal total passes. For example, an ATK gate of 10 with a total of 9 returns
			// false.
			if(levelGate[i].value > Player.singlePlayer.playerStatBlock.GetStatTotal(levelGate[i].type))
				return false;
		}
		return true;
	}

	public bool LevelGateCheck(int j)
	{
		// Checks only gate j, so j must be a valid index into levelGate.
		if(levelGate[j].value > Player.singlePlayer.playerStatBlock.GetStatTotal(levelGate[j].type))
			return false;
		return true;
	}
}
