/*
 * Menu that opens the adaptation shop, cashes in whorl husks and refunds adaptation upgrades. A
 * refund prices every equipped adaptation above level 1 from its attack data and asks for
 * confirmation. If a Level_Respec item is held, it pays umami crystals back, spends the item and
 * drops each such adaptation to level 1. The refund button shows only while some adaptation is
 * above level 1.
 */
using DG.Tweening;
using Rewired;
using UnityEngine;
using NaughtyAttributes;

public class TopodaMenu : MenuWindow
{
    [BoxGroup("Topoda")] public MenuWindow ShopMenu = null;
    [BoxGroup("Topoda")] public AdaptationShopButtonList buttonShopList = null;
    [BoxGroup("Topoda")] public MenuWindow WhorlSuccessWindow = null; //Success menu for Whorl purchase
    [BoxGroup("Topoda")] public MenuWindow WhorlFailMenu = null; //Fail menu for Whorl purchase

    public static int RefundAmount = 0;
    public ButtonFlag refundButton = null;
    public YesNoMenuWindow tryPrompt = null;
    public MenuWindow confirmRefundPrompt = null;
    public MenuWindow denyRefundPrompt = null;

    protected override MenuWindow OpenWindow()
    {
        ConfirmRefundPossible();
        return base.OpenWindow();
    }
    public void OpenShop()
    {
        ShopMenu.Open();
    }

    public void CashInWhorls()
    {
        // Nothing happens here unless god mode is on.
        if (GameManager.instance.IsGodMode())
        {
            // Husks stop at 8. At 8 or more the fail menu opens; otherwise one husk is added and
            // the player's umami is reinitialised.
            if (CrabFile.current.inventoryData["WhorlHusk"].amount >= 8)
            {
                WhorlFailMenu.Open();
            }
            else
            {
                GUIManager.instance.CloseTopWindow(); 
                CrabFile.current.inventoryData.AdjustAmount("WhorlHusk", 1);
                Player.singlePlayer.InitializeUmami();
                WhorlSuccessWindow.Open();
            }
        }
    }

    public void TryRefund()
    {
        // RefundAmount is static and read later by DoRefund, so the refund pays what this call
        // computed.
        RefundAmount = CollectTotalCrystals();
        if (RefundAmount > 0) tryPrompt.Open();
    }

    public void DoRefund()
    {
        tryPrompt.Close();
        // With no Level_Respec item, nothing changes and the deny prompt opens.
        if(CrabFile.current.inventoryData.GetAmount("Level_Respec") <= 0)
        {
            denyRefundPrompt.Open();
            return;
        }
        CrabFile.current.inventoryData.wallet[InventoryData.CURRENCY.UmamiCrystals] += RefundAmount;
        CrabFile.current.inventoryData.AdjustAmount("Level_Respec", -1);
        GUIManager.instance.HUD.UpdateUmamiText(-1);
        ClearAdaptations();
        GUIManager.instance.HUD.RefreshHUD();
        confirmRefundPrompt.Open();
        ConfirmRefundPossible();
    }

    public void ConfirmRefundPossible()
    {
        refundButton.gameObject.SetActive(AnythingToRefund());
    }

    private bool AnythingToRefund()
    {
        for (int i = 0; i < CrabFile.current.inventoryData.umamiAttacks.Count; i++)
        {
            // Only levels above 1 count, which matches what CollectTotalCrystals prices and what
            // ClearAdaptations resets.
            if (CrabFile.current.inventoryData.umamiAttacks[i].name != InventoryData.EmptyTechniqueName && 
                CrabFile.current.inventoryData.umamiAttacks[i].amount > 1)
            {
                return true;
            }
        }
        return false;
    }

    public void DebugTotalCosts()
    {
        print(CollectTotalCrystals());
    }

    public int CollectTotalCrystals()
    {
        int count = 0;
        for (int i = 0; i < CrabFile.current.inventoryData.umamiAttacks.Count; i++)
        {
            if(CrabFile.current.inventoryData.umamiAttacks[i].name != InventoryData.EmptyTechniqueName)
            {
                AdaptationCollectable adaptation = CrabFile.current.inventoryData.umamiAttacks[i].itemData as AdaptationCollectable;
                UmamiAttack m1 = adaptation.attackData[1];
                UmamiAttack m2 = adaptation.attackData[2];
                // Level 2 refunds the cost in attackData[1], and level 3 adds attackData[2] as
                // well. With costs 4 and 6, level 2 gives 4 and level 3 gives 10.
                if(CrabFile.current.inventoryData.umamiAttacks[i].amount == 2)
                {
                    count += m1.adaptationPurchaseCost;
                }
                if(CrabFile.current.inventoryData.umamiAttacks[i].amount == 3)
                {
                    count += m1.adaptationPurchaseCost;
                    count += m2.adaptationPurchaseCost;
                }
            }
        }
        return count;
    }

    public void ClearAdaptations()
    {
        for (int i = 0; i < CrabFile.current.inventoryData.umamiAttacks.Count; i++)
        {
            InventoryData.InventorySlot slot = CrabFile.current.inventoryData.umamiAttacks[i];
            if (slot.name != InventoryData.EmptyTechniqueName && slot.amount > 1)
            {
                // Dropping to 1 keeps the adaptation equipped but removes its upgrades. Umami
                // upgrades are then reapplied to the player's stat block.
                slot.amount = 1;
            }
        }
        Player.singlePlayer.playerStatBlock.SetUmamiUpgrades();
    }
}
