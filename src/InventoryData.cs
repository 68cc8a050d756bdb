/*
 * Keeps a player's collectable inventory and currency wallet as a Unity asset, with one slot for
 * each entry in InventoryMasterList.staticList. Init lines the serialized slot list up with the
 * master list, then SortInv splits those same slot objects into per-category lists that the equip
 * checks, counters and inspector dropdowns read. Item changes go through AdjustAmount or
 * SetAmount, which both call OnInventoryUpdated so that per-item rules run and the
 * inventory-updated event fires. Those rules cover bloodstar merging, whorl upgrades, stat tiers
 * and achievements. Items are found by name through linear scans, and the StatUpgrades tiers
 * mirror certain item amounts through AlignInventoryToStats and AlignStatsToInventory.
 */
using NaughtyAttributes;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PelbeLia;

[CreateAssetMenu(menuName = "Game Data/Inventory/Inventory")]
public class InventoryData : ScriptableObject
{
    /// <summary>
    /// Sentinel item name for an unused stowaway slot: SetupActivePassenger resets unknown names to
    /// it, and LookupEquippedStowaway turns a slot holding it into null.
    /// </summary>
    public static string EmptyStowawayName = "Stowaway_EmptySpace";
    /// <summary>
    /// Sentinel technique name for an empty attack slot. It is always the first dropdown entry, and
    /// SortInv forces its slot amount to 0.
    /// </summary>
    public static string EmptyTechniqueName = "Item_Tech_EmptySpace";
    /// <summary>
    /// Thresholds read by CurrentRequiredWhorls and PreviousRequiredWhorls, indexed by the
    /// WhorlHusk amount and clamped to the last entry, so amounts of 6 and above all read 13.
    /// </summary>
    public static int[] fibArray = { 1, 3, 5, 7, 9, 11, 13 };
    public Wallet wallet = new Wallet();
    /// <summary>
    /// Holds the two currencies. The indexer maps a CURRENCY to its field so that the methods below
    /// can treat both currencies the same way.
    /// </summary>
    [Serializable]
    public class Wallet
    {
        public int UmamiCrystals;
        public int clips;

        /// <summary>
        /// Reading CURRENCY.None gives 0 and writing it is ignored, because only the two mapped
        /// values reach a field.
        /// </summary>
        public int this[CURRENCY c]
        {
            get
            {
                if (c == CURRENCY.Clips) return clips;
                else if (c == CURRENCY.UmamiCrystals) return UmamiCrystals;
                return 0;
            }
            set
            {
                if (c== CURRENCY.UmamiCrystals) UmamiCrystals = value;
                else if (c == CURRENCY.Clips) clips = value;
            }
        }

       public int GetCurrencyAmount(CURRENCY c)
        {
            return this[c];
        }

        /// <summary>
        /// Overwrites the balance and refreshes only the HUD text for that currency. Unlike
        /// AddCurrency, it records no analytics and sends no tracking event.
        /// </summary>
        public void SetCurrency(CURRENCY c, int val)
        {
            this[c] = val;
            if (c == CURRENCY.UmamiCrystals)
            {
                GUIManager.instance.HUD.UpdateUmamiText();
            }
            else GUIManager.instance.HUD.UpdateCurrencyText();
        }

        /// <summary>
        /// Adds amt, which may be negative, to a balance. Only positive amounts feed the analytics
        /// totals and the microplastic achievement. An amount of 0 skips all HUD and analytics work
        /// but still sends the tracking event below.
        /// </summary>
        public void AddCurrency(CURRENCY c, int amt, bool updateCurrencyText = true)
        {
            this[c] += amt;

            if (c == CURRENCY.UmamiCrystals && amt != 0)
            {
                if (amt > 0)
                {
                    CrabFile.current.locationData.analytics.UmamiCrystalsTotal.AddAmount(CrabFile.current.locationData.currentLevel, amt);
                    CrabFile.current.locationData.analytics.UmamiCrystalsTotal.CalculateTotal();
                }

                if(updateCurrencyText) GUIManager.instance.HUD.UpdateUmamiText();
            }
            else if (c == CURRENCY.Clips && amt != 0)
            {
                if (amt > 0)
                {
                    CrabFile.current.locationData.analytics.clipsTotal += amt;
                    AchievementThrower.SetValue("CollectLimit_Microplastic", CrabFile.current.locationData.analytics.clipsTotal);
                }
                // The clips text refresh receives the delta and runs regardless of
                // updateCurrencyText; that flag only suppresses the crystal text refresh.
                GUIManager.instance.HUD.UpdateCurrencyText(amt);
            }


            // A failure while building or sending the tracking event is written to the console
            // instead of propagating, so the balance change above stays applied and the caller is
            // not interrupted.
            try
            {
                Dictionary<string, object> eventData = new Dictionary<string, object>();
                eventData.Add("crystalAmount", (c == CURRENCY.UmamiCrystals) ? amt : 0);
                eventData.Add("mpAmount", (c == CURRENCY.Clips) ? amt : 0);
                eventData.Add("mpTotal", CrabFile.current.locationData.analytics.clipsTotal);

                GameManager.TrackEvent("CurrencyCollected", eventData);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }
    /// <summary>
    /// None is -1, which lies outside the two values the Wallet indexer maps.
    /// </summary>
    public enum CURRENCY
    {
        None = -1,
        UmamiCrystals = 0,
        Clips = 1
    }

    /// <summary>
    /// Serialized master copy, holding one slot per master-list entry in master-list order once
    /// CleanInventory has run. The category lists below hold the same slot objects, so a change to
    /// an amount through either one is seen by both.
    /// </summary>
    [BoxGroup("Inventory")]
    [SerializeField] public List<InventorySlot> inventory = new List<InventorySlot>();
    /// <summary>
    /// The category lists are not saved; they stay empty until SortInv rebuilds them, which Init
    /// does.
    /// </summary>
    [NonSerialized] [BoxGroup("Inventory Data")] public List<InventorySlot> umamiAttacks = new List<InventorySlot>();
    [NonSerialized] [BoxGroup("Inventory Data")] public List<InventorySlot> passengers = new List<InventorySlot>();
    [NonSerialized] [BoxGroup("Inventory Data")] public List<InventorySlot> junk = new List<InventorySlot>();
    [NonSerialized] [BoxGroup("Inventory Data")] public List<InventorySlot> statItems = new List<InventorySlot>();
    [NonSerialized] [BoxGroup("Inventory Data")] public List<InventorySlot> moonsnailHistory = new List<InventorySlot>();
    [NonSerialized] [BoxGroup("Inventory Data")] public List<InventorySlot> costumes = new List<InventorySlot>();
    [NonSerialized] [BoxGroup("Inventory Data")] public List<InventorySlot> shellHistory = new List<InventorySlot>();

    /// <summary>
    /// Tier values edited in the inspector. Each change calls AlignInventoryToStats, which copies
    /// the tiers into the matching item amounts; HeartkelpTier has no item mapped there.
    /// </summary>
    [Serializable]
    public class StatUpgrades
    {
        [Range(0, 10)] [OnValueChanged("AlignInventoryToStats")] public int hpTier;
        [Range(0, 5)] [OnValueChanged("AlignInventoryToStats")] public int forkTier;
        [Range(0, 0)] [OnValueChanged("AlignInventoryToStats")] public int HeartkelpTier;
        [Range(0, 7)] [OnValueChanged("AlignInventoryToStats")] public int HeartkelpCapTier;
        [Range(0, 6)] [OnValueChanged("AlignInventoryToStats")] public int umamiCapTier;
        [Range(0, 7)] [OnValueChanged("AlignInventoryToStats")] public int barbedHookCarryTier;
    }
    /// <summary>
    /// Sum of the four level items' amounts. For example, VIT 3, ATK 2, RES 1 and MSG 0 give 6.
    /// </summary>
    public int currentLevel => this["Level_VIT"].amount + this["Level_ATK"].amount + this["Level_RES"].amount + this["Level_MSG"].amount;


    [OnValueChanged("AlignInventoryToStats")]
    public StatUpgrades stats;
    [BoxGroup("Equipped")] public InventorySlot startingShell;
    /// <summary>
    /// The dropdown comes from GetCostumeNames, and choosing a costume makes sure its slot amount
    /// is at least 1.
    /// </summary>
    [BoxGroup("Equipped")] [DropdownAttribute("GetCostumeNames")] [OnValueChanged("Inspector_ChangeCostume")] public string equippedCostume = "Inv_Costume_Default";

    /// <summary>
    /// The two equipped technique names. The inspector handlers keep each one valid, owned and
    /// different from the other.
    /// </summary>
    [BoxGroup("Inventory Data")] [DropdownAttribute("GetUmamiAttackNames")] [OnValueChanged("InspectorChangeSlot0")] public string equippedUmamiAttackA = EmptyTechniqueName;
    [BoxGroup("Inventory Data")] [DropdownAttribute("GetUmamiAttackNames")] [OnValueChanged("InspectorChangeSlot1")] public string equippedUmamiAttackB = EmptyTechniqueName;

    /// <summary>
    /// Three stowaway slots. SetupActivePassenger reads exactly indices 0 to 2, so this array needs
    /// at least three entries.
    /// </summary>
    [BoxGroup("Equipped")] public string[] equippedStowaways = new string[] { EmptyStowawayName, EmptyStowawayName, EmptyStowawayName };

    /// <summary>
    /// Dropdown source with the empty sentinel at index 0. For example, with two techniques in
    /// umamiAttacks the result is [EmptyTechniqueName, first name, second name].
    /// </summary>
    public string[] GetUmamiAttackNames()
    {
        string[] result = new string[umamiAttacks.Count + 1];
        int length = result.Length;
        result[0] = EmptyTechniqueName;
        for (int i = 1; i < length; i++) result[i] = umamiAttacks[i - 1].name;
        return result;
    }

    /// <summary>
    /// Names in costumes order; the result is empty until SortInv has filled costumes.
    /// </summary>
    public string[] GetCostumeNames()
    {
        string[] result = new string[costumes.Count];

        for (int i = 0, l = result.Length; i < l; i++) result[i] = costumes[i].name;
        return result;
    }
    /// <summary>
    /// Makes sure the chosen costume is owned by raising an amount of 0 to 1; higher amounts are
    /// kept.
    /// </summary>
    public void Inspector_ChangeCostume()
    {
        var i = this[equippedCostume];
        if (i.amount == 0) i.amount++;
    }
    /// <summary>
    /// Inspector handler for slot A, also called by Init. It resets a name that is not in the
    /// dropdown list, marks a real technique as owned, and clears slot B if it now holds the same
    /// technique, so one technique never fills both slots.
    /// </summary>
    public void InspectorChangeSlot0()
    {
        // empty/unknown technique name; set to empty technique
        if (!GetUmamiAttackNames().ToList().Contains(equippedUmamiAttackA)) equippedUmamiAttackA = EmptyTechniqueName;

        // Returning here for the sentinel leaves nothing to own, and it lets both slots be empty
        // at the same time without one clearing the other.
        if (equippedUmamiAttackA == EmptyTechniqueName) return;

        var i = this[equippedUmamiAttackA];
        if (i.amount == 0) i.amount++;
        // prevent duplicates
        if (equippedUmamiAttackA == equippedUmamiAttackB) equippedUmamiAttackB = EmptyTechniqueName;
    }

    /// <summary>
    /// Mirror of InspectorChangeSlot0 for slot B. Setting the amount to 1 instead of incrementing
    /// it has the same effect on an amount of 0.
    /// </summary>
    public void InspectorChangeSlot1()
    {
        // empty/unknown technique name; set to empty technique
        if (!GetUmamiAttackNames().ToList().Contains(equippedUmamiAttackB)) equippedUmamiAttackB = EmptyTechniqueName;

        if (equippedUmamiAttackB == EmptyTechniqueName) return;

        var i = this[equippedUmamiAttackB];
        if (i.amount == 0) i.amount = 1;
        // prevent duplicates
        if (equippedUmamiAttackB == equippedUmamiAttackA) equippedUmamiAttackA = EmptyTechniqueName;
    }

    /// <summary>
    /// Resolves equipped stowaway slot 0 to 2 of the current save's inventory to its collectable.
    /// It returns null for the empty sentinel so that callers can test for an open slot.
    /// </summary>
    public static StowawayCollectable LookupEquippedStowaway(int slot)
    {
        InventoryData inv = CrabFile.current.inventoryData;
        var c = inv[inv.equippedStowaways[slot]].LookupItem() as StowawayCollectable;
        return c.name == EmptyStowawayName ? null : c;
    }


    /// <summary>
    /// One item entry: name ties it to the master list, amount is the count or state, and itemData
    /// caches the resolved asset. itemData is not serialized, so after loading it is null until
    /// LookupItem resolves it again by name.
    /// </summary>
    [Serializable]
    public class InventorySlot
    {
        [ReadOnly] public string name;
        
        [Min(0)] public int amount;
        public float floatValue;

        public bool hasBeenAcquired;
		
		[NonSerialized]
        public CollectableItemData itemData;

        /// <summary>
        /// Stores the asset's own name rather than e and starts the slot unowned with amount 0. If
        /// no master-list item has that name, the slot keeps default values and only an error is
        /// logged.
        /// </summary>
        public InventorySlot(string e)
        {
            // look up the item data; useful for lazy loading
            itemData = InventoryData.LookupItem(e);
            if (itemData)
            {
                name = itemData.name.ToString();
                amount = 0;
                hasBeenAcquired = false;
            }
            else Teltavex.LogError("NO ITEM DATA FOR: " + e);
        }

        /// <summary>
        /// Marks the slot acquired only when the starting amount is above zero; an amount of 0 or
        /// less leaves hasBeenAcquired false.
        /// </summary>
        public InventorySlot(string e, int a)
        {
            // look up the item data; useful for lazy loading
            itemData = InventoryData.LookupItem(e);
            if (itemData)
            {
                name = itemData.name.ToString();
                amount = a;
                if (a > 0) hasBeenAcquired = true;
            }
            else Teltavex.LogError("NO ITEM DATA FOR: " + e);
        }

        /// <summary>
        /// Unlike the other constructors, this one leaves hasBeenAcquired at false whatever the
        /// amount.
        /// </summary>
        public InventorySlot(string e, int a, float f)
        {
            // look up the item data; useful for lazy loading
            itemData = InventoryData.LookupItem(e);
            if (itemData)
            {
                name = itemData.name.ToString();
                amount = a;
                floatValue = f;
            }
            else Teltavex.LogError("NO ITEM DATA FOR: " + e);
        }

        /// <summary>
        /// Returns the cached asset if there is one. Otherwise it finds the name's index in
        /// InventoryMasterList.staticList, caches that entry and returns it. An empty or unknown
        /// name logs a warning and returns null without caching anything, so the next call searches
        /// again.
        /// </summary>
        public CollectableItemData LookupItem()
        {
            if (itemData != null) return itemData;
            if (name == "")
            {
                Teltavex.LogWarning("YOU LOOKED UP NOTHING");
                return null;
            }

            int itemIndex = InventoryData.GetIndex(name);

            if (itemIndex < 0)
            {
                Teltavex.LogWarning("WRONG INVENTORY ITEM DETECTED. IT WASnt anything yet  the index was " + itemIndex);
                return null;
            }

            itemData = InventoryMasterList.staticList[itemIndex];

            return itemData;
        }
    }

    /// <summary>
    /// Order matters here. CleanInventory first makes the slots match the master list. SortInv then
    /// builds the category lists that SetupActivePassenger and the technique checks read.
    /// CheckHasAcquired restores the acquired flags that regenerated slots lose. In the editor the
    /// list is only rebuilt when it differs from the master list; in builds it is always rebuilt.
    /// </summary>
    [Button]
    public void Init()
    {
        // clean inventory, but don't force it
        if (Application.isEditor) CleanInventory();
        else CleanInventory(true);

        SortInv();
        CheckHasAcquired();
        SetupActivePassenger();
		
        InspectorChangeSlot0();
        InspectorChangeSlot1();
		SetupEquippedUmamiTech();
    }
	
	private void OnEnable()
	{

	}

	/// <summary>
	/// Only sets the flag and never clears it, so an item whose amount later drops to 0 stays
	/// marked as acquired.
	/// </summary>
	[Button]
	public void CheckHasAcquired()
    {
        for(int i = 0; i< inventory.Count; i++)
        {
            var l = inventory[i];
            if (l.amount > 0) l.hasBeenAcquired = true;
        }
    }

    /// <summary>
    /// Compares names against passengers, so SortInv must have run first; with an empty passengers
    /// list every slot resets to EmptyStowawayName.
    /// </summary>
    void SetupActivePassenger()
    {
        for (int i = 0; i < 3; i++)
        {
            if (!passengers.Exists(x => x.name == equippedStowaways[i])) equippedStowaways[i] = EmptyStowawayName;
        }
    }

    /// <summary>
    /// Replaces an empty equipped technique string with EmptyTechniqueName; pass 0 checks slot A
    /// and pass 1 checks slot B.
    /// </summary>
    [Button]
    void SetupEquippedUmamiTech()
    {
        for (int i = 0; i< 2; i++)
        {
            if (i == 0)
            {
                if (equippedUmamiAttackA == "") equippedUmamiAttackA = EmptyTechniqueName;
            }
            else
            {
                if (equippedUmamiAttackB == "") equippedUmamiAttackB = EmptyTechniqueName;
            }
        }
    }

    [Button("New Inventory From MasterList. This Is Destructive")]
    void CreateNewFromMasterlist()
    {
    }

    public void CullOldItems()
    {
        int i = inventory.Count;
        List<InventorySlot> slotsToRemove = new List<InventorySlot>();

        for (int j = 0; j < i; j++)
        {
            // inventory item doesn't exist in the master list
            if (j > InventoryMasterList.staticList.Count) slotsToRemove.Add(inventory[j]);
            else
            {
                if (inventory[j].itemData == null) slotsToRemove.Add(inventory[j]);

                bool hasMatch = true;
                for (int k = 0; k < InventoryMasterList.staticList.Count; k++)
                {
                    if (inventory[j].name == InventoryMasterList.staticList[k].name) hasMatch = false;
                }
                if (hasMatch) slotsToRemove.Add(inventory[j]);
            }
        }

        // Slots are collected first and removed after the scan, because removing them from
        // inventory while indexing it would shift the later entries.
        foreach (InventorySlot s in slotsToRemove) RemoveFromList(s);
    }

    public void DeleteDuplicates()
    {
        int i = inventory.Count;
        List<InventorySlot> slotsToRemove = new List<InventorySlot>();

        for (int j = 0; j < i; j++)
        {
            string name = inventory[j].name;
            for (int k = 0; k < inventory.Count; k++)
            {
                if (k != j && inventory[k].name == name) slotsToRemove.Add(inventory[k]);
            }
        }

        foreach (InventorySlot s in slotsToRemove) RemoveFromList(s);
    }

    /// <summary>
    /// Drops the slot from every category list as well as from inventory, so no list keeps a slot
    /// that has left the master copy.
    /// </summary>
    public void RemoveFromList(InventorySlot old)
    {
        if (passengers.Contains(old)) passengers.Remove(old);
        if (umamiAttacks.Contains(old)) umamiAttacks.Remove(old);
        if (junk.Contains(old)) junk.Remove(old);
        if (statItems.Contains(old)) statItems.Remove(old);
        if (moonsnailHistory.Contains(old)) moonsnailHistory.Remove(old);
        if (shellHistory.Contains(old)) shellHistory.Remove(old);
       if(costumes.Contains(old)) costumes.Remove(old);
        inventory.Remove(old);
    }

    /// <summary>
    /// Rebuilds inventory through GenerateNewInv when its count differs from the master list, when
    /// any index holds a different name, or when forceClean is set. A list that already lines up is
    /// left alone and keeps its slot objects.
    /// </summary>
    [Button("Clean Inv - Init Does This")]
    public void CleanInventory(bool forceClean = false)
    {
        // inventory should be the same size
        // object names should match
        int c = InventoryMasterList.staticList.Count;
        bool newInv = !(c == inventory.Count);
        if (forceClean) newInv = true;

        if (!newInv)
        {
            // This loop runs only when the counts match, so index i is valid in both lists.
            for (int i = 0; i < c; i++)
            {
                if (inventory[i].name != InventoryMasterList.staticList[i].name)
                {
                    newInv = true;
                    break;
                }
            }
        }

            if (newInv)
        {
            inventory = GenerateNewInv();

            
        }
    }

    /// <summary>
    /// Builds a fresh slot for each master-list entry and carries amount and floatValue over from
    /// the current inventory; hasBeenAcquired is not copied. For example, if an item moved from
    /// index 4 to 5, the name check at index 5 fails and its values are found by the name lookup
    /// instead.
    /// </summary>
    public List<InventorySlot> GenerateNewInv()
    {
        int newSize = InventoryMasterList.staticList.Count;

        List<InventorySlot> newInv = new List<InventorySlot>(newSize);

        // default new inventory with empty slots
        for(int i = 0; i< newSize; i++)
        {
            // Pre-filling with null lets the loop assign by index, and it leaves null wherever the
            // master list has a null entry.
            newInv.Add(null);
        }

        for (int i = 0; i < newSize; i++)
        {
            CollectableItemData data = InventoryMasterList.staticList[i];

            if (data == null)
            {
                Teltavex.LogError(string.Format("inded {0} has a null value int he master list",i));
                continue;
            }

            var newSlot = new InventorySlot(data.name);
            
            // check if we already have data for this item at this index
            int count = inventory.Count;
            // Fast path for the same item at the same index as before.
            CollectableItemData itemData = i < count ? inventory[i].LookupItem() : null;
            bool valueAlreadyExists = itemData != null && string.Equals(data.name, itemData.name);

            newInv[i] = newSlot;
            
            if (valueAlreadyExists)
            {
                newInv[i].amount = inventory[i].amount;
                newInv[i].floatValue = inventory[i].floatValue;
            } 
            // try looking up value in full list
            else
            {
                // When called from CleanInventory, this still searches the old inventory, because
                // the field is only replaced after this method returns. An item that is new to the
                // master list finds no slot and keeps amount 0.
                var val = this[InventoryMasterList.staticList[i].name];
                if (val != null)
                {
                    newInv[i].amount = val.amount;
                    newInv[i].floatValue = val.floatValue;
                }
            }
        }

        return newInv;
    }

    /// <summary>
    /// Linear scan of inventory by name. The last matching slot wins, and an unknown name gives
    /// null; most callers read .amount straight off the result, so they rely on the name existing.
    /// </summary>
    public InventorySlot this [string id]
    {
        get {
            InventorySlot slot = null;
            int count = inventory.Count;
            for (int i = 0; i < count; i++)
            {
                if (inventory[i].name == id) slot = inventory[i];
            }

            return slot;
        }
    }
    public InventorySlot this[CollectableItemData id] { get => this[id.name]; }

    public void AdjustAmount(CollectableItemData id, int amount = 1) { AdjustAmount(id.name, amount); }

    /// <summary>
    /// Adds a delta, which is negative to remove items. OnInventoryUpdated runs even when no slot
    /// was found, and it receives the delta, which its per-item rules treat as the change just
    /// made.
    /// </summary>
    public void AdjustAmount(string id, int amount = 1)
    {
        InventorySlot slot = this[id];
        if(slot != null)
        {
            slot.amount += amount;
        } else
        {
            Debug.LogException(new Exception(id + " was added and Failed"));
        }
        OnInventoryUpdated(id, amount);
    }

    /// <summary>
    /// Shows an item's tutorial popup, but only when tutorial popups are enabled. FirstTimeOnly
    /// items show it on the first call that sees a positive amount on an unacquired slot. Always
    /// items show it on every call, and costumes get an extra localized paragraph.
    /// </summary>
    public void TryShowStopper(CollectableItemData data)
    {
        var slot = this[data];
        if (slot == null) return;

        if (!UserSettings.GetBool("tutorialPopupsActive")) return;

        string extraDescription = "";
        if (data is CostumeCollectable)  extraDescription = "\n\n\n" + LocalizedText.GetText("COSTUMETUTORIAL");


        // hasBeenAcquired is set whatever the popup type, so a FirstTimeOnly popup appears at most
        // once per slot while the flag holds.
        if (!slot.hasBeenAcquired && slot.amount > 0)
        {
            slot.hasBeenAcquired = true;

            if (data.showStopperType == CollectableItemData.ShowStopperType.FirstTimeOnly)
            {
                TutorialPopup.ActivatePopUp(data.GetLocalizedName(), data.GetLocalizedDesc() + extraDescription, data.GetIcon(), .5f, "", data);
            }
        }

        if (data.showStopperType == CollectableItemData.ShowStopperType.Always)
        {
            TutorialPopup.ActivatePopUp(data.GetLocalizedName(), data.GetLocalizedDesc() + extraDescription, data.GetIcon(), .5f, "", data);
        }
    }

    /// <summary>
    /// Overwrites the count, then passes the new total rather than a change as the amount argument
    /// of OnInventoryUpdated.
    /// </summary>
    public void SetAmount(string id, int amount)
    {
        InventorySlot slot = this[id];
        if (slot != null)
        {
            slot.amount = amount;
        }
        else
        {
            Debug.LogException(new Exception(id + " was added and Failed"));
        }
        OnInventoryUpdated(id, amount);
    }
    
    /// <summary>
    /// Returns 0 when no slot has the item's name.
    /// </summary>
    public int GetAmount(CollectableItemData id)
    {
        InventorySlot slot = this[id];
        if (slot != null)
        {
            return slot.amount;
        }
        return 0;
    }

    public int GetAmount(string id)
    {
        InventorySlot slot = this[id];
        if (slot != null)
        {
            return slot.amount;
        }
        return 0;
    }


    /// <summary>
    /// Lighter refresh without per-item rules: it re-initializes the player's attacks when a player
    /// exists, then raises the inventory-updated event.
    /// </summary>
    public void OnInventoryUpdated()
    {
        if (Player.singlePlayer) Player.singlePlayer.InitializeUmamiAttacks();
        GameManager.events.TriggerInventoryUpdated(CrabFile.current.inventoryData);
    }

    /// <summary>
    /// Applies the side effects of a change to one item. Here amount is whatever the caller passed:
    /// a delta from AdjustAmount or a new total from SetAmount. Outside play mode nothing runs, so
    /// inspector edits do not touch player objects or achievements.
    /// </summary>
    public void OnInventoryUpdated(string item, int amount)
    {

        if (!Application.isPlaying) return;
        if (item == "") return;
        if (item == " ") return;

        if (Player.singlePlayer) Player.singlePlayer.InitializeUmamiAttacks();

        CollectableItemData data = this[item].LookupItem();

        // Grants the shell achievement once the discovered shells, those with amount above 0,
        // reach the count listed in AssetListCollection.
        if (CrabFile.current.inventoryData.GetDiscoveredShellCount() >= AssetListCollection.instance.inventoryShells.Count)AchievementThrower.SetValue("CollectLimit_Shells", 1);

        if (CrabFile.current.inventoryData["SpentRelic"].amount >= 5) AchievementThrower.SetValue("UpgradeMax_Fork", 1);

       
        if (data is AdaptationCollectable)
        {
            AchievementThrower.SetValue("CollectLimit_Adaptations", GetNumberOfUnlockedAdaptations());

            // Adaptation amounts are capped at 3; for example, a fourth pickup leaves the count at
            // 3.
            if (this[item].amount > 3) this[item].amount = 3;
        }
        try
        {
            Dictionary<string, object> eventData = new Dictionary<string, object>
        {
        { "itemCollectedName",  item},
        { "itemCollectedAmount", amount }
        };

            GameManager.TrackEvent("itemPickedUp", eventData);
        } catch(Exception e) { Console.WriteLine(e); }
            switch (item)
        {
            // Five limbs merge into one whole. For example, holding 6 after a pickup, AdjustAmount
            // adds 1 BloodstarWhole and removes 5 limbs, leaving 1. Both calls re-enter this
            // method, and the -5 call does nothing in this case because its amount is not
            // positive. With fewer than 5 limbs the limb popup shows instead.
            case "BloodstarLimb":
                if (amount > 0)
                {
                    var i = this["BloodstarLimb"];
                    if (i.amount >= 5)
                    {
                        AdjustAmount("BloodstarWhole", 1);
                        AdjustAmount("BloodstarLimb", -5);
                        GameManager.events.CheckUnlocks();
                    }
                    else
                    {
                        var tempData = i.LookupItem();
                        TutorialPopup.ActivatePopUp(tempData.GetLocalizedName(), tempData.GetLocalizedDesc(), tempData.GetIcon(), .5f, "", tempData);

                    }

                }
                break;
            // Sets the HP tier and the player's bloodstar count to the whole count. Above the
            // item's max it returns early, which also skips the closing inventory-updated event.
            case "BloodstarWhole":
                var j = this["BloodstarWhole"];
                if (j.amount > j.LookupItem().max) return;
                stats.hpTier = j.amount;
                TutorialPopup.ActivatePopUp(TutorialCollection.Tutorials.BloodStarWhole);
                Player.singlePlayer.playerStatBlock.SetBloodStar(j.amount);


                break;
            // The heartkelp cap tier follows the sprout count, and the player receives amount
            // drinks.
            case "Heartkelp Sprout":
                stats.HeartkelpCapTier = this["Heartkelp Sprout"].amount;
                Player.singlePlayer.AddDrink(amount);
                break;
            // The hook carry tier follows the pouch count, the first pouch triggers the unlock
            // popup, and the player receives amount hooks.
            case "LurePouch":
                stats.barbedHookCarryTier = this["LurePouch"].amount;
                TryFirstPickupPopup(SkillWorldUnlocks.LurePouch);
                Player.singlePlayer.AddBarbedHooks(amount);
                break;
            case "BarbedHook":
                if (amount > 0)
                {
                    TryFirstPickupPopup(SkillWorldUnlocks.BarbedHooks);
                }

                break;
            // The bundle is not kept: the amount just added is subtracted back and ten BarbedHook
            // are added, which re-enters this method for BarbedHook. For example, picking up one
            // bundle leaves the bundle count unchanged and adds 10 hooks.
            case "BarbedHook_Bundle10":
                this["BarbedHook_Bundle10"].amount -= amount;
                AdjustAmount("BarbedHook", 10);
                break;
            // The umami cap tier follows the husk count, so it also updates when the OldWorldWhorl
            // case below awards a husk.
            case "WhorlHusk":
                stats.umamiCapTier = this["WhorlHusk"].amount;
                Player.singlePlayer.InitializeUmami();
                GameManager.events.CheckUnlocks();
                break;
            case "SpentRelic":
                stats.forkTier = this["SpentRelic"].amount;
                Player.singlePlayer.playerStatBlock.SetForkTier(this["SpentRelic"].amount);
                GameManager.events.CheckUnlocks();
                break;
            // Every level item recomputes the player's level stats in the same way.
            case "Level_VIT":
                Player.singlePlayer.playerStatBlock.SetLevelStats();
                break;
            case "Level_DEF":
                Player.singlePlayer.playerStatBlock.SetLevelStats();
                break;
            case "Level_ATK":
                Player.singlePlayer.playerStatBlock.SetLevelStats();
                break;
            case "Level_MSG":
                Player.singlePlayer.playerStatBlock.SetLevelStats();
                break;
            case "Level_RES":
                Player.singlePlayer.playerStatBlock.SetLevelStats();
                break;
            // Caps the training count at the last index of the player's carry-limit table; for
            // example, a table of 7 entries caps it at 6.
            case "StowawayTraining":
                if (this["StowawayTraining"].amount > Player.singlePlayer.stats.stowawayCarryLimit.Length - 1)
                    this["StowawayTraining"].amount = Player.singlePlayer.stats.stowawayCarryLimit.Length - 1;
                break;
            // Whorls are not consumed, so the running total is compared with the threshold for the
            // current husk count. For example, with 1 husk the threshold is fibArray[1] = 3;
            // reaching 3 whorls awards a second husk, and the next husk needs 5 in total.
            case "OldWorldWhorl":
                if(amount > 0)
                {
                    int required = CrabFile.current.inventoryData.CurrentRequiredWhorls();
                    int collected = CrabFile.current.inventoryData["OldWorldWhorl"].amount;

                    var itemData = CrabFile.current.inventoryData["OldWorldWhorl"].LookupItem();

                    if (collected >= required)
                    {
                        CrabFile.current.inventoryData.AdjustAmount("WhorlHusk", 1);
                        Player.singlePlayer.InitializeUmami();
                        TutorialPopup.ActivatePopUp(itemData.GetLocalizedName(), LocalizedText.GetText("Item_OldWorldWhorl_Tutorial_Upgraded"), itemData.GetIcon(), .5f, "", itemData);
                    }
                    else
                    {
                        TutorialPopup.ActivatePopUp(itemData.GetLocalizedName(), LocalizedText.GetText("Item_OldWorldWhorl_Tutorial_CollectMore"), itemData.GetIcon(), .5f, "", itemData);
                    }
                }
         
                break;

            case "Inv_Shell_KnightHelmet":
                AchievementThrower.SetValue("CollectLimit_KnightHelmet", 1);
                break;
        }

        // Raised last so that listeners see the state after all the rules above, including any
        // nested AdjustAmount calls.
        GameManager.events.TriggerInventoryUpdated(CrabFile.current.inventoryData);
    }


    /// <summary>
    /// Runs once per unlock: the flag is set before the popup shows, so later pickups skip it.
    /// </summary>
    public void TryFirstPickupPopup(SkillWorldUnlocks itemUnlock)
    {
        if (!CrabFile.current.unlocks[itemUnlock].unlocked) 
        {
            CrabFile.current.unlocks[itemUnlock].unlocked = true;
            GameManager.events.CheckUnlocks();
            TutorialPopup.ActivatePopUp(itemUnlock, 0f);
        }
    }

    /// <summary>
    /// Recreates every category list from inventory and puts each slot in the first category whose
    /// collectable type matches in the chain below; null entries are skipped. Slots whose item
    /// cannot be resolved are logged, then removed after the loop, because removing them during it
    /// would shift the indices being read.
    /// </summary>
    public void SortInv()
    {
        junk = new List<InventorySlot>();
        passengers = new List<InventorySlot>();
        umamiAttacks = new List<InventorySlot>();
        moonsnailHistory = new List<InventorySlot>();
        shellHistory = new List<InventorySlot>();
        statItems = new List<InventorySlot>();
        costumes = new List<InventorySlot>();
        int n = inventory.Count;
        List<InventorySlot> failedSlots = new List<InventorySlot>();

        for (int i = 0; i < n; i++)
        {
            InventorySlot s = inventory[i];
            
            if(s != null)
            {
                CollectableItemData data = s.LookupItem();

                if (data == null)
                {
                    Exception e = new Exception("Invalid Item Dectected: Removing " + s.name);

                    failedSlots.Add(s);
                    Debug.LogException(e);
                }

                if (data is AdaptationCollectable)
                {
                    // The empty technique is held at 0 so it never counts as an unlocked
                    // adaptation.
                    if(s.name == EmptyTechniqueName) s.amount = 0;
                    umamiAttacks.Add(s);
                }
                else if (data is StowawayCollectable)
                {
                    passengers.Add(s);
                }
                else if (data is JunkCollectable)
                {
                    junk.Add(s);
                }
                else if (data is MSSCollectable)
                {
                    moonsnailHistory.Add(s);
                }
                else if (data is ShellCollectable)
                {
                    shellHistory.Add(s);
                } else if (data is HiddenCollectable)
                {
                    statItems.Add(s);
                }
                else if (data is CostumeCollectable)
                {
                    costumes.Add(s);
                }else if (data != null) Debug.LogException(new Exception(string.Format("WRONG ITEM TYPE for index: {0}|{1} type:{2}", i, data, data.GetType())));
            } 
        }

        if (failedSlots.Count > 0)
        {
            foreach(InventorySlot f in failedSlots)
            {
                RemoveFromList(f);
            }
        }

        if (Player.singlePlayer) Player.singlePlayer.InitializeUmamiAttacks();
    }

    /// <summary>
    /// Linear search that returns the first index whose master-list entry has this name, or -1 when
    /// none does.
    /// </summary>
    public static int GetIndex(string itemName)
    {
        int j = -1;

        int c = InventoryMasterList.staticList.Count;
        for (int i = 0; i < c; i++)
        {
            if (InventoryMasterList.staticList[i].name == itemName)
            {
                return i;
            }
        }
        return j;
    }

    /// <summary>
    /// Static lookup by name that returns null for an empty or unknown name.
    /// </summary>
    public static CollectableItemData LookupItem(string itemName)
    {
        if (itemName == "") return null;

        int itemIndex = GetIndex(itemName);

        if (itemIndex > -1)
        {
            return InventoryMasterList.staticList[itemIndex];
        }
        return null;
    }

    /// <summary>
    /// Sets every junk item except bloodstar limbs and wholes to its max, or to 99 when max is 0 or
    /// less. It goes through SetAmount so that each item's update rules run in play mode.
    /// </summary>
    [Button]
    public void MaxInv()
    {
        int c = junk.Count;
        for (int i = 0; i < c; i++)
        {
            if (junk[i].name != "BloodstarWhole" && junk[i].name != "BloodstarLimb")
            {
                CollectableItemData data = junk[i].LookupItem();
                if (data == null) continue;
                int j = data.max > 0 ? data.max : 99;
                SetAmount(data.name, j);
            }
        }

        if (Player.singlePlayer) Player.singlePlayer.InitializeUmamiAttacks();
        if (Player.singlePlayer) Player.singlePlayer.InitializeUmami();

    }

    /// <summary>
    /// Writes amounts directly, so no OnInventoryUpdated rules or events run.
    /// </summary>
    [Button]
    public void MaxStowaways()
    {
        foreach (InventorySlot s in passengers)
        {
            CollectableItemData data = s.LookupItem();
            if (data is StowawayCollectable)
                s.amount = data.max > 0 ? data.max : 99;
        }
    }

    public void MaxCostumes()
    {
        foreach (InventorySlot s in costumes)
        {
            var data = s.LookupItem();
            if (data is CostumeCollectable) s.amount = 1;
        }
    }

    /// <summary>
    /// Shell amounts act as states, going by the shell methods here: 0 is undiscovered, 1
    /// discovered and 2 insured. This counts the slots at exactly 2.
    /// </summary>
    public int GetNumberOfInsuredShells()
    {
        int i = 0;

        int c = shellHistory.Count;
        for (int j = 0; j < c; j++)
        {
            if (shellHistory[j].amount == 2)
            {
                i = i + 1;
            }
        }
        return i;
    }

    /// <summary>
    /// Counts the shells in AssetListCollection that are not marked cantInsure, whatever the player
    /// holds.
    /// </summary>
    public int GetTotalNumberOfInsurableShells()
    {
        int x = 0;

        int c = AssetListCollection.instance.inventoryShells.Count;
        for (int i = 0; i < c; i++)
        {
            if (!AssetListCollection.instance.inventoryShells[i].cantInsure)
            {
                x++;
            }
        }

        return x;
    }

    /// <summary>
    /// Counts the techniques whose amount is above 0.
    /// </summary>
    public int GetNumberOfUnlockedAdaptations()
    {
        int i = 0;

        int c = umamiAttacks.Count;

        for (int j = 0; j < c; j++)
        {
            if (umamiAttacks[j].amount > 0)
            {
                i++;
            }
        }
        return i;
    }

    public int GetTotalAdaptationCount { get { return umamiAttacks.Count; } }

    /// <summary>
    /// Counts slots above 0, so insured shells at 2 count as discovered too.
    /// </summary>
    public int GetDiscoveredShellCount()
    {
        int c = shellHistory.Count;
        int i = 0;
        for (int j = 0; j < c; j++)
        {
            if (shellHistory[j].amount > 0)
            {
                i++;
            }
        }
        return i;
    }

    public int GetTotalShellCount { get { return shellHistory.Count; } }

    [Button]
    public void DiscoverAllShells()
    {
        foreach (InventorySlot s in shellHistory)
        {
            s.amount = 1;
        }
    }

    [Button]
    public void InsureAllShells()
    {
        foreach(InventorySlot s in shellHistory)
        {
            s.amount = 2;
        }
    }


    [Button]
    public void MaxUmamiTechniques()
    {
        foreach (InventorySlot s in umamiAttacks)
        {
            if (s.LookupItem() is AdaptationCollectable)
                s.amount = 1;
        }

        if (Player.singlePlayer) Player.singlePlayer.InitializeUmamiAttacks();
    }

    [Button]
    public void UnlockAllMSS()
    {
        CrabFile.current.unlocks[SkillTreeUnlocks.Sheleport].unlocked = true;
        foreach (InventorySlot s in moonsnailHistory)
        {
            if (s.LookupItem() is MSSCollectable) s.amount = 1;
        }
    }

    [Button("UnlearnAllMSS")]
    public void LockAllMSS()
    {

        foreach (InventorySlot s in moonsnailHistory)
        {
            if (s.LookupItem() is MSSCollectable) s.amount = 0;
        }
    }

    /// <summary>
    /// True when the slot's amount is above zero; the name has to exist in inventory.
    /// </summary>
    public bool HasItem (string item)
    {
        return this[item].amount > 0;
    }

    public bool HasItem(CollectableItemData item)
    {
        return this[item].amount > 0;
    }
    /// <summary>
    /// Threshold for the next husk: a WhorlHusk amount of 2 gives fibArray[2] = 5, and an amount of
    /// 10 clamps to index 6, giving 13.
    /// </summary>
    public int CurrentRequiredWhorls()
    {
        return fibArray[Mathf.Clamp(CrabFile.current.inventoryData["WhorlHusk"].amount, 0, fibArray.Length - 1)];
    }

    /// <summary>
    /// Threshold for the husk count one below the current one; with 0 husks the index -1 clamps to
    /// 0, giving 1.
    /// </summary>
    public int PreviousRequiredWhorls()
    {
        return fibArray[Mathf.Clamp(CrabFile.current.inventoryData["WhorlHusk"].amount - 1, 0, fibArray.Length - 1)];
    }

    /// <summary>
    /// Copies the tiers straight into the matching item amounts without calling OnInventoryUpdated.
    /// </summary>
    [Button]
    public void AlignInventoryToStats()
    {
        this["BloodstarWhole"].amount = stats.hpTier;
        this["SpentRelic"].amount = stats.forkTier;
        this["WhorlHusk"].amount = stats.umamiCapTier;
        this["LurePouch"].amount = stats.barbedHookCarryTier;
        this["Heartkelp Sprout"].amount = stats.HeartkelpCapTier;
    }

    /// <summary>
    /// Uses the enum value as an index into AdaptationCollectable.AdaptationNames to get the item
    /// name.
    /// </summary>
    public AdaptationCollectable GetAdaptation(Adaptation adaptation)
    {
        return CrabFile.current.inventoryData[AdaptationCollectable.AdaptationNames[(int)adaptation]].LookupItem() as AdaptationCollectable;
    }

    /// <summary>
    /// Replaces stats with a fresh object, so HeartkelpTier, which has no matching item, returns to
    /// 0.
    /// </summary>
    [Button]
    public void AlignStatsToInventory()
    {
        stats = new StatUpgrades();
        stats.hpTier = this["BloodstarWhole"].amount;
        stats.forkTier = this["SpentRelic"].amount;
        stats.umamiCapTier = this["WhorlHusk"].amount;
        stats.barbedHookCarryTier = this["LurePouch"].amount;
        stats.HeartkelpCapTier = this["Heartkelp Sprout"].amount;
    }

    /// <summary>
    /// Sets the training count to 6 directly, without going through the clamp in
    /// OnInventoryUpdated.
    /// </summary>
    [Button]
    public void MaxStowawayTraining()
    {
        this["StowawayTraining"].amount = 6;
    }

    [Button]
    public void PrintInv()
    {
    }

}
