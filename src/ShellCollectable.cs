/*
 * Describes a shell inventory item: its insurance price, its matching Shell prefab and icon, and
 * inspector buttons that equip it or change its insured state. The insured state is kept as the
 * item's amount in the current CrabFile's inventory, 1 when owned and 2 when insured.
 */
using UnityEngine;
using NaughtyAttributes;
using PelbeLia;

[CreateAssetMenu(fileName = "NewInventoryShell", menuName = "Data/Inventory/ShellData", order = 0)]
public class ShellCollectable : CollectableItemData 
{

    // InsuranceRarity For now is just a enum index. Used to index into the AssetListCollection.InsuranceTiers
    public enum InsuranceRarity
    {
        Dogwater,
        Common,
        Uncommon,
        Rare,
        UltraRare,
        SecretRare
    }

    public bool cantInsure;
    public InsuranceRarity insuranceRarity;
    public int overrideInsuranceCost;

    /// <summary>
    /// A positive override wins. Otherwise the rarity's enum position indexes
    /// AssetListCollection.InsuranceTiers; for example, Rare (3) reads the fourth tier.
    /// </summary>
    public int GetInsureanceCost()
    {
        if (overrideInsuranceCost > 0)
        {
            return overrideInsuranceCost;
        }

        return AssetListCollection.InsuranceTiers[(int)insuranceRarity];
    }

    private Sprite generatedIcon;

    /// <summary>
    /// Matches each prefab's stats.displayName against GetNameIndex(), so the two strings must be
    /// identical. A miss is reported and null is returned.
    /// </summary>
    public Shell GetShellPrefab()
    {
        Shell shell = GameManager.instance.assetCollection.shells.Find(x => x.stats.displayName == GetNameIndex());

        if (shell == null)
        {
            Teltavex.LogError(GetNameIndex() + " Cannot Find a Shell Prefab in the AssetCollection");
        }

        return shell;
    }



    [Button]
    public Shell Equip()
    {
        Player.singlePlayer.SpawnShell(GetShellPrefab());
        return Player.singlePlayer.equippedShell;
    }

    [Button]
    public void SetStartAndEquip()
    {
        SetAsStartingShell();
        Equip();
    }

    [Button]
    public void SetAsStartingShell()
    {
        CrabFile.current.inventoryData.startingShell = CrabFile.current.inventoryData[this];
    }

    /// <summary>
    /// The Insurance_Started achievement value is set only when this is not a purchase, the shell
    /// is not Inv_Shell_Gun, and its amount is still 1, meaning before this call marks it insured.
    /// </summary>
    [Button]
    public void InsureShell(bool fromBuyShell)
    {
        InventoryData.InventorySlot shellInfo = CrabFile.current.inventoryData[this];

        if (!fromBuyShell)
        {
            if (name != "Inv_Shell_Gun")
            {
                if (shellInfo.amount == 1)
                {
                    AchievementThrower.SetValue("Insurance_Started", 1);
                }
            }
        }

        CrabFile.current.inventoryData[this].amount = 2;

        CrabFile.current.inventoryData.GetNumberOfInsuredShells();
        CrabFile.current.inventoryData.GetTotalNumberOfInsurableShells();
    }

    public void UninsureShell()
    {
        CrabFile.current.inventoryData[this].amount = 1;
    }

    /// <summary>
    /// Without a generated icon, this loads ShellIcons/&lt;name index&gt; from Resources on every
    /// call.
    /// </summary>
    public override Sprite GetIcon()
    {
        if (!generatedIcon)
        {
            return Resources.Load<Sprite>("ShellIcons/" + GetNameIndex());
        }
        return generatedIcon;
    }
}
