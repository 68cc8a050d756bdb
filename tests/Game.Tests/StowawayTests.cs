/*
 * Checks inventory-driven features on a built player rig: turning bloodstar limbs into a whole,
 * collecting currency, equipping a stowaway and cycling costumes. Each test changes
 * CrabFile.current's inventory or places objects in the scene. Most tests then advance the engine
 * loop a fixed number of 0.02 s frames before asserting on the inventory and what the game
 * spawned.
 */
using UnityEngine;
using Xunit;

public class StowawayTests : GameTest
{
    [Fact]
    public void FiveBloodstarLimbsBecomeAWholeBloodstar()
    {
        PlayerRig.Build();
        var whole = GlobalSettings.settings.tutorialCollection.GetPopup(TutorialCollection.Tutorials.BloodStarWhole);
        var inventory = CrabFile.current.inventoryData;
        // Counted before the limbs arrive, so the check holds whatever wholes the starter file
        // already has.
        int wholes = inventory.GetAmount("BloodstarWhole");

        for (int i = 0; i < 5; i++) inventory.AdjustAmount("BloodstarLimb", 1);
        // 40 frames at 0.02 s is 0.8 s of game time for the five limbs to be traded for one whole
        // and for its tutorial popup to appear.
        EngineLoop.Frames(40, 0.02f);

        Assert.Equal(wholes + 1, inventory.GetAmount("BloodstarWhole"));
        Assert.Equal(0, inventory.GetAmount("BloodstarLimb"));
        Assert.Contains(Object.FindObjectsOfType<TutorialPopup>(), p => p.data == whole);
        Assert.Empty(PlayerRig.exceptions);
    }

    [Fact]
    public void ClipsFlyToThePlayerAndGoToTheWallet()
    {
        var player = PlayerRig.Build();
        var wallet = CrabFile.current.inventoryData.wallet;
        int before = wallet.clips;
        var go = new GameObject("Clips");
        // Six units ahead of the player along z, so the pickup has to travel to the player; 100
        // frames (2 s) cover that flight.
        go.transform.position = player.transform.position + new Vector3(0, 0, 6);
        var clips = go.AddComponent<CurrencyCollectable>();
        clips.currencyType = InventoryData.CURRENCY.Clips;
        clips.amount = 25;

        EngineLoop.Frames(100, 0.02f);

        // Unity's overloaded == is true for a destroyed component, so this passes once the pickup
        // has been consumed.
        Assert.True(clips == null);
        Assert.Equal(before + 25, wallet.clips);
    }

    [Fact]
    public void EquippedStowawayGivesThePlayerItsMod()
    {
        var player = PlayerRig.Build();
        player.stats.stowawayCarryLimit = new[] { 3 };
        var inventory = CrabFile.current.inventoryData;
        var seahorse = Resources.Load<StowawayCollectable>("Data/Inventory/InventoryDatas/Stowaway_Seahorse");
        inventory.AdjustAmount(seahorse, 1);
        EngineLoop.Frames(5, 0.02f);

        // Equipping takes the seahorse out of the counted inventory and records it in
        // equippedStowaways slot 0 by its asset name, which the assertions check.
        PassengerManager.instance.EquipPassenger(seahorse, 0);
        EngineLoop.Frames(5, 0.02f);

        Assert.Equal(0.2f, PassengerManager.GetStowawayModValue(StowawayModType.AttackSpeed), 3);
        Assert.Equal(0, inventory.GetAmount(seahorse));
        Assert.Equal("Stowaway_Seahorse", inventory.equippedStowaways[0]);
        Assert.Empty(PlayerRig.exceptions);
    }

    [Fact]
    public void CyclingToTheForsburnCostumeWearsItAndBrightensKrilsLight()
    {
        var player = PlayerRig.Build();
        var inventory = CrabFile.current.inventoryData;
        inventory.SetAmount("Inv_Costume_Default", 1);
        inventory.AdjustAmount("Inv_Costume_Forsburn", 1);
        var costumes = player.view.costumehelper;
        // The light is added by hand so CycleCostume has a krilLight to set; with Default owned
        // and Forsburn added, one cycle is expected to land on Forsburn.
        costumes.krilLight = InLevel.Part(costumes.gameObject, "KrilLight").AddComponent<Light>();

        costumes.CycleCostume();

        Assert.Equal("Inv_Costume_Forsburn", inventory.equippedCostume);
        Assert.Equal("Costume_Forsburn", costumes.GetCurrentCostume().name);
        Assert.Equal(costumes.forsburnIntensity, costumes.krilLight.intensity);
    }
}
