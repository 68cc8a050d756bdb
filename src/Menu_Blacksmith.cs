/*
 * Runs the blacksmith's fork upgrade. A purchase either shows a failure window or pays relics,
 * plays the fork pickup and, three seconds later, reopens the blacksmith menu with a success
 * window showing the attack gained. The spent relic count in the save doubles as the upgrade
 * level, and isMaxxed, the success text and RefreshForkOption all read it.
 */
using UnityEngine;
using System.Collections;

public class Menu_Blacksmith : MenuWindow
{
    public NPC_Blacksmith blacksmith = null;
    public MenuWindow successWindow = null;
    public MenuWindow failureWindow = null;
    public LocalizedText successText = null;
    public GameObject forkPurchase = null;
    public GameObject replacement = null;

    /// <summary>
    /// Spent relics index into atkFromForkUpgrade. With a table of 5 entries, 4 spent relics counts
    /// as maxed, because index 4 is the last level.
    /// </summary>
    private bool isMaxxed => CrabFile.current.inventoryData["SpentRelic"].amount >= Player.singlePlayer.stats.atkFromForkUpgrade.Length - 1;

    public void BuyForkUpgrade()
    {

        if (isMaxxed)
        {
            GUIManager.instance.CloseTopWindow();
            failureWindow.Open();
            return;
        }
        // In god mode the fork is granted with no relic check and no inventory change, so the
        // spent relic count stays as it was.
        if (GameManager.instance.IsGodMode())
        {
            GameManager.instance.StartCoroutine(Player.singlePlayer.view.ObtainForkRoutine(false, Player.singlePlayer.transform.position - Player.singlePlayer.transform.forward));
            GUIManager.instance.CloseAllWindows();
            GameManager.instance.StartCoroutine(SuccessRoutine());
            // Returning here skips the RefreshForkOption call below.
            return;
        }
        else
        {
            int cost = CrabFile.current.unlocks.currentRequiredRelics;
            if (CrabFile.current.inventoryData["StainlessRelic"].amount >= cost)
            {
                CrabFile.current.inventoryData.AdjustAmount("SpentRelic", 1);
                CrabFile.current.inventoryData.AdjustAmount("StainlessRelic", -cost);
                GameManager.instance.StartCoroutine(Player.singlePlayer.view.ObtainForkRoutine(false, Player.singlePlayer.transform.position - Player.singlePlayer.transform.forward));
                GUIManager.instance.CloseAllWindows();
                GameManager.instance.StartCoroutine(SuccessRoutine());
            }
            else
            {
                GUIManager.instance.CloseTopWindow();
                failureWindow.Open();
            }
        }
        RefreshForkOption();
    }

    IEnumerator SuccessRoutine()
    {
        yield return new WaitForSeconds(3f);
        AudioManager.PlayOneShot("UI/UI_Upgrade_Fork");
        if (blacksmith)
        {
            var instance =blacksmith.OpenMenu();
            instance.successWindow.Open();
            // The gain is the step between the new level and the one before it. With 2 spent
            // relics and entries 12 and 15 at indexes 1 and 2, it shows 3. This needs at least one
            // spent relic.
            int damageAdded = Mathf.RoundToInt(Player.singlePlayer.stats.atkFromForkUpgrade[CrabFile.current.inventoryData["SpentRelic"].amount] - Player.singlePlayer.stats.atkFromForkUpgrade[CrabFile.current.inventoryData["SpentRelic"].amount -1]);
            instance.successText.autoSet = false;
            instance.successText.SetText(LocalizedText.GetText("Blacksmith_Success") + " " + StowawayCollectable.GetStatDisplay(StatBlock.StatType.ATK, damageAdded, true));
        }
    }

    private void OnEnable()
    {
        RefreshForkOption();
    }

    protected override MenuWindow OpenWindow()
    {
        return base.OpenWindow();
    }
    
    [NaughtyAttributes.Button]
    public void RefreshForkOption()
    {
        if (isMaxxed)
        {
            if (forkPurchase)
            {
                forkPurchase.SetActive(!isMaxxed);
            }
            if (replacement)
            {
                replacement.SetActive(isMaxxed);
            }
        }
    }
}
