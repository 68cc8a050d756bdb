/*
 * Drives the shop-style menus end to end on a booted level or a built player rig. Each test builds
 * a menu prefab by hand from empty GameObjects, spawns it through the GUI manager and steps a few
 * frames so it fills its list. It then calls the same prompt, purchase or sale methods the buttons
 * use and checks the wallet, inventory, stock text and saved store records. The static helpers
 * build the shared pieces: the item button prefab, the confirm prompt, the list-holding shop
 * window and the shop data.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
    // The shops' runtime copies live as long as the game runs; a new game starts without them, as the restart clears them.
    public ShopTests()
    {
        // xUnit builds a new instance of the class for each test, so this clear runs before every
        // test and none of them sees copies left by another.
        ShopButtonList.generatedData.Clear();
    }

    static T Load<T>(string name) where T : CollectableItemData
    {
        // Loads an item asset by file name under the inventory data folder; Resources.Load returns
        // null for a name it cannot find.
        return Resources.Load<T>("Data/Inventory/InventoryDatas/" + name);
    }

    // A shop's item button as the shop prefabs hold it: the button, its name, stock count, icon and price.
    static T ButtonPrefab<T>() where T : ListedButtonFlag
    {
        var go = new GameObject("ShopButton");
        // The object is kept inactive while its fields are filled, so Awake and OnEnable on the
        // added components run only once everything is wired.
        go.SetActive(false);
        go.AddComponent<RectTransform>();
        go.AddComponent<Button>();
        var flag = go.AddComponent<T>();
        flag.onSelect = new UnityEvent();
        flag.onClick = new UnityEvent();
        flag.onEnter = new UnityEvent();
        flag.label = InLevel.Part(go, "Label").AddComponent<TextMeshProUGUI>();
        flag.amountText = InLevel.Part(go, "Amount").AddComponent<TextMeshProUGUI>();
        flag.icon = InLevel.Part(go, "Icon").AddComponent<Image>();
        var cost = InLevel.Part(go, "Cost").AddComponent<CostIcon>();
        cost.breadIcon = InLevel.Part(cost.gameObject, "Bread");
        cost.umamiIcon = InLevel.Part(cost.gameObject, "Umami");
        cost.itemIcon = InLevel.Part(cost.gameObject, "Item");
        cost.amountText = InLevel.Part(cost.gameObject, "Amount").AddComponent<TextMeshProUGUI>();
        // The field is looked up on T's own type, so every button type passed in must have a
        // public field named costIcon. Otherwise GetField returns null and SetValue throws.
        typeof(T).GetField("costIcon").SetValue(flag, cost);
        // The list clones this object for each offer it shows, which is why tests look for buttons
        // under listTransform rather than using this instance.
        EngineLoop.MakePrefab(go);
        go.SetActive(true);
        return flag;
    }

    // The confirm pop-up of a shop window.
    static YesNoMenuWindow ConfirmPrompt(GameObject window)
    {
        var go = InLevel.Part(window, "Confirm");
        // The prompt starts inactive; tests read its windowActive after PromptPurchase or
        // TryPurchase to see that it opened.
        go.SetActive(false);
        var prompt = go.AddComponent<YesNoMenuWindow>();
        prompt.isPersistentWindow = true;
        InLevel.Serialized(prompt, "prompt", InLevel.Part(go, "Prompt").AddComponent<TextMeshProUGUI>());
        return prompt;
    }

    // A shopkeeper's menu prefab holding its list of T, opened as the NPC opens it.
    static T OpenShop<T>(ShopData data, string name = "PrawnShopMenu") where T : ShopButtonList
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.AddComponent<MenuWindow>();
        var list = InLevel.Part(go, "List").AddComponent<T>();
        list.shopData = data;
        list.itemsPerPage = 8;
        // The insurance list gets ShellInsuranceButtonFlag buttons, the type its test searches
        // for; every other list gets ShopButtonFlag.
        list.buttonPrefab = list is ShellInsureShopButtonList ? ButtonPrefab<ShellInsuranceButtonFlag>() : ButtonPrefab<ShopButtonFlag>();
        list.clipCounter = InLevel.Part(go, "ClipCounter");
        list.crystalCounter = InLevel.Part(go, "CrystalCounter");
        list.listTransform = InLevel.Part(list.gameObject, "Items").AddComponent<RectTransform>();
        list.listElements = new List<Selectable>();
        list.shopConfirmPrompt = ConfirmPrompt(go);
        EngineLoop.MakePrefab(go);
        go.SetActive(true);
        // The window is spawned from the prefab, so the list returned is the spawned copy's and
        // not the one configured above. The five frames let it build its buttons before the caller
        // inspects them.
        var window = GUIManager.instance.SpawnWindow(go.GetComponent<MenuWindow>());
        EngineLoop.Frames(5, 0.02f);
        return window.GetComponentInChildren<T>();
    }

    static ShopData Shop(StoreSaveData.ShopID id, params ShopItem[] items)
    {
        // Shop data is built in memory. An empty items array is allowed: the stowaway shop test
        // passes none and still gets an offer from the saved lost-stowaway record.
        var data = ScriptableObject.CreateInstance<ShopData>();
        data.shopID = id;
        data.items = items.ToList();
        return data;
    }

    static ShopButtonFlag[] Buttons(ShopButtonList list)
    {
        // GetComponentsInChildren without the includeInactive flag skips inactive objects, so only
        // buttons currently shown are returned.
        return list.listTransform.GetComponentsInChildren<ShopButtonFlag>();
    }

    [Fact]
    public void OpenShopListsWhatIsLeftInStockAfterSavedPurchases()
    {
        InLevel.Boot();
        // Both items are recorded as already bought once. LurePouch had stock 1, so it is sold out
        // and gets no button; BarbedHook had 3, so its button reads x2.
        CrabFile.current.storeData.SavePurchase(StoreSaveData.ShopID.PrawnShop, "LurePouch", 1);
        CrabFile.current.storeData.SavePurchase(StoreSaveData.ShopID.PrawnShop, "BarbedHook", 1);
        var data = Shop(StoreSaveData.ShopID.PrawnShop,
            new ShopItem(Load<JunkCollectable>("LurePouch"), new Cost(0, 100), 1),
            new ShopItem(Load<JunkCollectable>("BarbedHook"), new Cost(0, 10), 3));

        var list = OpenShop<ShopButtonList>(data);

        var button = Assert.Single(Buttons(list));
        Assert.Same(Load<JunkCollectable>("BarbedHook"), button.shopItemData.item);
        Assert.Equal("x2", button.amountText.text);
        // Remaining stock is worked out from the save and not written into the data: the ShopItem
        // still holds 3.
        Assert.Equal(3, data.items[1].stock);
    }

    [Fact]
    public void BuyingTakesTheClipsAndOneFromStockAndSavesThePurchase()
    {
        InLevel.Boot();
        var inventory = CrabFile.current.inventoryData;
        inventory.wallet.clips = 100;
        // The count is taken first because the starter inventory may already hold hooks.
        int hooks = inventory.GetAmount("BarbedHook");
        var list = OpenShop<ShopButtonList>(Shop(StoreSaveData.ShopID.PrawnShop,
            new ShopItem(Load<JunkCollectable>("BarbedHook"), new Cost(0, 30), 3)));

        // PromptPurchase only opens the confirm window; nothing is paid until TryPurchase.
        Buttons(list)[0].PromptPurchase();
        EngineLoop.Frames(5, 0.02f);
        Assert.True(list.shopConfirmPrompt.windowActive);
        list.TryPurchase();
        EngineLoop.Frames(5, 0.02f);

        // 100 clips minus the price of 30 leaves 70. Stock 3 minus this sale shows x2. The sale is
        // saved under the PrawnShop index with count 1.
        Assert.Equal(70, inventory.wallet.clips);
        Assert.Equal(hooks + 1, inventory.GetAmount("BarbedHook"));
        Assert.Equal("x2", Buttons(list)[0].amountText.text);
        var sale = Assert.Single(CrabFile.current.storeData.shopLists[(int)StoreSaveData.ShopID.PrawnShop].sales);
        Assert.Equal("BarbedHook", sale.itemID);
        Assert.Equal(1, sale.count);
    }

    [Fact]
    public void BuyingWithAnItemInThePriceHandsThatItemOver()
    {
        InLevel.Boot();
        var inventory = CrabFile.current.inventoryData;
        inventory.wallet.clips = 100;
        // One relic is given so the item part of the price can be paid. The purchase then takes
        // both 50 clips (100 → 50) and the relic (1 → 0).
        inventory.AdjustAmount("StainlessRelic", 1);
        var relic = new[] { Load<JunkCollectable>("StainlessRelic") };
        var list = OpenShop<ShopButtonList>(Shop(StoreSaveData.ShopID.PrawnShop,
            new ShopItem(Load<JunkCollectable>("BarbedHook"), new Cost(0, 50, relic), 3)));

        Buttons(list)[0].PromptPurchase();
        EngineLoop.Frames(5, 0.02f);
        list.TryPurchase();
        EngineLoop.Frames(5, 0.02f);

        Assert.Equal(50, inventory.wallet.clips);
        Assert.Equal(0, inventory.GetAmount("StainlessRelic"));
    }

    [Fact]
    public void SellingAStowawayPaysHalfItsPriceAndRecordsItAsLost()
    {
        InLevel.Boot();
        var inventory = CrabFile.current.inventoryData;
        var seahorse = Load<StowawayCollectable>("Stowaway_Seahorse");
        inventory.AdjustAmount(seahorse, 1);
        // Clips are read after the seahorse is added, so the check below measures only the payout
        // of the sale.
        int clips = inventory.wallet.clips;
        var go = new GameObject("SellMenu");
        go.SetActive(false);
        go.AddComponent<MenuWindow>();
        var list = InLevel.Part(go, "List").AddComponent<SellButtonList>();
        // A list that is not a junk shop and pays in clips shows the owned seahorse here. Selling
        // it pays 20 clips and records it under LostStowaways.
        list.isJunkShop = false;
        list.currencyType = InventoryData.CURRENCY.Clips;
        list.itemsPerPage = 8;
        list.buttonPrefab = ButtonPrefab<SellButtonFlag>();
        list.clipCounter = InLevel.Part(go, "ClipCounter");
        list.crystalCounter = InLevel.Part(go, "CrystalCounter");
        list.menuTitle = InLevel.Label(go, "Title");
        list.thumbnail = InLevel.Part(go, "Thumbnail").AddComponent<UIThumbnailWindow>();
        list.listTransform = InLevel.Part(list.gameObject, "Items").AddComponent<RectTransform>();
        list.listElements = new List<Selectable>();
        list.shopConfirmPrompt = ConfirmPrompt(go);
        EngineLoop.MakePrefab(go);
        go.SetActive(true);
        // list is reassigned to the spawned window's copy; the one configured above stays on the
        // prefab.
        list = GUIManager.instance.SpawnWindow(go.GetComponent<MenuWindow>()).GetComponentInChildren<SellButtonList>();
        EngineLoop.Frames(5, 0.02f);

        list.listTransform.GetComponentInChildren<SellButtonFlag>().PromptSale();
        EngineLoop.Frames(5, 0.02f);
        list.TrySale();
        EngineLoop.Frames(5, 0.02f);

        Assert.Equal(clips + 20, inventory.wallet.clips);
        Assert.Equal(0, inventory.GetAmount(seahorse));
        var lost = Assert.Single(CrabFile.current.storeData.shopLists[(int)StoreSaveData.ShopID.LostStowaways].sales);
        Assert.Equal("Stowaway_Seahorse", lost.itemID);
        // Selling the only seahorse removes its button, so nothing is left under listTransform.
        Assert.Empty(list.listTransform.GetComponentsInChildren<SellButtonFlag>());
    }

    [Fact]
    public void StowawayShopSellsBackALostStowawayOnce()
    {
        InLevel.Boot();
        var inventory = CrabFile.current.inventoryData;
        inventory.wallet.clips = 100;
        // A saved LostStowaways record is what this shop offers. The shop data has no items, yet
        // one seahorse offer appears, priced at 30 clips.
        CrabFile.current.storeData.SavePurchase(StoreSaveData.ShopID.LostStowaways, "Stowaway_Seahorse", 1);

        var list = OpenShop<ShopButtonList>(Shop(StoreSaveData.ShopID.StowawayShop), "StowawayShopMenu");
        var offer = Assert.Single(Buttons(list));
        Assert.Equal(30, offer.costIcon.amount);
        offer.PromptPurchase();
        EngineLoop.Frames(5, 0.02f);
        list.TryPurchase();
        EngineLoop.Frames(5, 0.02f);

        // 100 − 30 = 70 clips. The seahorse is back in the inventory, and once bought its offer is
        // gone from the list.
        Assert.Equal(70, inventory.wallet.clips);
        Assert.Equal(1, inventory.GetAmount("Stowaway_Seahorse"));
        Assert.Empty(Buttons(list));
    }

    [Fact]
    public void ForkUpgradeSpendsTheRelicsAndRaisesAttack()
    {
        var player = PlayerRig.Build();
        // The assertion below expects one upgrade to add 5 ATK, the difference between the first
        // two entries of this table.
        player.stats.atkFromForkUpgrade = new float[] { 0, 5, 10, 15, 20, 25 };
        var inventory = CrabFile.current.inventoryData;
        // Two relics are given; after the upgrade one StainlessRelic is left and one SpentRelic is
        // held.
        inventory.AdjustAmount("StainlessRelic", 2);
        int atk = player.playerStatBlock.GetStatTotal(StatBlock.StatType.ATK);
        var go = new GameObject("BlacksmithMenu");
        go.SetActive(false);
        go.AddComponent<Menu_Blacksmith>().failureWindow = InLevel.Part(go, "Failure").AddComponent<MenuWindow>();
        EngineLoop.MakePrefab(go);
        go.SetActive(true);
        var menu = (Menu_Blacksmith)GUIManager.instance.SpawnWindow(go.GetComponent<MenuWindow>());
        EngineLoop.Frames(5, 0.02f);

        menu.BuyForkUpgrade();
        EngineLoop.Frames(300, 0.02f);

        Assert.Equal(1, inventory.GetAmount("SpentRelic"));
        Assert.Equal(1, inventory.GetAmount("StainlessRelic"));
        Assert.Equal(atk + 5, player.playerStatBlock.GetStatTotal(StatBlock.StatType.ATK));
        Assert.Empty(PlayerRig.exceptions);
    }

    [Fact]
    public void AdaptationUpgradeSpendsCrystalsAndRaisesItsLevel()
    {
        InLevel.Boot();
        var inventory = CrabFile.current.inventoryData;
        var bubble = Load<AdaptationCollectable>("Item_Tech_BubbleBullet");
        inventory.AdjustAmount(bubble, 1);
        inventory.wallet.UmamiCrystals = 100;
        var go = new GameObject("TopodaMenu");
        go.SetActive(false);
        var topoda = go.AddComponent<TopodaMenu>();
        // The refund button is hidden when the menu opens and shown after the purchase, as the two
        // asserts on it check.
        topoda.refundButton = InLevel.Part(go, "Refund").AddComponent<Button>().gameObject.AddComponent<ButtonFlag>();
        var shopGo = InLevel.Part(go, "AdaptationShop");
        shopGo.SetActive(false);
        topoda.ShopMenu = shopGo.AddComponent<MenuWindow>();
        topoda.ShopMenu.isPersistentWindow = true;
        var list = InLevel.Part(shopGo, "List").AddComponent<AdaptationShopButtonList>();
        list.menu = topoda;
        list.currencyType = InventoryData.CURRENCY.UmamiCrystals;
        list.buttonPrefab = ButtonPrefab<AdaptationButtonFlag>();
        list.clipCounter = InLevel.Part(shopGo, "ClipCounter");
        list.crystalCounter = InLevel.Part(shopGo, "CrystalCounter");
        // Buttons sit directly under the list, so the offer is searched for on the list itself
        // rather than through Buttons.
        list.listTransform = list.transform;
        list.listElements = new List<Selectable>();
        list.shopConfirmPrompt = ConfirmPrompt(shopGo);
        EngineLoop.MakePrefab(go);
        go.SetActive(true);
        // topoda is reassigned to the spawned copy, and the list is looked up again after OpenShop
        // for the same reason.
        topoda = (TopodaMenu)GUIManager.instance.SpawnWindow(topoda);
        EngineLoop.Frames(5, 0.02f);
        Assert.False(topoda.refundButton.gameObject.activeSelf);

        topoda.OpenShop();
        EngineLoop.Frames(5, 0.02f);
        list = topoda.GetComponentInChildren<AdaptationShopButtonList>();
        var offer = Assert.Single(list.GetComponentsInChildren<AdaptationButtonFlag>());
        offer.PromptPurchase();
        EngineLoop.Frames(5, 0.02f);
        list.TryPurchase();
        EngineLoop.Frames(5, 0.02f);

        // Owning the bubble bullet makes it the only offer. Buying it raises its level to 2 and
        // takes 40 crystals, 100 → 60.
        Assert.Equal(2, bubble.GetCurrentLevel());
        Assert.Equal(60, inventory.wallet.UmamiCrystals);
        Assert.True(topoda.refundButton.gameObject.activeSelf);
    }

    // A node of the training tree as the menu prefab holds it: its button, icon, price and the thumbnail it fills.
    static PassengerTrainingButton TrainingNode(GameObject menu, string name, UIThumbnailWindow thumbnail, bool shown)
    {
        var go = InLevel.Part(menu, name);
        go.SetActive(false);
        go.AddComponent<Button>();
        var node = go.AddComponent<PassengerTrainingButton>();
        node.onSelect = new UnityEvent();
        node.onClick = new UnityEvent();
        node.uiWindow = thumbnail;
        node.icon = InLevel.Part(go, "Icon").AddComponent<Image>();
        node.costParent = InLevel.Part(go, "Cost").transform;
        // Each node gets its own data asset named after the node, which is the name the thumbnail
        // shows once the node is bought.
        node.data = ScriptableObject.CreateInstance<PassengerTrainingMenuData>();
        node.data.displayName = name;
        node.data.description = "";
        // Only the root is passed shown = true, so the two follow-up nodes start hidden.
        go.SetActive(shown);
        return node;
    }

    [Fact]
    public void BuyingATrainingNodeOpensTheNextTwo()
    {
        InLevel.Boot();
        // No currency is given here; god mode is switched on instead.
        GameManager.instance.godMode = true;
        var go = new GameObject("PassengerTraining");
        go.SetActive(false);
        var menu = go.AddComponent<Menu_PassengerTraining>();
        var thumbnail = InLevel.Part(go, "Thumbnail").AddComponent<UIThumbnailWindow>();
        thumbnail.displayName = InLevel.Part(thumbnail.gameObject, "Name").AddComponent<TextMeshProUGUI>();
        thumbnail.description = InLevel.Part(thumbnail.gameObject, "Description").AddComponent<TextMeshProUGUI>();
        thumbnail.icon = InLevel.Part(thumbnail.gameObject, "Icon").AddComponent<Image>();
        var root = TrainingNode(go, "Root", thumbnail, true);
        root.nextA = TrainingNode(go, "SlotA", thumbnail, false);
        root.nextB = TrainingNode(go, "SlotB", thumbnail, false);
        menu.buttons = new[] { root, root.nextA, root.nextB };
        EngineLoop.MakePrefab(go);
        go.SetActive(true);
        menu = (Menu_PassengerTraining)GUIManager.instance.SpawnWindow(menu);
        EngineLoop.Frames(5, 0.02f);
        // root is read back from the spawned menu so it refers to the copy and not to the prefab's
        // node.
        root = menu.buttons[0];

        root.Purchase();
        EngineLoop.Frames(5, 0.02f);

        // After the purchase the root's cost is hidden, both next nodes are shown and the
        // thumbnail carries the root's name.
        Assert.True(root.isPurchased);
        Assert.False(root.costParent.gameObject.activeSelf);
        Assert.True(root.nextA.gameObject.activeSelf);
        Assert.True(root.nextB.gameObject.activeSelf);
        Assert.Equal("Root", root.uiWindow.displayName.text);
    }

    [Fact]
    public void InsuringAShellTakesItsTierPriceAndMakesItTheStartingShell()
    {
        InLevel.Boot();
        var inventory = CrabFile.current.inventoryData;
        var soda = Load<ShellCollectable>("Inv_Shell_SodaCan");
        inventory.AdjustAmount(soda, 1);
        inventory.wallet.clips = 1000;
        // The shell prefab's stats point at the soda can collectable. Adding it to the asset
        // collection gives the insurance list a shell that matches the owned item.
        var shellPrefab = new GameObject("Shell_SodaCan");
        shellPrefab.SetActive(false);
        var shell = shellPrefab.AddComponent<Shell>();
        var stats = ScriptableObject.CreateInstance<ShellStats>();
        stats.displayName = "Shell_SodaCan";
        stats.shellCollectable = soda;
        InLevel.Serialized(shell, "SHELLSTATS", stats);
        EngineLoop.MakePrefab(shellPrefab);
        GameManager.instance.assetCollection.shells.Add(shell);

        // The insurance list is opened with no shop data; its one offer comes from the owned
        // shell.
        var list = OpenShop<ShellInsureShopButtonList>(null, "InsuranceMenu");
        var offer = Assert.Single(list.listTransform.GetComponentsInChildren<ShellInsuranceButtonFlag>());
        // The soda can is offered at 750 clips.
        Assert.Equal(750, offer.costIcon.amount);
        offer.PromptPurchase();
        EngineLoop.Frames(5, 0.02f);
        list.TryPurchase();
        EngineLoop.Frames(60, 0.02f);

        // 1000 − 750 leaves 250 clips. The owned can count goes from 1 to 2, and that inventory
        // entry becomes the starting shell.
        Assert.Equal(250, inventory.wallet.clips);
        Assert.Equal(2, inventory.GetAmount(soda));
        Assert.Same(inventory[soda], inventory.startingShell);
        // Once the shell is insured its offer is removed.
        Assert.Empty(list.listTransform.GetComponentsInChildren<ShellInsuranceButtonFlag>());
    }

    /// <summary>
    /// Builds a plain selectable with only an onSelect event; the level test calls OnSelect on a
    /// right arrow to raise one stat.
    /// </summary>
    static ButtonFlag Arrow(GameObject parent, string name)
    {
        var go = InLevel.Part(parent, name);
        go.AddComponent<Button>();
        var flag = go.AddComponent<ButtonFlag>();
        flag.onSelect = new UnityEvent();
        return flag;
    }

    static TextMeshProUGUI Text(GameObject parent, string name)
    {
        return InLevel.Part(parent, name).AddComponent<TextMeshProUGUI>();
    }

    [Fact]
    public void LevelUpSpendsClipsOnTheChosenStat()
    {
        PlayerRig.Build();
        var inventory = CrabFile.current.inventoryData;
        inventory.wallet.clips = 1000;
        GUIManager.instance.playerPuppetRenderer = InLevel.Part(GUIManager.instance.gameObject, "PlayerPuppet");
        InLevel.Part(GUIManager.instance.playerPuppetRenderer, "Puppet").AddComponent<Animator>();
        var go = new GameObject("LevelPanel");
        go.SetActive(false);
        var panel = go.AddComponent<LevelPanel>();
        // With this configuration the test expects one ATK level to cost 300 clips, 1000 → 700.
        panel.costScale = new[] { 1.1f };
        panel.levelsToIndex = new int[0];
        panel.ThumbnailWindow = InLevel.Part(go, "Thumbnail").AddComponent<UIThumbnailWindow>();
        panel.ThumbnailWindow.displayName = Text(panel.ThumbnailWindow.gameObject, "Name");
        panel.ThumbnailWindow.description = Text(panel.ThumbnailWindow.gameObject, "Description");
        panel.ThumbnailWindow.icon = InLevel.Part(panel.ThumbnailWindow.gameObject, "Icon").AddComponent<Image>();
        panel.ThumbnailWindow.statThumbnails = new Sprite[5];
        panel.counters = new LevelUpCounter[5];
        panel.statText = new TextMeshProUGUI[5];
        // Five counters are built, one for each StatType value 0 to 4, each with its own arrows
        // and amount text. panel.counters is indexed by the StatType cast to int.
        for (int i = 0; i < 5; i++)
        {
            var counterGo = InLevel.Part(go, "Counter" + i);
            counterGo.SetActive(false);
            var counter = counterGo.AddComponent<LevelUpCounter>();
            counter.levelPanel = panel;
            counter.statType = (StatBlock.StatType)i;
            counter.leftButton = Arrow(counterGo, "Left");
            counter.rightButton = Arrow(counterGo, "Right");
            counter.amount = Text(counterGo, "Amount");
            counterGo.SetActive(true);
            panel.counters[i] = counter;
            panel.statText[i] = Text(go, "Stat" + i);
        }
        panel.confirmPrompt = ConfirmPrompt(go);
        // Buying and refunding each get their own prompt; only confirmPrompt is driven here.
        panel.refundConfirm = ConfirmPrompt(go);
        panel.currentLevelText = Text(go, "CurrentLevel");
        panel.goalBuyLevelText = Text(go, "GoalLevel");
        panel.CostOfNextLevelText = Text(go, "NextCost");
        panel.currentWalletText = Text(go, "Wallet");
        panel.walletAfterLevelText = Text(go, "WalletAfter");
        panel.backButton = InLevel.Part(go, "Back");
        panel.refundButton = InLevel.Part(go, "Refund");
        panel.cancelButton = InLevel.Part(go, "Cancel");
        panel.confirmButton = Arrow(go, "Confirm");
        EngineLoop.MakePrefab(go);
        go.SetActive(true);
        panel = (LevelPanel)GUIManager.instance.SpawnWindow(panel);
        EngineLoop.Frames(5, 0.02f);
        var atk = panel.counters[(int)StatBlock.StatType.ATK];

        // The right arrow sets ATK to one pending level. TryPurchase opens the confirm prompt, and
        // BuyStats spends the clips.
        atk.rightButton.OnSelect();
        panel.TryPurchase();
        EngineLoop.Frames(5, 0.02f);
        Assert.True(panel.confirmPrompt.windowActive);
        panel.BuyStats();
        EngineLoop.Frames(5, 0.02f);

        Assert.Equal(700, inventory.wallet.clips);
        Assert.Equal(1, inventory.GetAmount("Level_ATK"));
        Assert.Equal("1", atk.amount.text);
        Assert.Equal("700", panel.currentWalletText.text);
        // If the check fails, the message lists any exceptions the player rig logged.
        Assert.True(PlayerRig.exceptions.Count == 0, string.Join("\n", PlayerRig.exceptions));
    }
}
