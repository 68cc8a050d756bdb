/*
 * Pause-menu status page showing the player's shell, stowaway and tech slots, stats and currency
 * counts. Opening refreshes each of these from the player, the passenger manager and the save
 * file. The passenger and tech menus call back into SetStowawaySlots, SetTechSlots and SetStatText
 * when they open or close. Pressing UIAlt while a slot button is focused unequips that slot and
 * redraws the affected slots and thumbnail. Closing this panel also closes both sub-menus.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Rewired;
using DG.Tweening;

public class StatusPanel : MenuWindow
{
    public ShellPopup shellPopup;
    public GameObject noShellPopup;
    public MenuWindow passengerMenu;
    public MenuWindow techMenu;
    public PauseMenuManager PauseMenuManager;
    public Selectable selectOnUpFromPassengers;
    public Selectable selectOnDownFromTechniques;

    public UIThumbnailWindow thumbnail;
    public StowawayWeightCounter stowawayCounter;

    public PassengerSlotButtonFlag[] passengerSlots;
    public TechSlotButtonFlag[] techSlots;

    public TextMeshProUGUI clipsText;
    public TextMeshProUGUI umamiCrystalText;
    public TextMeshProUGUI bloodstarText;
    public TextMeshProUGUI forkUpgradeText;

    public Animator puppetPlayerAnimator;

    public TextMeshProUGUI lvlText;
    public TextMeshProUGUI vitText;
    public TextMeshProUGUI atkText;
    public TextMeshProUGUI resText;
    public TextMeshProUGUI defText;
    public TextMeshProUGUI msgText;
    public PlayerView puppetPlayerView;
    public TextMeshProUGUI stowawaysInactiveWhileNaked;

    protected override MenuWindow OpenWindow()
    {

        shellPopup.OpenCurrent();
        // The no-shell notice shows exactly when the player has no shell equipped.
        noShellPopup.SetActive(!Player.singlePlayer.HasEquippedShell);
        SetStowawaySlots();
        SetTechSlots();
        SetStatText();
        UpdateUpgradesText();

        return base.OpenWindow();
    }
    protected override void Update()
    {
        base.Update();
        // Slots are matched against the joystick-selected element, so only the focused slot is
        // unequipped. Passenger button i maps to passenger index i, and tech button i to tech
        // index i.
        if(Rewired.ReInput.players.GetPlayer(0).GetButtonDown("UIAlt"))
        {
            for (int i = 0; i < passengerSlots.Length; i++)
            {
                if (GUIManager.instance.joystickSelectedElement == passengerSlots[i].gameObject)
                {
                    PassengerManager.instance.SetPassengerToInventory(i);
                    AudioManager.PlayOneShot("UI/UI_Stowaway_Fail");
                    SetStowawaySlots();
                    SetStatText();
                    thumbnail.SetPassengerSlot(null);
                }
            }
            for (int i = 0; i < techSlots.Length; i++)
            {
                if (GUIManager.instance.joystickSelectedElement == techSlots[i].gameObject)
                {
                    Player.singlePlayer.TakeOffUmamiTech(i);
                    AudioManager.PlayOneShot("UI/UI_Stowaway_Fail");
                    SetTechSlots();
                    thumbnail.SetAdaptationSlot(null);
                }
            }
        }
    }
    public void SetStatText()
    {
        int vit = Player.singlePlayer.playerStatBlock.GetStatTotal(StatBlock.StatType.VIT);
        int atk = Player.singlePlayer.playerStatBlock.GetStatTotal(StatBlock.StatType.ATK);
        int def = Player.singlePlayer.playerStatBlock.GetStatTotal(StatBlock.StatType.DEF);
        int msg = Player.singlePlayer.playerStatBlock.GetStatTotal(StatBlock.StatType.MSG);
        int res = Player.singlePlayer.playerStatBlock.GetStatTotal(StatBlock.StatType.RES);

        vitText.text = vit.ToString();
        atkText.text = atk.ToString();
        defText.text = def.ToString();
        resText.text = res.ToString();
        msgText.text = msg.ToString();
        // The level shown comes from the save file's inventory data, not from the stat block.
        lvlText.text = CrabFile.current.inventoryData.currentLevel.ToString();

    }

    public void SetStatThumbnail(int x)
    {
        thumbnail.SetStatDisplay(x);
    }
    public void SetKrilThumbnail()
    {
        thumbnail.Clear();
        thumbnail.Set(CostumeHelper.GetCurrentCostumeCollectable());
    }
    public void BoopKrilThumbnail()
    {
        // Makes sure at least one default costume is owned before cycling costumes.
        if (CrabFile.current.inventoryData["Inv_Costume_Default"].amount < 1)
        {
            CrabFile.current.inventoryData.SetAmount("Inv_Costume_Default", 1);
        }
        Player.singlePlayer.view.costumehelper.CycleCostume();
        AudioManager.PlayOneShot("Player/Efforts/Kril_Hurt_Small_UI");

        // Restarts the hurt animation from time 0 on layer 0 even if it is already playing, then
        // reapplies the costume to the puppet view.
        puppetPlayerAnimator.Play("Hurt", 0, 0.0f);
        puppetPlayerView.costumehelper.UpdateCostume();

        SetKrilThumbnail();
    }

    public void UpdateUpgradesText()
    {
        // The format adds group separators, so 12345 shows as 12,345 in an English culture and 0
        // shows as 0.
        clipsText.text = string.Format("{0:#,###0}", CrabFile.current.inventoryData.wallet.clips);
        umamiCrystalText.text = string.Format("{0:#,###0}", CrabFile.current.inventoryData.wallet.UmamiCrystals);
        bloodstarText.text = CrabFile.current.inventoryData["BloodstarWhole"].amount.ToString();
        forkUpgradeText.text = CrabFile.current.inventoryData["SpentRelic"].amount.ToString();
    }


    protected override void FinishClosing()
    {
        // Both sub-menus are closed along with this panel, before the base close runs.
        passengerMenu.Close();
        techMenu.Close();
        base.FinishClosing();
    }

    public void SetStowawaySlots()
    {
        stowawayCounter.SetCounter(PassengerManager.instance.currentWeight);
        // The warning shows only when the player has no shell while stowaways still add weight.
        stowawaysInactiveWhileNaked.enabled = !Player.singlePlayer.HasEquippedShell && PassengerManager.instance.currentWeight > 0;
        // Exactly three passenger slots are drawn, so passengerSlots and activeStowaways each need
        // at least three entries.
        for (int i = 0; i <= 2; i++)
        {
            passengerSlots[i].SetIcon(PassengerManager.instance.activeStowaways[i], false, StowawaySize.PlusPlusPlus);
        }
    }

    public void SetTechSlots()
    {
        // Two tech slots are drawn, and both are left interactable whether empty or filled.
        for (int i = 0; i <= 1; i++)
        {
            AdaptationCollectable techSlot = Player.singlePlayer.EquippedUmamiAttack(i);
            techSlots[i].SetIcon(techSlot);
            techSlots[i].button.interactable = true;
        }
    }
}
