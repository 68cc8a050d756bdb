/*
 * Handles the skill tree respec. The refund sums the crystal cost of every unlocked skill except
 * three kept ones, then asks for confirmation. If a Level_Respec item is held, it pays the
 * crystals back, spends one item and relocks those skills. RefundAmount is static and set by
 * TryRefund, so DoRefund pays whatever the last TryRefund computed.
 */
using UnityEngine;
using NaughtyAttributes;

public class Menu_MoonSnail : MenuWindow
{
    public static int RefundAmount = 0;
    [BoxGroup("Refund")] public ButtonFlag refundButton = null;
    [BoxGroup("Refund")] public YesNoMenuWindow tryPrompt = null;
    [BoxGroup("Refund")] public MenuWindow succeedRefundPrompt = null;
    [BoxGroup("Refund")] public MenuWindow denyRefundPrompt = null;

    public SkillTreeWindow skillTree = null;

    protected override MenuWindow OpenWindow()
    {
        RefreshRefundButton();
        return base.OpenWindow();
    }

    protected override void FinishClosing()
    {
        RefreshRefundButton();
        base.FinishClosing();
    }

    [Button]
    public void TryRefund()
    {
        RefundAmount = CollectTotalCrystals();
        // When nothing is refundable, the prompt never opens.
        if (RefundAmount > 0) tryPrompt.Open();
    }

    [Button]
    public void RefreshRefundButton()
    {
        // Visibility follows AnySkillsTrue on the save's unlocks. It is refreshed on open, when
        // closing finishes and after a refund.
        refundButton.gameObject.SetActive(CrabFile.current.unlocks.AnySkillsTrue());
    }

    [Button]
    public void DoRefund()
    {
        tryPrompt.Close();
        // Without a Level_Respec item the refund is refused and nothing changes.
        if(CrabFile.current.inventoryData.GetAmount("Level_Respec") <= 0)
        {
            denyRefundPrompt.Open();
            return;
        }
        CrabFile.current.inventoryData.wallet[InventoryData.CURRENCY.UmamiCrystals] += RefundAmount;
        CrabFile.current.inventoryData.AdjustAmount("Level_Respec", -1);
        GUIManager.instance.HUD.UpdateUmamiText(-1);
        // Skills are relocked only after paying out. ClearUnlocks then reapplies umami upgrades to
        // the player's stat block.
        ClearUnlocks();
        RefreshRefundButton();
        GUIManager.instance.HUD.RefreshHUD();
        succeedRefundPrompt.Open();
    }

    public int CollectTotalCrystals()
    {
        int count = 0;
        var skillCount = CrabFile.current.unlocks.skills.Count;
        for (int i =0; i < skillCount; i++)
        {
            TreeSkill instanceTree = CrabFile.current.unlocks.skills[i];
            // Each unlocked skill adds its asset cost. For example, two unlocked skills costing 3
            // and 5 give 8, while BasicUmamiTraining, Sheleport and ShellAbility never count.
            if (instanceTree.id != SkillTreeUnlocks.BasicUmamiTraining  && instanceTree.id != SkillTreeUnlocks.Sheleport && instanceTree.id != SkillTreeUnlocks.ShellAbility && instanceTree.unlocked)
            {
                var data = AssetListCollection.instance.GetData(CrabFile.current.unlocks.skills[i].id);
                count += data.cost;
            }
        }
        return count;
    }

    public void ClearUnlocks()
    {
        for (int i = 0; i < CrabFile.current.unlocks.skills.Count; i++)
        {
            TreeSkill intanceTree = CrabFile.current.unlocks.skills[i];
            if (intanceTree.id != SkillTreeUnlocks.BasicUmamiTraining && intanceTree.id != SkillTreeUnlocks.Sheleport && intanceTree.id != SkillTreeUnlocks.ShellAbility)
            {
                intanceTree.unlocked = false;
            }
        }
        Player.singlePlayer.playerStatBlock.SetUmamiUpgrades();
    }
}
