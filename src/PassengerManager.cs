/*
 * Tracks up to three equipped stowaways, keeps their names in the current save file's equipped
 * list, and totals their modifiers and stats, together with those of the player's equipped shell,
 * for the player's stat block. Equip, unequip and loss methods change a slot and update its save
 * entry, and most then call CalculateAllMods. CalculateAllMods reparses the modifiers, applies the
 * stats, spawns or despawns companion fish through CheckFriends and refreshes the HUD.
 * RegainStowaways re-equips saved names into free slots while the weight limit allows and sends
 * the rest to inventory. Slots are indexed 0 to 2 throughout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;
using UnityEngine.Serialization;
using DG.Tweening;
using Random = UnityEngine.Random;
using System.Linq;

public class PassengerManager : MonoBehaviour
{
    private static PassengerManager _instance;

    /// <summary>
    /// The (3) sets only a capacity. Slot code indexes 0 to 2 directly, so the list needs three
    /// entries, as ResetStowaway builds, before any slot is read or set; a null entry means an
    /// empty slot.
    /// </summary>
    [FormerlySerializedAs("activePassengers"),SerializeField] public List<StowawayCollectable> activeStowaways = new(3);

    [ReadOnly] public StatBlock.GameStat[] totalStatModifiers = StatBlock.GameStat.CreateNewArray();

    [FormerlySerializedAs("totalHitModifiers")] [ReadOnly, SerializeField]
    public StowawayModifiers totalStowawayMods;

    /// <summary>
    /// Fixed slots set in CheckFriends: 0 holds the lanternfish, 1 the chum and 2 the fredrick.
    /// </summary>
    [ReadOnly] public GameObject[] spawnedFish = new GameObject[3];

    /// <summary>
    /// Fresh array from CreateNewArray, sent in place of the totals when the player has no shell
    /// equipped.
    /// </summary>
    private StatBlock.GameStat[] blankStatArray = StatBlock.GameStat.CreateNewArray();

    public string stowawaySource = "Attached Stowaways";


    /// <summary>
    /// Resolves through GameManager's passengerManager field on every access.
    /// </summary>
    public static PassengerManager instance => GameManager.instance.passengerManager;

    /// <summary>
    /// The carry limit is an array indexed by the StowawayTraining inventory amount, so amount 1
    /// reads stowawayCarryLimit[1]. The test is strictly less-than on the current weight and does
    /// not count the stowaway about to be added.
    /// </summary>
    public bool canEquipPassenger =>
        currentWeight < Player.singlePlayer.stats.stowawayCarryLimit[CrabFile.current.inventoryData["StowawayTraining"].amount];

    /// <summary>
    /// Sums the weights of the non-null slots; weights 2, empty and 3 give 5.
    /// </summary>
    public int currentWeight
    {
        get
        {
            int runningWeight = 0;
            for (int i = 0; i < 3; i++)
            {
                if (activeStowaways[i])
                {
                    runningWeight += activeStowaways[i].weight;
                }
            }

            return runningWeight;
        }
    }

    [ReadOnly] public int debugCurrent;

    [Button()]
    public void DebugSetWeight()
    {
        debugCurrent = currentWeight;
    }

    [Button()]
    public void Init()
    {
        // Rebuilds the slots from the save's equipped list, then reinitialises the modifiers
        // before the HUD refresh and the full recalculation.
        for (var i = 0; i < 3; i++)
        {
            activeStowaways[i] = InventoryData.LookupEquippedStowaway(i);
        }

        totalStowawayMods.InitModifiers();
        GUIManager.instance.HUD.UpdatePassengers();
        CalculateAllMods();
    }


    public static void ResetStowaway()
    {
        // Replaces the collections rather than clearing them, leaving three null slots and an
        // empty fish array.
        instance.activeStowaways = new List<StowawayCollectable> { null, null, null };
        instance.totalStatModifiers = StatBlock.GameStat.CreateNewArray();
        instance.spawnedFish = new GameObject[3];
    }

    public void AddPassengerToInventory(StowawayCollectable incoming)
    {
        CrabFile.current.inventoryData[incoming].amount++;
    }


    public void SaveActivePassenger(StowawayCollectable incoming, int slot)
    {
        CrabFile.current.inventoryData.equippedStowaways[slot] = incoming.name;
    }

    /// <summary>
    /// Clears the save entry, returns the stowaway to the inventory count and empties the slot,
    /// then recalculates the totals. Returns the stowaway that was removed.
    /// </summary>
    public StowawayCollectable SetPassengerToInventory(int choice)
    {
        UnsaveActivePassenger(choice);
        AddPassengerToInventory(activeStowaways[choice]);
        var oldPass = activeStowaways[choice];
        activeStowaways[choice] = null;
        CalculateAllMods();
        return oldPass;
    }

    /// <summary>
    /// Checks all three slots of the shared instance with Unity object equality.
    /// </summary>
    public bool IsStowawayEquipped(StowawayCollectable collectable)
    {
        bool isEquipped = false;

        for (int i = 0; i < 3; i++)
        {
            if (instance.activeStowaways[i] == collectable)
            {
                isEquipped = true;
            }
        }

        return isEquipped;
    }

    public void RemovePassengerFromInventory(StowawayCollectable incoming)
    {
        CrabFile.current.inventoryData.AdjustAmount(incoming, -1);
    }

    public void UnsaveActivePassenger(int slot)
    {
        CrabFile.current.inventoryData.equippedStowaways[slot] = InventoryData.EmptyStowawayName;
    }

    public void SetPassengerEffects()
    {
        // Stowaway stats apply only while a shell is equipped; otherwise the blank array replaces
        // them.
        StatBlock.GameStat[] statsToSend = Player.singlePlayer.HasEquippedShell ? totalStatModifiers : blankStatArray;
        Player.singlePlayer.playerStatBlock.SetStowawayStats(statsToSend);

        CheckFriends();
        // A player at 99% or more of max health is reset after the change, while a player below
        // that only gets EditMaxHealth.
        if (Player.singlePlayer.healthRatio >= 0.99f)
            Player.singlePlayer.ResetHealth();
        else
            Player.singlePlayer.EditMaxHealth();

        // Mod values are floats rounded to the nearest integer, so 0.4 counts as off and 0.6 as
        // on.
        bool seeHealth = Mathf.RoundToInt(totalStowawayMods.GetStowawayModValue(StowawayModType.SeeEnemyHealth)) > 0;
        GUIManager.instance.HUD.SetEnemyHealthBars(seeHealth);
        GUIManager.instance.HUD.UpdatePassengers();
    }

    public void CheckFriends()
    {
        // Each companion is on when its rounded mod value is above zero. A fish spawns only into
        // an empty slot and is despawned only from a filled one, so repeated calls change nothing
        // once the fish match the mods.
        int hasLanternfish = Mathf.RoundToInt(GetStowawayModValue(StowawayModType.HasLanternfish));
        int hasChum = Mathf.RoundToInt(GetStowawayModValue(StowawayModType.HasChum));
        int hasFredrick = Mathf.RoundToInt(GetStowawayModValue(StowawayModType.HasFredrick));

        if (hasLanternfish > 0 && spawnedFish[0] == null)
        {
            // Spawns at the player's center plus an insideUnitSphere offset passed through ZeroY.
            var fish = Instantiate(
                AssetListCollection.instance.lanternfishPrefab,
                Player.singlePlayer.GetCenter() + Random.insideUnitSphere.ZeroY(),
                Quaternion.identity);
            spawnedFish[0] = fish;
            // Instantiate places new objects in the active scene, so the fish is moved into the
            // player's scene.
            UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(fish, Player.singlePlayer.gameObject.scene);
        }
        else if (hasLanternfish <= 0 && spawnedFish[0] != null)
        {
            // The slot is cleared before Destroy, so spawnedFish never keeps a reference to the
            // object being destroyed.
            var formerLanternFish = spawnedFish[0];
            spawnedFish[0] = null;
            DespawnFriend(formerLanternFish);
        }


        if (hasChum > 0 && spawnedFish[1] == null)
        {
            var fish = Instantiate(
                AssetListCollection.instance.chumPrefab,
                Player.singlePlayer.GetCenter() + Random.insideUnitSphere.ZeroY(),
                Quaternion.identity);
            spawnedFish[1] = fish;
            UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(fish, Player.singlePlayer.gameObject.scene);
        }
        else if (hasChum <= 0 && spawnedFish[1] != null)
        {
            var formerChum = spawnedFish[1];
            spawnedFish[1] = null;
            DespawnFriend(formerChum);
        }


        if (hasFredrick > 0 && spawnedFish[2] == null)
        {
            var fish = Instantiate(
                AssetListCollection.instance.fredrickPrefab,
                Player.singlePlayer.GetCenter() + Random.insideUnitSphere.ZeroY(),
                Quaternion.identity);
            spawnedFish[2] = fish;
            UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(fish, Player.singlePlayer.gameObject.scene);
        }
        else if (hasFredrick <= 0 && spawnedFish[2] != null)
        {
            var formerFredrick = spawnedFish[2];
            spawnedFish[2] = null;
            DespawnFriend(formerFredrick);
        }

        FishPPZone.SetPPZone();
    }

    /// <summary>
    /// Coroutine that deactivates every spawned fish, then reactivates them one at a time, 0.1 real
    /// seconds apart, ignoring timeScale.
    /// </summary>
    public IEnumerator SetupChum()
    {
        for (int i = 0; i < spawnedFish.Length; i++)
        {
            if (spawnedFish[i] == null)
                continue;

            spawnedFish[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < spawnedFish.Length; i++)
        {
            if (spawnedFish[i] == null)
                continue;
            spawnedFish[i].gameObject.SetActive(true);
            yield return new WaitForSecondsRealtime(0.1f);
        }
    }

    /// <summary>
    /// Always returns null after the Destroy call.
    /// </summary>
    public GameObject DespawnFriend(GameObject friend)
    {
        Destroy(friend);

        return null;
    }


    [Button()]
    public void TestPPZone()
    {
        FishPPZone.SetPPZone();
    }

    [Button()]
    public void RemoveAllStats()
    {
        foreach (var stat in totalStatModifiers)
        {
            Player.singlePlayer.playerStatBlock.RemoveStatModifier(stat);
        }
    }


    public void AllAddStats()
    {
        foreach (var stat in totalStatModifiers)
        {
            Player.singlePlayer.playerStatBlock.AddNewStatModifier(stat);
        }
    }

    /// <summary>
    /// Returns silently when canEquipPassenger is false. The slot is overwritten without returning
    /// its old occupant to inventory. Passing inv as false skips the inventory decrement, which
    /// RegainStowaways does when equipping from saved names.
    /// </summary>
    public void EquipPassenger(StowawayCollectable choice, int slot, bool inv = true)
    {
        if (!canEquipPassenger)
            return;

        activeStowaways[slot] = choice;
        SaveActivePassenger(choice, slot);
        if (inv)
        {
            RemovePassengerFromInventory(choice);
        }

        GUIManager.instance.HUD.UpdatePassengers();
        CalculateAllMods();
    }

    /// <summary>
    /// Removes the stowaway's own stats from the player's stat block and clears the slot and its
    /// save entry, but does not call CalculateAllMods.
    /// </summary>
    public void UnequipPassenger(int choice)
    {
        foreach (var stat in activeStowaways[choice].stats)
        {
            Player.singlePlayer.playerStatBlock.RemoveStatModifier(stat);
        }

        activeStowaways[choice] = null;
        UnsaveActivePassenger(choice);
        GUIManager.instance.HUD.UpdatePassengers();
    }

    public void LoseAllPassengers()
    {
        for (int i = 0; i < 3; i++)
        {
            activeStowaways[i] = null;
            UnsaveActivePassenger(i);
        }

        CalculateAllMods();
    }

    public void LosePassengerAtIndex(int index)
    {
        // Any exception inside is swallowed, so a failing index or recalculation raises no error.
        try
        {
            activeStowaways[index] = null;
            UnsaveActivePassenger(index);
            CalculateAllMods();
        }
        catch
        {
        }
    }

    //The list of strings that are junk data.
    private List<string> invalidPass = new List<string> { "", " ", "EmptySpace", InventoryData.EmptyStowawayName };

    /// <summary>
    /// Skips names in the invalid list. Each other name is looked up in the inventory and equipped
    /// into the first free slot when the new total weight stays within the limit, and otherwise
    /// added to inventory with a HUD notification. For example, with a limit of 5, a current weight
    /// of 3 and an incoming weight of 3, the total of 6 exceeds 5, so the stowaway goes to
    /// inventory.
    /// </summary>
    public void RegainStowaways(string[] stowArray)
    {
        for (int i = 0; i < stowArray.Length; i++)
        {
            //Make sure the item in question isn't an invalid piece of data (meaning non-existent)
            if (!invalidPass.Contains(stowArray[i]))
            {
                //Get a reference to the incoming Passenger
                var rawColl = CrabFile.current.inventoryData[stowArray[i]].LookupItem();
                var incPass = rawColl as StowawayCollectable;

                // Unlike canEquipPassenger, this weight check includes the incoming stowaway.
                int futureWeight = instance.currentWeight + incPass.weight;
                int firstEmptyPos = FirstEmpty();

                if (firstEmptyPos < 0 || futureWeight > Player.singlePlayer.stats.stowawayCarryLimit[CrabFile.current.inventoryData["StowawayTraining"].amount])
                {
                    SendStowawayToInv(incPass);
                }
                else
                {
                    EquipPassenger(incPass, firstEmptyPos, false);
                }
            }
        }
    }

    public void SendStowawayToInv(StowawayCollectable stowaway)
    {
        AddPassengerToInventory(stowaway);
        GUIManager.instance.HUD.itemNotification.Play(stowaway.GetLocalizedName(), true);
    }

    /// <summary>
    /// Returns the lowest empty slot index, or -1 when all three are filled.
    /// </summary>
    public int FirstEmpty()
    {
        for (int i = 0; i < 3; i++)
        {
            if (activeStowaways[i] == null)
                return i;
        }

        return -1;
    }

    public static void CheckStowawayPickup(CollectableItemData obj)
    {
    }

    [Button()]
    public void CalculateAllMods()
    {
        // Modifiers and stats are both rebuilt before SetPassengerEffects reads them.
        totalStowawayMods = StowawayCollectable.ParseStowawaysForModifiers(this.activeStowaways);
        totalStatModifiers = ParsePassengersForStats();

        SetPassengerEffects();
        Player.singlePlayer.EditMaxHealth();
    }

    private StatBlock.GameStat[] ParsePassengersForStats()
    {
        List<StatBlock.GameStat> totalStatsFromStowaways = new List<StatBlock.GameStat>();

        // Skips empty slots, the placeholder empty name and stowaways that fail LevelGateCheck;
        // the shell's stowaways below are added without those checks.
        for (int i = 0; i < activeStowaways.Count; i++)
        {
            StowawayCollectable collectable = activeStowaways[i];
            if (collectable != null && collectable.name != InventoryData.EmptyStowawayName &&
                collectable.LevelGateCheck())
                CollectDataFromStowaway(collectable, totalStatsFromStowaways);
        }

        var data = StatBlock.GameStat.CreateNewArray();
        var trackShell = Player.singlePlayer.equippedShell;
        if (trackShell)
        {
            for (int i = 0; i < trackShell.stats.shellStowaways.Length; i++)
            { 
                StowawayCollectable collectable = trackShell.stats.shellStowaways[i];
                CollectDataFromStowaway(collectable, totalStatsFromStowaways);
            }

            for (int i = 0; i < trackShell.stats.additionalStats.Length; i++)
            {
                totalStatsFromStowaways.Add(trackShell.stats.additionalStats[i]);
            }
        }

        // Sums entries by stat type, with each entry's type cast to an array index; two entries of
        // one type with values 2 and 3 leave 5 at that index.
        int count = totalStatsFromStowaways.Count;
        for (int i = 0; i < count; i++)
        {
            data[(int)totalStatsFromStowaways[i].type].value += totalStatsFromStowaways[i].value;
        }

        return data;
    }

    public void CollectDataFromStowaway(StowawayCollectable collectable, List<StatBlock.GameStat> totalStatsFromStowaways)
    {
        // A null collectable, or a null or empty stats array, adds nothing.
        if (collectable == null)
            return;

        if (collectable.stats == null)
            return;

        if (collectable.stats.Length == 0)
            return;

        int count = collectable.stats.Length;
        for (int j = 0; j < count; j++)
        {
            totalStatsFromStowaways.Add(collectable.stats[j]);
        }
    }

    public static float GetStowawayModValue(StowawayModType stowawayModType)
    {
        return instance.totalStowawayMods.GetStowawayModValue(stowawayModType);
    }

    /// <summary>
    /// Returns the first slot whose stowaway has the mod, or -1.
    /// </summary>
    public static int GetIndexOfEquippedStowaway(StowawayModType stowawayModType)
    {
        var count = instance.activeStowaways.Count;
        for (int i = 0; i < count; i++)
        {
            if (instance.activeStowaways[i] && instance.activeStowaways[i].DoesPassengerHaveMod(stowawayModType))
            {
                return i;
            }
        }

        return -1;
    }
}
