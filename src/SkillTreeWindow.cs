/*
 * Skill tree menu. On opening it refreshes the currency counter and the HUD, clears the thumbnail
 * and redraws every SkillTreeButtonFlag. On opening and closing it asks the linked moon snail
 * menu, if one is set, to refresh its refund button. SetThumbnail shows a selected skill's cost
 * and, only in standalone use, an unlock button and prompt that depend on the player's umami
 * crystals.
 */
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SkillTreeWindow : MenuWindow
{
    [BoxGroup("SkillTreeWindow")] public GameObject unlockButton;
    [BoxGroup("SkillTreeWindow")] public Image unlockButtonFill;
    [BoxGroup("SkillTreeWindow")] public Color unlockButtonLockedColor;
    [BoxGroup("SkillTreeWindow")] public Color unlockButtonUnlockedColor;
    public ButtonFlag refundButton;
    [BoxGroup("SkillTreeWindow")] public CostIcon cost;
    [BoxGroup("SkillTreeWindow")] public TextMeshProUGUI prompt;

    [BoxGroup("SkillTreeWindow")] public UIThumbnailWindow thumbnail;
    [BoxGroup("SkillTreeWindow")] public CurrencyCounter counter;

    [BoxGroup("SkillTreeWindow")]public bool isDebug;
    [BoxGroup("SkillTreeWindow")] public bool isStandalone;

    [HideInInspector]
    public bool preventUnlockingSkills = false;

    public Menu_MoonSnail moonSnailMenu;
    public SkillTreeButtonFlag[] buttons;


    public void RefreshRefund()
    {
        if (moonSnailMenu)
        {
            moonSnailMenu.RefreshRefundButton();
        }
    }
    protected override MenuWindow OpenWindow()
    {
        counter.Refresh();

        GUIManager.instance.HUD.RefreshHUD();

        SetThumbnail(null, false);

        UpdateAllButtonDisplays();
        // Reset on every opening, so a block set during an earlier visit does not carry over.
        preventUnlockingSkills = false;

        RefreshRefund();

        return base.OpenWindow();
    }
    protected override void FinishClosing()
    {
        GUIManager.instance.HUD.RefreshHUD();
        RefreshRefund();
        base.FinishClosing();
    }
    public void OnEnable()
    {

    }
    /// <summary>
    /// Gathers the buttons from children, inactive ones included, only when the array is empty, so
    /// a list assigned in the inspector is kept.
    /// </summary>
    [Button]
    public void CollectButtons()
    {
        //collect all preconfigured elements before start
        if ((buttons == null || buttons.Length == 0))
        {
            buttons = GetComponentsInChildren<SkillTreeButtonFlag>(true);
        }
    }

    [Button]

    public void UpdateAllButtonDisplays(bool canSpawn = false)
    {
        CollectButtons();

        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].UpdateDisplay(canSpawn);
        }
    }
    [Button]
    public void UpdateAllSticks()
    {
        CollectButtons();

        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].UpdateStick();
        }

    }

    /// <summary>
    /// Null data hides the unlock button but still passes null to the thumbnail. In standalone mode
    /// the button appears only when prerequisites are met and the skill is still locked. The prompt
    /// and fill colour depend only on having enough crystals.
    /// </summary>
    public void SetThumbnail(SkillTreeData data, bool purchasePrereqsMet)
    {
        if (data)
        {
            cost.amountText.text = data.cost.ToString();
            if (isStandalone)
            {
                unlockButton.gameObject.SetActive(purchasePrereqsMet && !CrabFile.current.unlocks[data.skill].unlocked);
                prompt.gameObject.SetActive((CrabFile.current.inventoryData.wallet.GetCurrencyAmount(InventoryData.CURRENCY.UmamiCrystals) >= data.cost));
                unlockButtonFill.color = (CrabFile.current.inventoryData.wallet.GetCurrencyAmount(InventoryData.CURRENCY.UmamiCrystals) >= data.cost) ? unlockButtonUnlockedColor : unlockButtonLockedColor;
            }
            else
            {
                unlockButton.gameObject.SetActive(false);
            }
        }
        else
        {
            unlockButton.gameObject.SetActive(false);
        }
        thumbnail.Set(data);
    }
}
