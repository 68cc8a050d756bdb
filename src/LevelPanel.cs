/*
 * Drives the level-up screen, where the player queues stat levels in buyArray and pays for them
 * either in clips or, in refund mode, from a pool of previously earned levels. Each change to the
 * queue goes through AddStatBuy or SubtractStatBuy, which redraw the counters, stat totals and
 * header from buyArray and the cost properties. TryPurchase builds a confirmation message, and
 * BuyStats commits the queue into the inventory items named in invNames. A refund runs TryRefund
 * and StartRefund, then purchases until refundTotal reaches zero, or CancelRefund, which restores
 * the cached levels.
 */
using PelbeLia;
using NaughtyAttributes;
using System.Collections;
using TMPro;
using UnityEngine;

public class LevelPanel : MenuWindow
{
    [Foldout("Refs")] public UIThumbnailWindow ThumbnailWindow;
    [Foldout("Refs")] public LevelUpCounter[] counters;
    [Foldout("Refs")] public ButtonFlag[] buttons;
    [ReadOnly] public int levelsToPurchase = 0;
    [Foldout("Refs")] public YesNoMenuWindow confirmPrompt;
    [Foldout("Refs")] public YesNoMenuWindow refundConfirm;
    [BoxGroup("Fields")] public TextMeshProUGUI currentLevelText;
    [BoxGroup("Fields")] public TextMeshProUGUI goalBuyLevelText;
    [BoxGroup("Fields"), UnityEngine.Serialization.FormerlySerializedAs("totalCostText")] public TextMeshProUGUI CostOfNextLevelText;
    [BoxGroup("Fields")] public TextMeshProUGUI currentWalletText;
    [BoxGroup("Fields")] public TextMeshProUGUI walletAfterLevelText;
    [BoxGroup("Fields")] public GameObject nextLevelHeader;
    [BoxGroup("Fields")] public GameObject microplasticHeader;
    [BoxGroup("Fields")] public GameObject backButton;
    [BoxGroup("Fields")] public GameObject refundButton;
    [BoxGroup("Fields")] public GameObject cancelButton;
    [BoxGroup("Fields")] public LocalizedText levelHeader;

    #region StatsBuying
    /// <summary>
    /// AddStatBuy compares level plus pending against this with &lt;, so with a cap of 30 a stat at
    /// 29 can take one more point and then stops.
    /// </summary>
    public int maxLevel = 30;//inclusive 
    /// <summary>
    /// Pending levels per stat; index i is shown with StatType i and committed to invNames[i], and
    /// the sum is the number of levels being bought or allocated.
    /// </summary>
    public int[] buyArray = new int[5];
    [ReadOnly] public bool refundMode = false;
    //cache
    private int[] cacheLevelAmount = new int[4];
    [Foldout("Refs")] public TextMeshProUGUI[] statText;
    #endregion

    #region Colors
    /// <summary>
    /// Running red-flash fade, kept so that a new failed buy can stop it before restarting it.
    /// </summary>
    Coroutine CantAfford;
    public Color defaultColor;
    public Color cantBuyColor;
    public Color pointsColor;
    #endregion
    #region BuyData
    public ButtonFlag confirmButton;
    /// <summary>
    /// TryPurchase overwrites this with a localized string and, outside refund mode, replaces its
    /// '$' with the clip cost.
    /// </summary>
    private string mainPhrase = "Spend $ microplastics to gain: ";
    private string statPhrase = "";

    /// <summary>
    /// Level thresholds counted by GetCostScaleIndex; once all of them are passed the index equals
    /// this array's length, so costScale needs one more entry.
    /// </summary>
    public int[] levelsToIndex;
    public float[] costScale;

    /// <summary>
    /// Static, so the remaining refund pool is shared by every LevelPanel; TryRefund sets it,
    /// BuyStats draws it down and CancelRefund zeroes it.
    /// </summary>
    public static int refundTotal;

    /// <summary>
    /// In refund mode the pending point count must not exceed refundTotal; otherwise the wallet's
    /// clips must cover totalBuyCost, which is 0 for an empty queue.
    /// </summary>
    public bool canAffordBuy
    {
        get
        {
            bool result = false;

            if (refundMode)
            {
                result = (LevelPanel.refundTotal - buyArrayTotal) >= 0;
            }
            else
            {
                result = CrabFile.current.inventoryData.wallet.clips - totalBuyCost >= 0;
            }

            return result;
        }
    }
    /// <summary>
    /// In refund mode at least one unspent point must remain (strictly above zero); otherwise clips
    /// must cover the queue plus one more level.
    /// </summary>
    public bool canAffordNextBuy
    {
        get
        {
            bool result = false;

            if (refundMode)
            {
                result = (LevelPanel.refundTotal - buyArrayTotal) > 0;
            }
            else
            {
                result = CrabFile.current.inventoryData.wallet.clips - nextTotalBuyCost >= 0;
            }


            return result;
        }
    }
    #endregion
    #region Stats

    string[] invNames = new string[]
    {
        "Level_VIT",
        "Level_DEF",
        "Level_ATK",
        "Level_MSG",
        "Level_RES",
    };

    /// <summary>
    /// statText needs five entries; each shows the stat total plus its pending points, coloured
    /// while points are pending.
    /// </summary>
    public void SetStatText()
    {
        for (int stat = 0; stat < 5; stat++)
        {
            int subTotal = Player.singlePlayer.playerStatBlock.GetStatTotal((StatBlock.StatType)(stat));
            statText[stat].text = (subTotal + buyArray[stat]).ToString();
            statText[stat].color = (buyArray[stat] > 0) ? pointsColor : defaultColor;
        }
    }
    #endregion

    #region Counter Logic

    /// <summary>
    /// Deactivates every counter, then reactivates only the chosen one; choice must be a valid
    /// index.
    /// </summary>
    public void SetSelectedCounter(int choice)
    {
        for (int i = 0; i < counters.Length; i++) counters[i].gameObject.SetActive(false);
        counters[choice].gameObject.SetActive(true);
    }

    #endregion
    /// <summary>
    /// Resets the panel before the base open runs, so no queue from an earlier visit shows. With
    /// the queue just cleared, canAffordBuy only needs a non-negative clip count, and the progress
    /// flag limits the tutorial to one showing.
    /// </summary>
    protected override IEnumerator CustomOpenRoutine()
    {
        Init();
        confirmPrompt.Close();
        refundConfirm.Close();
        yield return base.CustomOpenRoutine();
        if (canAffordBuy && !CrabFile.current.progressData[ProgressData.ShallowsProgress.SawLevelUpTutorial].unlocked)
        {
            CrabFile.current.progressData[ProgressData.ShallowsProgress.SawLevelUpTutorial].unlocked = true;
            TutorialPopup.ActivatePopUp(TutorialCollection.Tutorials.LevelUp, 0f, true, false, false);
        }
    }
    /// <summary>
    /// In refund mode a back press cancels the refund and returns false, so the window stays open.
    /// </summary>
    protected override bool closePressed
    {
        get
        {
            bool back = base.closePressed;
            if (back && refundMode)
            {
                CancelRefund();
                return false;
            }
            return back;
        }
    }
    /// <summary>
    /// Leaves refund mode by flag only, without restoring cached levels, then redraws everything
    /// and resets the flash colours and the back/cancel buttons.
    /// </summary>
    public void Init()
    {
        ClearStatBuy();
        refundMode = false;
        SetCounterNumbers();
        SetHeaderInfo();
        CostOfNextLevelText.color = defaultColor;
        walletAfterLevelText.color = defaultColor;
        RefreshRefundButton();
        cancelButton.SetActive(false);
        backButton.SetActive(true);
    }

    /// <summary>
    /// Shown only outside refund mode, when the save has at least one level and at least one
    /// Level_Respec item.
    /// </summary>
    public void RefreshRefundButton()
    {
        if (refundMode)
        {
            refundButton.gameObject.SetActive(false);
        }
        else
        {
            refundButton.gameObject.SetActive(CrabFile.current.inventoryData.currentLevel > 0 && CrabFile.current.inventoryData["Level_Respec"].amount > 0);
        }
    }

    public void SetThumbnailSlot(LevelUpCounter counter)
    {
        ThumbnailWindow.transform.position = counter.transform.position;
    }
    public void SetStatDisplay(int type)
    {
        ThumbnailWindow.SetStatDisplay(type, buyArray[type]);
    }

    /// <summary>
    /// Queues a level only if another buy is affordable and the stat stays below maxLevel;
    /// otherwise it plays the out-of-resources sound and restarts the flash. The scroll sound and
    /// the redraw run in both cases.
    /// </summary>
    public void AddStatBuy(int slot)
    {
        if (canAffordNextBuy && Player.singlePlayer.playerStatBlock[StatBlock.StatArrays.Level][slot].value + buyArray[slot] < maxLevel)
        {
            buyArray[slot]++;
        }
        else
        {
            AudioManager.PlayOneShot("UI/UI_OOM_Heal", null);
            if (CantAfford != null) StopCoroutine(CantAfford);
            CantAfford = StartCoroutine(CantAffordRoutine());
        }
        AudioManager.PlayOneShot("UI/UI_Scroll_Skill", null);
        SetCounterNumbers();
        SetHeaderInfo();
        SetStatDisplay(slot);
    }
    public void SubtractStatBuy(int slot)
    {
        // Never drops below zero; SetCounterNumbers also disables the decrease button at zero.
        if (buyArray[slot] > 0) { buyArray[slot]--; }
        AudioManager.PlayOneShot("UI/UI_Scroll_Skill", null);
        SetCounterNumbers();
        SetHeaderInfo();
        SetStatDisplay(slot);
    }

    /// <summary>
    /// t starts at -1 and rises 2 per second, so Clamp01 holds both texts at cantBuyColor for half
    /// a second and then fades them to defaultColor over the next half second.
    /// </summary>
    IEnumerator CantAffordRoutine()
    {
        float t = -1f;
        while (t < 1.0f)
        {
            t += Time.deltaTime * 2f;
            CostOfNextLevelText.color = Color.Lerp(cantBuyColor, defaultColor, Mathf.Clamp01(t));
            walletAfterLevelText.color = Color.Lerp(cantBuyColor, defaultColor, Mathf.Clamp01(t));
            yield return null;
        }
    }
    public void ClearStatBuy()
    {
        // A fresh array, so buyArray has exactly five entries even if the inspector set another
        // length.
        buyArray = new int[5];
    }
    public void ResetLevels()
    {
        cacheLevelAmount[0] = CrabFile.current.inventoryData["Level_VIT"].amount;
        cacheLevelAmount[1] = CrabFile.current.inventoryData["Level_ATK"].amount;
        cacheLevelAmount[2] = CrabFile.current.inventoryData["Level_RES"].amount;
        cacheLevelAmount[3] = CrabFile.current.inventoryData["Level_MSG"].amount;

        CrabFile.current.inventoryData.SetAmount("Level_VIT", 0);
        CrabFile.current.inventoryData.SetAmount("Level_ATK", 0);
        CrabFile.current.inventoryData.SetAmount("Level_RES", 0);
        CrabFile.current.inventoryData.SetAmount("Level_MSG", 0);

    }

    /// <summary>
    /// Null counters are skipped. Each shows level plus pending, bold and coloured while points are
    /// pending, and its decrease button works only when there is something to remove.
    /// </summary>
    public void SetCounterNumbers()
    {
        for (int i = 0; i < 5; i++)
        {
            if (counters[i] == null) continue;
            counters[i].amount.text = (Player.singlePlayer.playerStatBlock[StatBlock.StatArrays.Level][i].value + buyArray[i]).ToString();
            counters[i].amount.color = (buyArray[i] > 0) ? pointsColor : defaultColor;
            counters[i].amount.fontStyle = (buyArray[i] > 0) ? FontStyles.Bold : FontStyles.Normal;
            counters[i].leftButton.button.interactable = (buyArray[i] > 0);
        }
        SetStatText();
    }

    /// <summary>
    /// The cost properties treat these as consecutive levels above the current level, whichever
    /// stat they go to.
    /// </summary>
    public int buyArrayTotal
    {
        get
        {
            int count = 0;
            for (int i = 0; i < buyArray.Length; i++) count += buyArray[i];
            return count;
        }
    }
    /// <summary>
    /// In refund mode the header shows the remaining pool in parentheses and the points allocated.
    /// The next-level text is nextTotalBuyCost minus totalBuyCost, the price of one more level.
    /// During a refund, confirm needs every point allocated; otherwise it works when affordable or
    /// when nothing is queued.
    /// </summary>
    [Button]
    public void SetHeaderInfo()
    {
        int clips = CrabFile.current.inventoryData.wallet.GetCurrencyAmount(InventoryData.CURRENCY.Clips);
        if (!refundMode)
        {
            currentLevelText.text = Player.singlePlayer.playerStatBlock.currentLevel.ToString();
            goalBuyLevelText.text = (Player.singlePlayer.playerStatBlock.currentLevel + buyArrayTotal).ToString();
        }
        else
        {
            currentLevelText.text = "(" + refundTotal.ToString() + ")";
            goalBuyLevelText.text = buyArrayTotal.ToString();
        }
        goalBuyLevelText.color = (buyArrayTotal > 0) ? pointsColor : defaultColor;
        goalBuyLevelText.fontStyle = (buyArrayTotal > 0) ? FontStyles.Bold : FontStyles.Normal;
        currentWalletText.text = clips.ToString();
        CostOfNextLevelText.text = (nextTotalBuyCost - totalBuyCost).ToString();
        walletAfterLevelText.text = (clips - totalBuyCost).ToString();
        goalBuyLevelText.gameObject.SetActive(totalBuyCost != 0);
        walletAfterLevelText.gameObject.SetActive(totalBuyCost != 0);
        confirmButton.button.interactable = (canAffordBuy && refundMode) ? refundTotal == buyArrayTotal : canAffordBuy || totalBuyCost == 0;
    }
    /// <summary>
    /// Counts thresholds that source + 1 has reached; with {5, 10}, source 3 gives 0, source 4
    /// gives 1 and source 9 gives 2.
    /// </summary>
    public int GetCostScaleIndex(int source)
    {
        int level = 0;
        for (int i = 0, j = levelsToIndex.Length; i < j; i++)
        {
            if (source + 1 >= levelsToIndex[i]) level++;
        }
        return level;
    }

    /// <summary>
    /// Sums the costs of levels currentLevel+1 through currentLevel+buyArrayTotal; with level 0,
    /// two queued and every multiplier 1.1, that is 300 + 330 = 630.
    /// </summary>
    public int totalBuyCost
    {
        get
        {
            float total = 0;
            for (int i = 1; i < buyArrayTotal + 1; i++)
            {
                total += CostOfLevelAtIndex(Player.singlePlayer.playerStatBlock.currentLevel + i);
            }
            return Mathf.RoundToInt(total);
        }
    }
    /// <summary>
    /// The same sum with one more level added.
    /// </summary>
    public int nextTotalBuyCost
    {
        get
        {
            float total = 0;
            for (int i = 1; i < buyArrayTotal + 2; i++)
            {
                total += CostOfLevelAtIndex(Player.singlePlayer.playerStatBlock.currentLevel + i);
            }
            return Mathf.RoundToInt(total);
        }
    }
    public int costOfNextLevel
    {
        get
        {
            return Mathf.RoundToInt(CostOfLevelAtIndex(Player.singlePlayer.playerStatBlock.currentLevel + buyArrayTotal + 1));
        }
    }

    /// <summary>
    /// Starts at 300. For each step i below level, it multiplies by the costScale entry for i's
    /// band and rounds to the nearest ten. With multiplier 1.1, level 2 costs 330 and level 3 takes
    /// 363 to 360. Level 0 or 1 returns 300.
    /// </summary>
    public float CostOfLevelAtIndex(int level)
    {
        float currentCost = 300;

        for (int i = 1; i < level; i++)
        {
            float multiplier = costScale[GetCostScaleIndex(i)];
            float raw = currentCost * multiplier;
            currentCost = RoundCost(Mathf.RoundToInt(raw));
        }
        return currentCost;
    }
    /// <summary>
    /// Nearest multiple of ten with fives rounded up: 364 gives 360, 365 gives 370.
    /// </summary>
    int RoundCost(int num)
    {
        int leftover = num % 10;

        if (leftover < 5)
        {
            return num - leftover;
        }
        else
        {
            return num - leftover + 10;
        }
    }
    [Button]
    public void PrintAllCosts()
    {
        float wallet = 0000;
        for (int i = 0; i < 120; i++)
        {
            int index = GetCostScaleIndex(i);
            float cost = CostOfLevelAtIndex(i);
            wallet += cost;
        }
    }



    /// <summary>
    /// Returns before opening the prompt when the queue is empty or unaffordable. Stats are listed
    /// in index order 0, 4, 2, 3, 1, because indices 1 and 4 are swapped, and each is named from
    /// StatType.
    /// </summary>
    [Button]
    public void TryPurchase()
    {
        mainPhrase = (refundMode) ? LocalizedText.GetText("LEVELREALLOCATE") : LocalizedText.GetText("LEVELSPEND");
        statPhrase = "";
        if (!canAffordBuy || totalBuyCost == 0) return;
        if (!refundMode) mainPhrase = mainPhrase.Replace("$", totalBuyCost.ToString());
        for (int i = 0; i < 5; i++)
        {
            int k = i;
            if (i == 4)
            {
                k = 1;
            }
            else if (i == 1)
            {
                k = 4;
            }
            if (buyArray[k] != 0)
            {
                statPhrase += " +" + buyArray[k].ToString() + " " + System.Enum.GetName(typeof(StatBlock.StatType), k);
            }
        }
        confirmPrompt.Open(mainPhrase + statPhrase);
    }
    /// <summary>
    /// Outside refund mode it deducts totalBuyCost clips; in refund mode it draws buyArrayTotal
    /// from refundTotal and leaves the refund once the pool is used up. Both add each pending count
    /// to its invNames item, and the queue is cleared only afterwards, because the totals read it.
    /// </summary>
    public void BuyStats()
    {
        confirmPrompt.Close();

        if (!refundMode)
        {
            CrabFile.current.inventoryData.wallet.AddCurrency(InventoryData.CURRENCY.Clips, -totalBuyCost);

            for (int i = 0; i < 5; i++)
            {
                CrabFile.current.inventoryData.AdjustAmount(invNames[i], buyArray[i]);
            }
        }
        else
        {
            LevelPanel.refundTotal -= buyArrayTotal;
            for (int i = 0; i < 5; i++)
            {
                CrabFile.current.inventoryData.AdjustAmount(invNames[i], buyArray[i]);
            }
            if (refundTotal <= 0)
            {
                EndRefund();
            }
        }
        MoonSnailShell.StaticRest();
        AudioManager.PlayOneShot("UI/UI_Level_Up", null);
        AudioManager.PlayOneShot("UI/UI_Kril_Confirm", null);
        GUIManager.instance.playerPuppetRenderer.GetComponentInChildren<Animator>().Play("Happy");


        ClearStatBuy();
        SetCounterNumbers();
        RefreshRefundButton();
        SetHeaderInfo();
    }

    public void TryRefund()
    {
        // The pool equals the save's current level; with no levels, nothing opens.
        LevelPanel.refundTotal = GetRefund();
        if (LevelPanel.refundTotal > 0)
        {
            refundConfirm.Open();
        }
    }

    public int GetRefund()
    {
        return CrabFile.current.inventoryData.currentLevel;
    }

    /// <summary>
    /// Spends one Level_Respec item, swaps Back for Cancel, and caches and zeroes the level items
    /// before redrawing.
    /// </summary>
    public void StartRefund()
    {
        refundMode = true;
        CrabFile.current.inventoryData.AdjustAmount("Level_Respec", -1);
        AudioManager.PlayOneShot("UI/Tutorial/UI_Tutorial_Move", null);
        backButton.SetActive(false);
        cancelButton.SetActive(true);
        ResetLevels();


        SetRefundText(refundMode);

        RefreshRefundButton();
        SetCounterNumbers();
        SetHeaderInfo();
    }
    /// <summary>
    /// Touches no inventory, so whatever has been allocated stays.
    /// </summary>
    public void EndRefund()
    {
        refundMode = false;
        SetRefundText(refundMode);
        backButton.SetActive(true);
        cancelButton.SetActive(false);

        RefreshRefundButton();
        SetCounterNumbers();
        SetHeaderInfo();
    }
    /// <summary>
    /// Writes the cached levels over anything allocated to those four stats during the refund,
    /// clears the cache, returns the Level_Respec item and empties the pool.
    /// </summary>
    [Button]
    public void CancelRefund()
    {
        CrabFile.current.inventoryData.SetAmount("Level_VIT", cacheLevelAmount[0]);
        CrabFile.current.inventoryData.SetAmount("Level_ATK", cacheLevelAmount[1]);
        CrabFile.current.inventoryData.SetAmount("Level_RES", cacheLevelAmount[2]);
        CrabFile.current.inventoryData.SetAmount("Level_MSG", cacheLevelAmount[3]);

        cacheLevelAmount[0] = 0;
        cacheLevelAmount[1] = 0;
        cacheLevelAmount[2] = 0;
        cacheLevelAmount[3] = 0;
        CrabFile.current.inventoryData.AdjustAmount("Level_Respec", 1);
        LevelPanel.refundTotal = 0;
        AudioManager.PlayOneShot("UI/UI_Skill_Locked", null);
        EndRefund();
    }
    /// <summary>
    /// Hides the clip headers during a refund and picks title key 1 of headerIndices, or key 0
    /// otherwise.
    /// </summary>
    public void SetRefundText(bool status)
    {
        microplasticHeader.gameObject.SetActive(!status);
        nextLevelHeader.gameObject.SetActive(!status);
        levelHeader.SetIndex(headerIndices[status ? 1 : 0]);
    }
    string[] headerIndices = new string[] { "MSS_OPTION_LEVELUP", "REFUND_LEVELS" };
}
