/*
 * Checks buying and refunding on the moon snail skill tree. The tree is built from two skill
 * assets, with Skedaddle as the root and AirDodge requiring it, and is spawned through the GUI
 * manager. One test shows a node cannot be bought before its prerequisite, and that buying both
 * spends crystals. The other drives the refund menu that holds the same tree. That refund returns
 * the crystals, relocks both skills and uses up the respec item. NodeOf finds nodes by skill on
 * the spawned copy.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class SkillTests : GameTest
{
    static SkillTreeData Skill(string name)
    {
        // Loads a skill asset by name; Resources.Load returns null if there is no such asset.
        return Resources.Load<SkillTreeData>("Data/SkillTree/" + name);
    }

    static UIThumbnailWindow Thumbnail(GameObject parent)
    {
        var thumbnail = InLevel.Part(parent, "Thumbnail").AddComponent<UIThumbnailWindow>();
        thumbnail.displayName = InLevel.Part(thumbnail.gameObject, "Name").AddComponent<TextMeshProUGUI>();
        thumbnail.description = InLevel.Part(thumbnail.gameObject, "Description").AddComponent<TextMeshProUGUI>();
        thumbnail.icon = InLevel.Part(thumbnail.gameObject, "Icon").AddComponent<Image>();
        return thumbnail;
    }

    // A node of the skill tree as the window prefab holds it: its animated button, cost, shown and hidden looks.
    static SkillTreeButtonFlag Node(GameObject window, SkillTreeData data, SkillTreeButtonFlag preReq)
    {
        var go = InLevel.Part(window, data.gameObjectName);
        go.SetActive(false);
        go.AddComponent<Animator>();
        go.AddComponent<Button>();
        var node = go.AddComponent<SkillTreeButtonFlag>();
        node.onSelect = new UnityEvent();
        node.onClick = new UnityEvent();
        node.onEnter = new UnityEvent();
        node.selectedData = new[] { data };
        // preReq and rootPreReq are both set to the given node. A null prerequisite makes the node
        // a root that can be bought straight away.
        node.preReq = node.rootPreReq = preReq;
        node.rect = go.AddComponent<RectTransform>();
        node.purchaseImages = new Image[0];
        node.icon = InLevel.Part(go, "Icon").AddComponent<Image>();
        node.costObject = InLevel.Part(go, "Cost");
        node.costicon = InLevel.Part(node.costObject, "CostIcon").AddComponent<Image>();
        node.cost = InLevel.Part(node.costObject, "Amount").AddComponent<TextMeshProUGUI>();
        node.activeObject = InLevel.Part(go, "Active");
        node.inactiveObject = InLevel.Part(go, "Inactive");
        node.label = InLevel.Part(go, "Label").AddComponent<TextMeshProUGUI>();
        go.SetActive(true);
        return node;
    }

    // The moon snail's skill tree window, where skills are bought.
    static SkillTreeWindow TreeWindow(GameObject parent)
    {
        var go = InLevel.Part(parent, "SkillTree");
        go.SetActive(false);
        var tree = go.AddComponent<SkillTreeWindow>();
        tree.isStandalone = true;
        tree.isPersistentWindow = true;
        tree.unlockButton = InLevel.Part(go, "Unlock");
        tree.unlockButtonFill = InLevel.Part(go, "UnlockFill").AddComponent<Image>();
        tree.cost = InLevel.Part(go, "Cost").AddComponent<CostIcon>();
        tree.cost.amountText = InLevel.Part(tree.cost.gameObject, "Amount").AddComponent<TextMeshProUGUI>();
        tree.prompt = InLevel.Part(go, "Prompt").AddComponent<TextMeshProUGUI>();
        tree.thumbnail = Thumbnail(go);
        // The counter shows UmamiCrystals, and the first test reads its text to check the wallet
        // after buying.
        tree.counter = InLevel.Part(go, "Counter").AddComponent<CurrencyCounter>();
        tree.counter.currencyType = InventoryData.CURRENCY.UmamiCrystals;
        tree.counter.currencyCounterText = InLevel.Part(tree.counter.gameObject, "Text").AddComponent<TextMeshProUGUI>();
        var root = Node(go, Skill("Skedaddle"), null);
        Node(go, Skill("AirDodge"), root);
        return tree;
    }

    static SkillTreeButtonFlag NodeOf(SkillTreeWindow tree, SkillTreeUnlocks skill)
    {
        // Passing true includes inactive nodes, so a node that is hidden is still found; null is
        // returned if no node has the skill.
        foreach (var node in tree.GetComponentsInChildren<SkillTreeButtonFlag>(true))
            if (node.selectedData[0].skill == skill) return node;
        return null;
    }

    [Fact]
    public void SkillNodeIsBoughtWithCrystalsOnlyAfterItsPrerequisite()
    {
        PlayerRig.Build();
        var unlocks = CrabFile.current.unlocks;
        var wallet = CrabFile.current.inventoryData.wallet;
        wallet.UmamiCrystals = 100;
        var go = new GameObject("SkillTreeMenu");
        go.SetActive(false);
        TreeWindow(go);
        EngineLoop.MakePrefab(go);
        go.SetActive(true);
        var tree = GUIManager.instance.SpawnWindow(go.GetComponentInChildren<SkillTreeWindow>(true)) as SkillTreeWindow;
        EngineLoop.Frames(5, 0.02f);

        // Clicking AirDodge first does nothing: it stays locked and the wallet keeps all 100
        // crystals.
        NodeOf(tree, SkillTreeUnlocks.AirDodge).OnClick();
        Assert.False(unlocks[SkillTreeUnlocks.AirDodge].unlocked);
        Assert.Equal(100, wallet.UmamiCrystals);

        // Skedaddle is bought first, and then AirDodge can be. Together they cost 30 crystals, 100
        // → 70.
        NodeOf(tree, SkillTreeUnlocks.Skedaddle).OnClick();
        EngineLoop.Frames(5, 0.02f);
        NodeOf(tree, SkillTreeUnlocks.AirDodge).OnClick();
        EngineLoop.Frames(5, 0.02f);

        Assert.True(unlocks[SkillTreeUnlocks.Skedaddle].unlocked);
        Assert.True(unlocks[SkillTreeUnlocks.AirDodge].unlocked);
        Assert.Equal(70, wallet.UmamiCrystals);
        Assert.Equal("70", tree.counter.currencyCounterText.text);
        // A bought node hides its cost.
        Assert.False(NodeOf(tree, SkillTreeUnlocks.AirDodge).costObject.activeSelf);
        Assert.Empty(PlayerRig.exceptions);
    }

    [Fact]
    public void RefundGivesBackTheCrystalsAndRelocksTheSkills()
    {
        PlayerRig.Build();
        var unlocks = CrabFile.current.unlocks;
        var inventory = CrabFile.current.inventoryData;
        // Both skills start unlocked without being paid for, with one Level_Respec item and 5
        // crystals. The refund gives back 30, the total the first test paid for the two, ending at
        // 35.
        unlocks[SkillTreeUnlocks.Skedaddle].unlocked = true;
        unlocks[SkillTreeUnlocks.AirDodge].unlocked = true;
        inventory.AdjustAmount("Level_Respec", 1);
        inventory.wallet.UmamiCrystals = 5;
        var go = new GameObject("MoonSnailMenu");
        go.SetActive(false);
        var menu = go.AddComponent<Menu_MoonSnail>();
        menu.refundButton = InLevel.Part(go, "Refund").AddComponent<Button>().gameObject.AddComponent<ButtonFlag>();
        menu.refundButton.onSelect = new UnityEvent();
        menu.tryPrompt = InLevel.Part(go, "TryRefund").AddComponent<YesNoMenuWindow>();
        InLevel.Serialized(menu.tryPrompt, "prompt", InLevel.Part(menu.tryPrompt.gameObject, "Prompt").AddComponent<TextMeshProUGUI>());
        menu.succeedRefundPrompt = InLevel.Part(go, "Refunded").AddComponent<MenuWindow>();
        menu.denyRefundPrompt = InLevel.Part(go, "Denied").AddComponent<MenuWindow>();
        // The three prompts start hidden, so each one's windowActive shows which of them opened.
        foreach (var window in new MenuWindow[] { menu.tryPrompt, menu.succeedRefundPrompt, menu.denyRefundPrompt })
        {
            window.isPersistentWindow = true;
            window.gameObject.SetActive(false);
        }
        menu.skillTree = TreeWindow(go);
        menu.skillTree.moonSnailMenu = menu;
        EngineLoop.MakePrefab(go);
        go.SetActive(true);
        menu = (Menu_MoonSnail)GUIManager.instance.SpawnWindow(menu);
        EngineLoop.Frames(5, 0.02f);
        // With unlocked skills and a respec item held, the refund button is shown when the menu
        // opens.
        Assert.True(menu.refundButton.gameObject.activeSelf);

        // TryRefund only opens the question prompt; DoRefund carries out the refund.
        menu.TryRefund();
        EngineLoop.Frames(5, 0.02f);
        Assert.True(menu.tryPrompt.windowActive);
        menu.DoRefund();
        EngineLoop.Frames(5, 0.02f);

        Assert.Equal(35, inventory.wallet.UmamiCrystals);
        Assert.False(unlocks[SkillTreeUnlocks.Skedaddle].unlocked);
        Assert.False(unlocks[SkillTreeUnlocks.AirDodge].unlocked);
        // The respec item is used up, the success window opens and the refund button is hidden.
        Assert.Equal(0, inventory.GetAmount("Level_Respec"));
        Assert.True(menu.succeedRefundPrompt.windowActive);
        Assert.False(menu.refundButton.gameObject.activeSelf);
        Assert.Empty(PlayerRig.exceptions);
    }
}
