/*
 * Asset holding the tree and world skill lists, with lookups by enum id. Init adds a skill for
 * each enum value not yet listed, renames every skill from its id, then rebuilds the id-order
 * lookup lists and the dictionaries. The enum indexers try the dictionaries first and fall back to
 * the position in the lookup lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;
using PelbeLia;

[CreateAssetMenu(menuName = "Game Data/UnlockableData")]
public class UnlockableData : ScriptableObject
{
	//Indexer
	public Skill this[SkillTreeUnlocks e]
	{
		get
		{
			if (skillTreeUnlocksDict.TryGetValue(e, out var skill))
				return skill;
			// An id missing from skillLT gives index -1, and the list access then throws
			// ArgumentOutOfRangeException.
			return skills[GetSkillIndex(e)];
		}
	}
	public Skill this[SkillWorldUnlocks e]
	{
		get
		{
			if (worldSkillUnlocksDict.TryGetValue(e, out var skill))
				return skill;
			return worldSkills[GetSkillIndex(e)];
		}
	}
	/// <summary>
	/// List 0 reads skills, list 1 reads worldSkills, and any other value returns null. The index
	/// is passed straight to the list.
	/// </summary>
	public Skill this[int list, int index]
	{
		get
		{
			switch (list)
			{
				case 0:
					return skills[index];
				case 1:
					return worldSkills[index];
			}

			return null;
		}
	}

	public List<TreeSkill> skills = new List<TreeSkill>();
	[HideInInspector]
	public List<SkillTreeUnlocks> skillLT = new List<SkillTreeUnlocks>();
	public List<WorldSkill> worldSkills = new List<WorldSkill>();
	[HideInInspector]
	public List<SkillWorldUnlocks> worldSkillLT = new List<SkillWorldUnlocks>();

	[Button]
	public void GetTotalFromPassenger()
	{
	}

	[Button]
	public void AssignNames()
	{
		// Assign the names of all skills on the list of skills from the enums 
		foreach (var skill in skills)
			skill.ChangeName();
		foreach (var skill in worldSkills)
			skill.ChangeName();
	}

	[Button("Debug: Reset Arrays to Max")]
	public void ResetArraysToMax()
	{
		skills.Clear();
		worldSkills.Clear();

		foreach (SkillTreeUnlocks e in Enum.GetValues(typeof(SkillTreeUnlocks)))
		{
			TreeSkill newSkill = new TreeSkill(e);
			skills.Add(newSkill);
		}

		foreach (SkillWorldUnlocks e in Enum.GetValues(typeof(SkillWorldUnlocks)))
		{
			WorldSkill newSkill = new WorldSkill(e);
			worldSkills.Add(newSkill);
		}

		RegenerateDictionaries();
	}

	//Add a skill for every unlock/upgrade that is missing from the lists
	public void AddNewSkills()
	{
		Array T = Enum.GetValues(typeof(SkillTreeUnlocks));

		for (int i = 0, len = T.Length; i < len; i++)
		{
			// Matches by id, so existing entries and their unlocked state stay as they are, and
			// only missing ids are appended at the end.
			if (skills.Find(x => x.id == (SkillTreeUnlocks)T.GetValue(i)) == null)
			{
				TreeSkill newSkill = new TreeSkill((SkillTreeUnlocks)T.GetValue(i));
				skills.Add(newSkill);
			}
		}

		Array P = Enum.GetValues(typeof(SkillWorldUnlocks));

		for (int i = 0, len = P.Length; i < len; i++)
		{
			if (worldSkills.Find(x => x.id == (SkillWorldUnlocks)P.GetValue(i)) == null)
			{
				WorldSkill newSkill = new WorldSkill((SkillWorldUnlocks)P.GetValue(i));
				worldSkills.Add(newSkill);
			}
		}
	}

	public int currentRequiredRelics
	{
		get
		{
			// One more than the SpentRelic amount in the current save's inventory, so 2 spent
			// gives 3.
			return CrabFile.current.inventoryData["SpentRelic"].amount + 1;
		}
	}

	public void MaxAllSkills()
	{
		// Rebuilds both lists the way ResetArraysToMax does, but with every skill unlocked.
		skills.Clear();
		worldSkills.Clear();

		foreach (SkillTreeUnlocks e in Enum.GetValues(typeof(SkillTreeUnlocks)))
		{
			TreeSkill newSkill = new TreeSkill(e);
			newSkill.unlocked = true;
			skills.Add(newSkill);
		}

		foreach (SkillWorldUnlocks e in Enum.GetValues(typeof(SkillWorldUnlocks)))
		{
			WorldSkill newSkill = new WorldSkill(e);
			newSkill.unlocked = true;
			worldSkills.Add(newSkill);
		}
		
		RegenerateDictionaries();
	}

	public bool AnySkillsTrue()
	{
		foreach (TreeSkill sk in skills)
		{
			// Sheleport, BasicUmamiTraining and ShellAbility are skipped, so the result is true
			// only when some other tree skill is unlocked. World skills are not checked.
			if (sk.id == SkillTreeUnlocks.Sheleport)
				continue;
			if(sk.id == SkillTreeUnlocks.BasicUmamiTraining)
				continue;
			if(sk.id == SkillTreeUnlocks.ShellAbility)
				continue;
			
			if (sk.unlocked)
				return true;
		}

		return false;
	}

	[Button]
	public void Init()
	{
		// AddNewSkills must run before CreateLT so that newly added skills get lookup entries.
		// CreateLT then regenerates the dictionaries.
		AddNewSkills();
		AssignNames();
		CreateLT();
	}

	//Creating the lookup tables that map each skill id to its position in the lists
	private void CreateLT()
	{
		skillLT.Clear();
		worldSkillLT.Clear();
		foreach (TreeSkill sk in skills)
		{
			skillLT.Add(sk.id);
		}

		for (int i = 0; i < worldSkills.Count; i++)
		{
			worldSkillLT.Add(worldSkills[i].id);
		}
		RegenerateDictionaries();
	}

	public int GetCount(Type e)
	{
		return Enum.GetNames(e).Length;
	}

	public int GetIndex(Enum e)
	{
		// Position of the value within Enum.GetValues, which is sorted by underlying value; -1 if
		// the value is not found.
		return Array.IndexOf(Enum.GetValues(e.GetType()), e);
	}

	public int GetSkillIndex(SkillTreeUnlocks choice)
	{
		// Returns -1 when the id is not in skillLT.
		return skillLT.IndexOf(choice);
	}

	public int GetSkillIndex(SkillWorldUnlocks choice)
	{
		return worldSkillLT.IndexOf(choice);
	}

	/// <summary>
	/// Unity does not serialize these dictionaries, so they stay empty after loading until
	/// RegenerateDictionaries runs. Until then the indexers use the lookup lists.
	/// </summary>
	private Dictionary<SkillTreeUnlocks, TreeSkill> skillTreeUnlocksDict { get; set; } = new();
	private Dictionary<SkillWorldUnlocks, WorldSkill> worldSkillUnlocksDict { get; set; } = new();

	private void RegenerateDictionaries()
	{
		skillTreeUnlocksDict.Clear();
		worldSkillUnlocksDict.Clear();

		foreach (var skill in skills)
		{
			// A duplicate id keeps the first skill and logs a warning.
			if (skillTreeUnlocksDict.ContainsKey(skill.id))
				Teltavex.LogWarning($"[UnlockableData.RegenerateDictionaries] There are more than one skills with id {skill.id}");
			else
				skillTreeUnlocksDict.Add(skill.id, skill);
		}

		foreach (var skill in worldSkills)
		{
			if (worldSkillUnlocksDict.ContainsKey(skill.id))
				Teltavex.LogWarning($"[UnlockableData.RegenerateDictionaries] There are more than one world skills with id {skill.id}");
			else
				worldSkillUnlocksDict.Add(skill.id, skill);
		}
	}
}
