/*
 * Holds one save file as a ScriptableObject. It keeps a string-keyed object table for general
 * values and an int table for assist settings. Sub-assets hold unlocks, progress, inventory,
 * location and stores. The static helpers, such as the tutorial flags and GetAdaptation, go
 * through `current`, the GameManager's active file, rather than any particular instance. Replicate
 * builds a working copy, fills missing sub-assets from starter resources and then runs Init.
 * CheckPatch compares the stored VERSION with patch thresholds, applies one-time grants and saves
 * the file back to its slot. Most getters swallow failures and return a default, and several also
 * insert that default under the missing key.
 */
using PelbeLia;
using NaughtyAttributes;
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewCrabFile", menuName = "Game Data/Crab File")]
public class CrabFile : ScriptableObject
{
	/// <summary>
	/// Returns the file the GameManager marks active. With no GameManager it returns null and logs
	/// only while playing, so nothing is logged in edit mode. Every static helper here dereferences
	/// this value, so without a GameManager they throw NullReferenceException.
	/// </summary>
	public static CrabFile current
	{
		get
		{
			if (GameManager.instance)
			{
				return GameManager.instance.activeCrabfile;
			}
			if (Application.isPlaying)
			{
				Teltavex.LogError("Game Manager was null!!", null);
			}
			return null;
		}
	}

	/// <summary>
	/// Returns the static preset dictionary itself, not a copy, so writing to the result changes
	/// that preset for every file. Custom has no table and yields null. Any value outside the four
	/// enum members throws.
	/// </summary>
	public static Dictionary<string, int> GetAssistPreset(CrabFile.AssistPreset choice)
	{
		switch (choice)
		{
			case (AssistPreset.Hard):
				return CrabFile.assistPresetHard;
			case (AssistPreset.Easy):
				return CrabFile.assistPresetEasy;
			case (AssistPreset.Story):
				return CrabFile.assistPresetStory;
			case (AssistPreset.Custom):
				return null;
			default:
				throw new System.ArgumentOutOfRangeException("choice", choice, null);
		}
	}

	/// <summary>
	/// Copies every key of the chosen preset into this file's assistTable, overwriting or adding
	/// entries. For example, Story sets assist_damageTaken to 2 and assist_preset to 2. Custom
	/// returns early and changes nothing.
	/// </summary>
	public void SetAssistPreset (CrabFile.AssistPreset choice)
	{
		var keyList = assistTable.Keys;
		var preset = GetAssistPreset(choice);
		if (preset is null)
			return;

		foreach (var pair in preset)
		{
			Debug.Log($"debug set int{pair.Key}: {pair.Value}");

			assistTable[pair.Key] = pair.Value;
			// Fires once per key, right after that key is written. A listener therefore sees the
			// new value for its key, but keys later in the loop still hold their old values.
			GameManager.events.TriggerOptionsChanged(pair.Key);
		}

		// Logs the active file's table through `current`, which may not be this instance.
		current.DebugOptionsState();
	}

	[Button(null, EButtonEnableMode.Always)]
	public void DebugEnemyTracking()
	{
		foreach (string key in SaveData.instance.valueTable.Keys)
		{
			if (key.StartsWith(Enemy.enemyTrackedPrefix))
			{
			}
		}
	}

	[Button(null, EButtonEnableMode.Always)]
	public void DebugAssit()
	{
	}

	[Button(null, EButtonEnableMode.Always)]
	public void DebugTutorials()
	{
		DebugTutorial(TutorialCollection.Tutorials.DebugTest);
		DebugTutorial(TutorialCollection.Tutorials.Sword);
		DebugTutorial(TutorialCollection.Tutorials.Dodge);
		DebugTutorial(TutorialCollection.Tutorials.Jump);
		DebugTutorial(TutorialCollection.Tutorials.Climb);
		DebugTutorial(TutorialCollection.Tutorials.String);
		DebugTutorial(TutorialCollection.Tutorials.Block);
		DebugTutorial(TutorialCollection.Tutorials.Peril);
		DebugTutorial(TutorialCollection.Tutorials.BloodStarWhole);
		DebugTutorial(TutorialCollection.Tutorials.UmamiIncrease);
		DebugTutorial(TutorialCollection.Tutorials.BarbedHooks);
		DebugTutorial(TutorialCollection.Tutorials.Camera);
		DebugTutorial(TutorialCollection.Tutorials.Movement);
		DebugTutorial(TutorialCollection.Tutorials.Sprint);
		DebugTutorial(TutorialCollection.Tutorials.DONOTUSE);
		DebugTutorial(TutorialCollection.Tutorials.Float);
		DebugTutorial(TutorialCollection.Tutorials.GetKelpHearts);
		DebugTutorial(TutorialCollection.Tutorials.Heal);
		DebugTutorial(TutorialCollection.Tutorials.Focus);
		DebugTutorial(TutorialCollection.Tutorials.MSS);
		DebugTutorial(TutorialCollection.Tutorials.ShellAbility);
		DebugTutorial(TutorialCollection.Tutorials.Shelleport);
		DebugTutorial(TutorialCollection.Tutorials.LurePouch);
		DebugTutorial(TutorialCollection.Tutorials.CrushPeril);
		DebugTutorial(TutorialCollection.Tutorials.LevelUp);
		DebugTutorial(TutorialCollection.Tutorials.TechRoyalWave);
		DebugTutorial(TutorialCollection.Tutorials.TechMantisPunch);
		DebugTutorial(TutorialCollection.Tutorials.TechBubbleBullet);
		DebugTutorial(TutorialCollection.Tutorials.TechEelectrocute);
		DebugTutorial(TutorialCollection.Tutorials.TechBobbitTrap);
		DebugTutorial(TutorialCollection.Tutorials.TechUrchinToss);
		DebugTutorial(TutorialCollection.Tutorials.TechSpectralTentacle);
		DebugTutorial(TutorialCollection.Tutorials.TechFiddlersCrescendo);
		DebugTutorial(TutorialCollection.Tutorials.TechFuriousMolt);
		DebugTutorial(TutorialCollection.Tutorials.UmamiAttacks);
		DebugTutorial(TutorialCollection.Tutorials.AssistMode);
		DebugTutorial(TutorialCollection.Tutorials.TechSnailSanctum);
		DebugTutorial(TutorialCollection.Tutorials.KillPrawnathan);
		DebugTutorial(TutorialCollection.Tutorials.Roll);
		DebugTutorial(TutorialCollection.Tutorials.ChargeAttack);
		DebugTutorial(TutorialCollection.Tutorials.Skill_Fishing);
		DebugTutorial(TutorialCollection.Tutorials.Skill_Skewer);
		DebugTutorial(TutorialCollection.Tutorials.Skill_Plunge);
		DebugTutorial(TutorialCollection.Tutorials.Skill_Dispatch);
		DebugTutorial(TutorialCollection.Tutorials.Skill_ScrapHammer);
		DebugTutorial(TutorialCollection.Tutorials.Skill_WaveBreaker);
		DebugTutorial(TutorialCollection.Tutorials.Skill_Parry);
		DebugTutorial(TutorialCollection.Tutorials.Skill_Riposte);
		DebugTutorial(TutorialCollection.Tutorials.Skill_SelfRepair);
		DebugTutorial(TutorialCollection.Tutorials.Skill_Kintsugi);
		DebugTutorial(TutorialCollection.Tutorials.Skill_AirDodge);
		DebugTutorial(TutorialCollection.Tutorials.Skill_Skedaddle);
		DebugTutorial(TutorialCollection.Tutorials.Skill_EbbAndFlow);
		DebugTutorial(TutorialCollection.Tutorials.CorpseRun);
		DebugTutorial(TutorialCollection.Tutorials.PoiseBreak);
		
		DebugTutorial(TutorialCollection.Tutorials.Stowaways);
		DebugTutorial(TutorialCollection.Tutorials.ShellInsurance);
		DebugTutorial(TutorialCollection.Tutorials.ShellWeight);
	}

	public void DebugTutorial (TutorialCollection.Tutorials id)
	{
	}

	public static void TutorialSeen(string id, bool isSidePrompt = false)
	{
		current.SetBool(GetTutorialID(id, isSidePrompt), true);
	}

	public static void TutorialUnseen(string id, bool isSidePrompt)
	{
		current.SetBool(GetTutorialID(id, isSidePrompt), false);
	}

	public static bool IsTutorialSeen(string id, bool isSidePrompt = false)
	{
		return current.GetBool(GetTutorialID(id, isSidePrompt));
	}

	/// <summary>
	/// Builds the valueTable key for a tutorial flag. For example, "Jump" with isSidePrompt true
	/// gives "tutorialSeen_Jump_mini", and with false gives "tutorialSeen_Jump", so main and side
	/// prompts are tracked separately.
	/// </summary>
	public static string GetTutorialID(string id, bool isSidePrompt)
	{
		id = "tutorialSeen_" + id.ToString();
		if (isSidePrompt)
		{
			id += "_mini";
		}
		return id;
	}

	/// <summary>
	/// Produces a working copy whose tables and sub-assets can change without touching the original
	/// asset.
	/// </summary>
	public static CrabFile Replicate(CrabFile original)
	{
		var crabFile = Instantiate(original);
		crabFile.VERSION = original.VERSION;
		// The new Dictionary instances make adding or removing keys in the copy leave the
		// original's tables alone. The stored values themselves are carried over as they are.
		crabFile.valueTable = new Dictionary<string, object>(original.valueTable);
		crabFile.assistTable = new Dictionary<string, int>(original.assistTable);

		// Each non-null sub-asset is instantiated separately so the copy owns its own instance.
		crabFile.unlocks = original.unlocks != null ? Instantiate(original.unlocks) : null;
		crabFile.progressData = original.progressData != null ? Instantiate(original.progressData) : null;

		crabFile.inventoryData = original.inventoryData != null ? Instantiate(original.inventoryData) : null;

		crabFile.locationData = original.locationData != null ? Instantiate(original.locationData) : null;

		crabFile.storeData = original.storeData != null ? Instantiate(original.storeData) : null;

		// These fallbacks assign the loaded starter assets directly, without Instantiate. Init and
		// later writes therefore act on those loaded assets themselves.
		if (crabFile.unlocks == null)
		{
			var loadedUnlocks = Resources.Load<UnlockableData>("Data/Starter Data/NewGameUnlocks");
			crabFile.unlocks = loadedUnlocks;
		}
		if (crabFile.inventoryData == null)
		{
			var loadedInvData = Resources.Load<InventoryData>("Data/Starter Data/NewGameInv");
			crabFile.inventoryData = loadedInvData;
		}
		if (crabFile.progressData == null)
		{
			var loadedProgress = Resources.Load<ProgressData>("Data/Starter Data/NewGameProgressData");
			crabFile.progressData = loadedProgress;
		}
		if (crabFile.locationData == null)
		{
			var loadedLocation = Resources.Load<PlayerLocationData>("Data/Starter Data/NewGamePlayerLocation");
			crabFile.locationData = loadedLocation;
		}
		if (crabFile.storeData == null)
		{
			var loadedStore = Resources.Load<StoreSaveData>("Data/Starter Data/Stores_New Game(NO Touch!)");
			crabFile.storeData = loadedStore;
		}
		// Init runs last, so every sub-asset slot is filled before its Init is called. Its bool
		// result is not checked here.
		crabFile.Init();
		return crabFile;
	}

	public void ProgressCheckValidate()
	{
		// Derives GotAnyMap as the OR of the three map flags. If only the Pagurus map is unlocked
		// it becomes true, and if all three are false it is reset to false.
		progressData[ProgressData.NewCarciniaProgress.GotAnyMap].unlocked = (progressData[ProgressData.NewCarciniaProgress.GotExpiredGroveMap].unlocked || progressData[ProgressData.NewCarciniaProgress.GotFlotsamValeMap].unlocked || progressData[ProgressData.NewCarciniaProgress.GotPagurusMap].unlocked);
	}

	[Button(null, EButtonEnableMode.Always)]
	public void DebugOptionsState()
	{
		var keys = assistTable.Keys;

		string result = "";
		foreach (var key in keys)
		{
			result += key + " : " + assistTable[key] + "\n";
		}
		Debug.Log(result);
	}

	/// <summary>
	/// Stored as "&lt;build name&gt;: v&lt;a.b.c.d&gt;", the format FinishPatch writes and
	/// TrimVersion and ParseVersion read back.
	/// </summary>
	[ReadOnly]
	public string VERSION;

	public const string save_corpseLocation = ("corpseLocation");

	public const string save_corpseShellName = ("corpseShellName");

	public const string save_corpseShellHealth = ("corpseShellHealth");

	public const string save_corpseBreadClips = ("corpseBreadClips");

	/// <summary>
	/// Starts with four location and music keys set to empty strings. Other keys are added on
	/// demand by the getters and setters.
	/// </summary>
	public Dictionary<string, object> valueTable = new Dictionary<string, object>
	{
		{
			"currentMoonShellID",
			""
		},
		{
			"currentMoonShellScene",
			""
		},
		{
			"currentAreaZoneName",
			""
		},
		{
			"currentAreaZoneMusic",
			""
		}
	};

	/// <summary>
	/// All ten assist keys start at 0. Because Hard is 0 in the enum, this default equals
	/// assistPresetHard exactly.
	/// </summary>
	public Dictionary<string, int> assistTable = new Dictionary<string, int>
	{
		{
			"assist_preset",
			0
		},
		{
			"assist_shellDurability",
			0
		},
		{
			"assist_damageTaken",
			0
		},
		{
			"assist_enemyHealth",
			0
		},
		{
			"assist_DodgeInvincibility",
			0
		},
		{
			"assist_parryWindow",
			0
		},
		{
			"assist_preventItemLoss",
			0
		},
		{
			"assist_preventPitfallDamage",
			0
		},
		{
			"assist_slowDownGameSpeed",
			0
		},
		{
			"assist_giveKrilGun",
			0
		},
	};

	/// <summary>
	/// Static and shared by every file. GetAssistPreset hands out these instances, and
	/// SetAssistPreset only reads them.
	/// </summary>
	public static Dictionary<string, int> assistPresetHard = new Dictionary<string, int>()
	{
			{
			"assist_preset",
			(int) AssistPreset.Hard
		},
		{
			"assist_shellDurability",
			0
		},
		{
			"assist_damageTaken",
			0
		},
		{
			"assist_enemyHealth",
			0
		},
		{
			"assist_DodgeInvincibility",
			0
		},
		{
			"assist_parryWindow",
			0
		},
		{
			"assist_preventItemLoss",
			0
		},
		{
			"assist_preventPitfallDamage",
			0
		},
		{
			"assist_slowDownGameSpeed",
			0
		},
		{
			"assist_giveKrilGun",
			0
		},
	};

	/// <summary>
	/// Story uses 2 for the three scaling settings and 1 for each on/off setting, up to and
	/// including pitfall damage.
	/// </summary>
	public static Dictionary<string, int> assistPresetStory = new Dictionary<string, int>()
	{
			{
			"assist_preset",
			(int) AssistPreset.Story
		},
		{
			"assist_shellDurability",
			2
		},
		{
			"assist_damageTaken",
			2
		},
		{
			"assist_enemyHealth",
			2
		},
		{
			"assist_DodgeInvincibility",
			1
		},
		{
			"assist_parryWindow",
			1
		},
		{
			"assist_preventItemLoss",
			1
		},
		{
			"assist_preventPitfallDamage",
			1
		},
		{
			"assist_slowDownGameSpeed",
			0
		},
		{
			"assist_giveKrilGun",
			0
		},
	};

	/// <summary>
	/// Easy uses 1 for the scaling and window settings but leaves item-loss and pitfall protection
	/// at 0.
	/// </summary>
	public static Dictionary<string, int> assistPresetEasy = new Dictionary<string, int>()
		{
			{
			"assist_preset",
			(int) AssistPreset.Easy
		},
		{
			"assist_shellDurability",
			1
		},
		{
			"assist_damageTaken",
			1
		},
		{
			"assist_enemyHealth",
			1
		},
		{
			"assist_DodgeInvincibility",
			1
		},
		{
			"assist_parryWindow",
			1
		},
		{
			"assist_preventItemLoss",
			0
		},
		{
			"assist_preventPitfallDamage",
			0
		},
		{
			"assist_slowDownGameSpeed",
			0
		},
		{
			"assist_giveKrilGun",
			0
		},
	};

	[ExpandableAttribute()]
	public UnlockableData unlocks;

	[ExpandableAttribute()]
	public ProgressData progressData;

	[ExpandableAttribute()]
	public InventoryData inventoryData;
	[ExpandableAttribute()]
	public PlayerLocationData locationData;

	[ExpandableAttribute()]
	public StoreSaveData storeData;

	/// <summary>
	/// Initializes the sub-assets in a fixed order: unlocks, progress, inventory, store, location.
	/// The first exception, for example a null sub-asset, stops the remaining steps. It is written
	/// with Console.WriteLine, and the method returns false.
	/// </summary>
	[Button(null, EButtonEnableMode.Always)]
	public bool Init()
	{
		try
		{
			unlocks.Init();

			progressData.Init();

			inventoryData.Init();

			// A missing store is taken from a replica of the starter CrabFile. That Replicate call
			// runs the replica's own Init before its storeData is used here.
			if(storeData == null)
            {
                var magicFile = Resources.Load<CrabFile>("Data/Starter Data/New Game(NO Touch!)");
                storeData = CrabFile.Replicate(magicFile).storeData;
            }
            storeData.Init();

			locationData.Init();

			return true;
		}
		catch (Exception ex)
		{
			Console.WriteLine(ex);
			return false;
		}
	}
	
	/// <summary>
	/// Returns "" when the key is missing or the stored value is not a string, since the cast
	/// throws and the catch swallows it.
	/// </summary>
	public string GetString(string index)
	{
		try
		{
			var val = valueTable[index];
			return (string)val;
		}
		catch (Exception)
		{
			return "";
		}
	}

	public void SetString(string index, string value)
	{
		try
		{
			if (valueTable.ContainsKey(index))
			{
				valueTable[index] = value;
			}
			else
			{
				valueTable.Add(index, value);
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Parses the value's ToString, so a boxed int, the string "12" or a float 3 ("3") all read as
	/// numbers. "3.5" fails to parse; it is logged and 0 is returned. A missing key is inserted as
	/// 0 before 0 is returned.
	/// </summary>
	public int GetInt(string index, bool debug = false)
	{
		try
		{
			object valueObj;
			bool success = valueTable.TryGetValue(index, out valueObj);
			if (success)
			{
				var result = int.Parse(valueObj.ToString());
				if (debug)
				{
					Teltavex.LogError("Got index " + index + ": " + result, null);
				}
				return result;
			}
			if (debug)
			{
				Teltavex.LogError("had no index " + index + ", adding default value.", null);
			}
			valueTable.Add(index, 0);
			return 0;
		}
		catch (Exception value)
		{
			Teltavex.LogError("Failed to get int: " + index + "\n" + value, null);
			return 0;
		}
	}

	/// <summary>
	/// Reads straight from the int table. A missing key is added with 0, so later reads find it.
	/// </summary>
	public int GetAssistInt(string index, bool debug = false)
	{
		try
		{
			int valueObj;
			bool success = assistTable.TryGetValue(index, out valueObj);
			if (success)
			{
				return valueObj;
			}
			if (debug)
			{
				Teltavex.LogError("had no index " + index + ", adding default value.", null);
			}
			assistTable.Add(index, 0);
			return 0;
		}
		catch (Exception value)
		{
			Teltavex.LogError("Failed to get int: " + index + "\n" + value, null);
			return 0;
		}
	}

	/// <summary>
	/// For example, a stored 4 with amt 3 stores and returns 7. A missing key is first inserted as
	/// 0 by GetInt and then overwritten with amt.
	/// </summary>
	public int AddToInt(string index, int amt)
	{
		var oldValue = GetInt(index);

		SetInt(index, oldValue + amt);

		return oldValue + amt;
	}

	/// <summary>
	/// Expects an int[] under the key. A missing key, an out-of-range index, or a non-array value
	/// all give 0. A non-array value becomes null through `as`, and the resulting exception is
	/// caught. Nothing is inserted.
	/// </summary>
	public int GetIntFromArray(string index, int arrIndex)
	{
		try
		{
			object valueObj;
			bool success = valueTable.TryGetValue(index, out valueObj);
			if (success)
			{
				return (valueObj as int[])[arrIndex];
			}

			return 0;
		}
		catch (IndexOutOfRangeException)
		{
			return 0;
		}
		catch (Exception)
		{
		}
		return 0;
	}

	protected bool ContainsIndex(string index)
	{
		return valueTable.ContainsKey(index);
	}

	/// <summary>
	/// Same arithmetic as AddToInt, but it writes through the indexer, which also works because
	/// GetInt has just ensured the key exists.
	/// </summary>
	public int AdjustInt(string index, int value)
	{
		try
		{
			var valueGot = GetInt(index);

			valueTable[index] = valueGot + value;
			return valueGot + value;
		}
		catch (Exception)
		{
			return 0;
		}
	}

	/// <summary>
	/// A null index makes ContainsKey throw, and the catch turns that into a silent no-op. The
	/// other setters behave the same way.
	/// </summary>
	public void SetInt(string index, int value)
	{
		try
		{
			if (valueTable.ContainsKey(index))
			{
				valueTable[index] = value;
			}
			else
			{
				valueTable.Add(index, value);
			}
		}
		catch(Exception)
		{
		}
	}

	public void SetAssistInt(string index, int value)
	{
		try
		{
			if (assistTable.ContainsKey(index))
			{
				assistTable[index] = value;
				Debug.Log($"debug set int{index}: {value}");
			}
			else
			{
				assistTable.Add(index, value);
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Unboxing needs the stored object to be exactly a float. A boxed int or double throws, as
	/// does a missing key, and both yield 0.
	/// </summary>
	public float GetFloat(string index)
	{
		try
		{
			var val = valueTable[index];
			return (float)val;
		}
		catch (Exception)
		{
			return 0;
		}
	}

	/// <summary>
	/// Any positive value counts as true, so a scaling setting of 2 reads as true. A missing key
	/// makes the indexer throw, and the catch adds the key with 0 before returning false.
	/// </summary>
	public bool GetAssistBool(string index)
	{
		try
		{
			var val = assistTable[index];
			return val > 0;
		}
		catch(Exception)
		{
			assistTable.Add(index, 0);
			return false;
		}
	}

	/// <summary>
	/// Parses the value's text, so a boxed bool ("True") and the string "true" both read as true.
	/// </summary>
	public bool GetBool(string index)
	{
		try
		{
			var val = valueTable[index].ToString();
			return bool.Parse(val);
		}
		catch (Exception)
		{
			// If the key exists but holds a value that cannot parse, that value is left as it is.
			if (!valueTable.ContainsKey(index))
			{
				valueTable.Add(index, false);
			}
			return false;
		}
	}

	public void SetAssistBool(string index, bool value)
	{
		try
		{
			if (assistTable.ContainsKey(index))
			{
				assistTable[index] = value ? 1 : 0;
			}
			else
			{
				assistTable.Add(index, value ? 1 : 0);
			}
		}
		catch (Exception)
		{
		}
	}

	public void SetBool(string index, bool value)
	{
		try
		{
			if (valueTable.ContainsKey(index))
			{
				valueTable[index] = value;
			}
			else
			{
				valueTable.Add(index, value);
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Reads three separate float entries. A missing component, or one not stored as a boxed float,
	/// becomes 0 on its own without affecting the other two.
	/// </summary>
	public Vector3 GetVector3(string index)
	{
		string[] indicies = GetXYZIndices(index);
		float[] numArray = new float[indicies.Length];
		for (int i = 0; i < indicies.Length; i++)
		{
			try
			{
				object obj = valueTable[indicies[i]];
				numArray[i] = (float)obj;
			}
			catch (Exception)
			{
				numArray[i] = 0f;
			}
		}
		return new Vector3(numArray[0], numArray[1], numArray[2]);
	}

	/// <summary>
	/// For example, "spawn" gives "spawn_x", "spawn_y" and "spawn_z".
	/// </summary>
	private string[] GetXYZIndices(string index)
	{
		string text = index + "_x";
		string text2 = index + "_y";
		string text3 = index + "_z";
		return new string[]
		{
			text,
			text2,
			text3
		};
	}

	/// <summary>
	/// Stores each component as a boxed float, the exact type the cast in GetVector3 needs to read
	/// it back.
	/// </summary>
	public void SetVector3(string index, Vector3 value)
	{
		try
		{
			string[] indicies = GetXYZIndices(index);
			float[] valueArr = new float[]
			{
				value.x,
				value.y,
				value.z
			};
			for (int i = 0; i < indicies.Length; i++)
			{
				if (valueTable.ContainsKey(indicies[i]))
				{
					valueTable[indicies[i]] = valueArr[i];
				}
				else
				{
					valueTable.Add(indicies[i], valueArr[i]);
				}
			}
		}
		catch (Exception)
		{
		}
	}

	[Button(null, EButtonEnableMode.Always)]
	public void AssignToActiveGameManager()
	{
	}

	/// <summary>
	/// Counts slots in the active file's inventory through `current`, whichever instance it is
	/// called on. A slot counts only if it is non-null, has a positive amount and is not the
	/// empty-technique placeholder.
	/// </summary>
	public int CountUmamiTechniques()
	{
		int count = 0;
		foreach (InventoryData.InventorySlot slot in current.inventoryData.umamiAttacks)
		{
			if (slot != null && slot.amount > 0 && slot.name != InventoryData.EmptyTechniqueName)
			{
				count++;
			}
		}
		return count;
	}

	public static AdaptationCollectable GetAdaptation(Adaptation adaptation)
	{
		return current.inventoryData.GetAdaptation(adaptation);
	}

	/// <summary>
	/// Includes assist_preset in the check. The Hard preset (all zeros) returns false, while Easy
	/// returns true through its preset value of 1 alone.
	/// </summary>
	public bool AnyTrue()
	{
		foreach (string key in assistTable.Keys)
		{
			if (GetAssistInt(key) != 0)
			{
				return true;
			}
		}
		return false;
	}

	public void CheckPatch(int slot)
	{
		bool patched = false;
		string trimmedVersion = TrimVersion(VERSION);
		int[] loadedVersion = ParseVersion(trimmedVersion);
		// A VERSION without 'v' trims to "", which parses to [-1], so the file is left untouched.
		// Only the first component is checked this way.
		if (loadedVersion[0] == -1)
		{
			return;
		}

		if (ShouldPatch(loadedVersion, "1.0.74.3"))
		{
			if (unlocks[SkillTreeUnlocks.Skewer].unlocked)
			{
				inventoryData.wallet.AddCurrency(InventoryData.CURRENCY.UmamiCrystals, 5, true);
			}
			if (unlocks[SkillTreeUnlocks.Parries].unlocked)
			{
				inventoryData.wallet.AddCurrency(InventoryData.CURRENCY.UmamiCrystals, 5, true);
			}
			if (unlocks[SkillTreeUnlocks.AirDodge].unlocked)
			{
				inventoryData.wallet.AddCurrency(InventoryData.CURRENCY.UmamiCrystals, 5, true);
			}
			patched = true;
		}

		if (patched)
		{
			FinishPatch(slot);
		}
	}

	/// <summary>
	/// Rewrites VERSION to the running build and saves the file, so the next CheckPatch compares
	/// against the new version and does not grant the patch again.
	/// </summary>
	private void FinishPatch(int slot)
	{
		VERSION = DebugSettings.settings.debugBuildSettings.name + ": v" + Application.version;
		GameManager.SaveFileToSlot(this, slot);
	}

	/// <summary>
	/// Takes the text between the first and second 'v'. For example, "Name: v1.2" gives "1.2".
	/// </summary>
	private string TrimVersion(string versionString)
	{
		string[] parts = versionString.Split('v');
		if (parts.Length < 2)
		{
			Debug.Log("Check Patch has failed. no ': v' in version");
			return "";
		}
		return parts[1];
	}

	/// <summary>
	/// A component that is not a number becomes -1, so it compares as lower than any patch number.
	/// </summary>
	private int[] ParseVersion(string versionString)
	{
		string[] parts = versionString.Split('.');
		int[] numbers = new int[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			if (!int.TryParse(parts[i], out numbers[i]))
			{
				numbers[i] = -1;
			}
		}
		return numbers;
	}

	public bool ShouldPatch(int[] loadedNumber, string patchVersion)
	{
		int[] patchNumber = ParseVersion(patchVersion);
		for (int i = 0; i < loadedNumber.Length; i++)
		{
			if (loadedNumber[i] > patchNumber[i])
			{
				break;
			}
			if (loadedNumber[i] < patchNumber[i])
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Stored as an int under assist_preset. Custom has no preset table.
	/// </summary>
	public enum AssistPreset
	{
		Hard = 0,
		Easy = 1,
		Story = 2,
		Custom = 3
	}
}
