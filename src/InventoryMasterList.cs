/*
 * Keeps one asset-backed list of every CollectableItemData found in the Resources inventory data
 * folder. The static staticList getter loads the master asset from Resources on first use and
 * fills its list. OnEnable also takes over the shared instance and refills it when nothing is
 * loaded yet. PopulateList works on the static instance, so instance must be set before it runs.
 */
using UnityEngine;
using System.Collections.Generic;
using NaughtyAttributes;

[CreateAssetMenu(menuName = "Game Data/Inventory/InventoryMasterList")]
public class InventoryMasterList : ScriptableObject
{
    /// <summary>
    /// PopulateList clears and rebuilds this list from Resources, so entries set by hand in the
    /// asset do not survive a rebuild.
    /// </summary>
    public List<CollectableItemData> _inventoryList = new List<CollectableItemData>();

    public static InventoryMasterList instance;

    static string dataFolder = "Data/Inventory/InventoryDatas";
    static string inventoryFolder = "Data/Inventory";

    public static List<CollectableItemData> staticList
    {
        get 
        { 
            if (instance == null)
            {
                instance = LoadMaster();
                PopulateList();
            }
            if (instance._inventoryList == null)
            {
                PopulateList();
            }
            return instance._inventoryList;
        }
    }
    public void OnEnable()
    {
        // When instance is null, the check stops there and this asset claims it. Otherwise
        // staticList may itself fill the current list, and this asset takes over only if that list
        // still comes out empty.
        if (instance == null || staticList == null || staticList.Count <= 0)
        {
            instance = this;
            PopulateList();
        }
    }
    public void OnDisable()
    {
        
    }

    [Button]
    public void TestStaticMasterlist()
    {
        
    }

    public static InventoryMasterList LoadMaster()
    {
        return Resources.Load<InventoryMasterList>(inventoryFolder + "/InventoryMasterList");
    }
    [Button]
    public static void PopulateList()
    {
        // Clearing first means a rebuild never keeps stale entries. The Contains check only skips
        // duplicates within one LoadAll result.
        instance._inventoryList.Clear();
        CollectableItemData[] loadAll = Resources.LoadAll<CollectableItemData>(dataFolder + "/");
        int loadLength = loadAll.Length;
        for (int i = 0; i < loadLength; i++)
        {
            if (!instance._inventoryList.Contains(loadAll[i]))
            {
                instance._inventoryList.Add(loadAll[i]);
            }
        }
    }

}
