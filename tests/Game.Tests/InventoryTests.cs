/*
 * Tests of inventory pickups, shop prices, show-stopper pop-ups and the sell window, against the
 * save data that a booted game holds in CrabFile.current. They pick an item up by name, pay a clip
 * price from the wallet, and check that a first-time-only item pops up only once. They also check
 * that a sell window priced in Umami crystals shows the crystal counter rather than the clip
 * counter.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InventoryTests : GameTest
{
    [Fact]
    public void PickupByNameAddsOneToTheInventory()
    {
        InLevel.Boot();
        var inventory = CrabFile.current.inventoryData;
        // Counting from the existing amount keeps the check right whatever the save already holds.
        int before = inventory.GetAmount("BarbedHook");
        var go = new GameObject("BarbedHookPickup");
        go.SetActive(false);
        go.AddComponent<Rigidbody>();
        var pickup = go.AddComponent<InventoryPickup>();
        pickup.useName = true;
        pickup.itemName = "BarbedHook";
        // The pickup is configured while inactive, so its start-up sees the name. hideNotification
        // is set so that no notice is shown on pickup.
        pickup.hideNotification = true;
        go.SetActive(true);
        EngineLoop.Frame(0.02f);

        pickup.Interact();
        EngineLoop.Frames(15, 0.02f);

        Assert.Equal(before + 1, inventory.GetAmount("BarbedHook"));
        // Unity's == null is true once the picked-up object has been destroyed during the 15
        // frames.
        Assert.True(pickup == null);
    }

    [Fact]
    public void ClipPriceWithNoItemCostIsPaidFromTheWallet()
    {
        InLevel.Boot();
        var wallet = CrabFile.current.inventoryData.wallet;
        wallet.clips = 100;
        var hook = Resources.Load<JunkCollectable>("Data/Inventory/InventoryDatas/BarbedHook");
        // Cost(0, 30) is a price of 30 clips with no item cost. From 100 clips it is affordable,
        // and TakeCost leaves 70.
        var price = new ShopItem(hook, new Cost(0, 30)).GetCost();

        Assert.True(price.playerCanAfford);
        Assert.True(price.TakeCost());

        Assert.Equal(70, wallet.clips);
    }

    [Fact]
    public void FirstTimeOnlyItemPopsUpOnItsFirstPickupOnly()
    {
        InLevel.Boot();
        // The GUIManager's mini tutorial pop-up is replaced with the test prefab so that the
        // show-stopper has a window to spawn.
        GUIManager.instance.tutorialPopupMini = InLevel.TutorialPopupPrefab();
        var inventory = CrabFile.current.inventoryData;
        var relic = Resources.Load<JunkCollectable>("Data/Inventory/InventoryDatas/StainlessRelic");
        // Resources.Load returns the shared asset, so this setting holds for every later use of it
        // in the same run.
        relic.showStopperType = CollectableItemData.ShowStopperType.FirstTimeOnly;

        inventory.AdjustAmount(relic);
        inventory.TryShowStopper(relic);
        EngineLoop.Frames(40, 0.02f);
        var shown = Object.FindObjectsOfType<TutorialPopup>();
        Assert.Single(shown);
        Assert.Same(shown[0], GUIManager.instance.windowOnTop);

        // A second pickup and show-stopper request must not add a pop-up, so the count stays at
        // one.
        inventory.AdjustAmount(relic);
        inventory.TryShowStopper(relic);
        EngineLoop.Frames(40, 0.02f);

        Assert.Single(Object.FindObjectsOfType<TutorialPopup>());
    }

    [Fact]
    public void UmamiSellWindowShowsTheCrystalCounter()
    {
        InLevel.Boot();
        var go = new GameObject("SellWindow");
        go.SetActive(false);
        var list = go.AddComponent<SellButtonList>();
        list.currencyType = InventoryData.CURRENCY.UmamiCrystals;
        list.clipCounter = InLevel.Part(go, "ClipCounter");
        list.crystalCounter = InLevel.Part(go, "CrystalCounter");
        list.menuTitle = InLevel.Label(go, "Title");
        list.thumbnail = InLevel.Part(go, "Thumbnail").AddComponent<UIThumbnailWindow>();
        list.thumbnail.displayName = InLevel.Part(list.thumbnail.gameObject, "Name").AddComponent<TextMeshProUGUI>();
        list.thumbnail.description = InLevel.Part(list.thumbnail.gameObject, "Description").AddComponent<TextMeshProUGUI>();
        list.thumbnail.icon = InLevel.Part(list.thumbnail.gameObject, "Icon").AddComponent<Image>();
        list.listTransform = InLevel.Part(go, "List").transform;
        list.listElements = new List<Selectable>();

        // Activation runs the list's start-up with every field set. The counters are read straight
        // after, with no frame run.
        go.SetActive(true);

        Assert.True(list.crystalCounter.activeSelf);
        Assert.False(list.clipCounter.activeSelf);
    }
}
