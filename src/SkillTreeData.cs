/*
 * Describes one skill-tree node: its labels, image, umami cost, unlock key, follow-up dialogue and
 * tutorial. Buying takes two steps: TryPurchase only deducts crystals. SetSkill then writes the
 * unlock into the current CrabFile, refreshes the player's stat block and rechecks the three
 * branch-completion achievements.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "New SkillTreeData", menuName = "Game Data/UI Stuff/SkillTreeData")]
public class SkillTreeData : ScriptableObject
{
    public string gameObjectName;
    [Localized]
    public string buttonLabel;
    [Localized]
    public string displayTitle;
    public Sprite displayImage;
    public int cost;

    [OnValueChanged("SetNames")]
    public SkillTreeUnlocks skill;

    public string afterUnlockDialogue;

    public TutorialData tutorial;

    private bool[] umamiUpgrades = new bool[3];

    public void SelectionAction()
    {

    }

    /// <summary>
    /// isDebug is passed as SetSkill's isPurchase, so a debug click always unlocks, while a normal
    /// click stores the given unlocked value.
    /// </summary>
    public void ClickAction(bool unlocked, bool isDebug)
    {
        SetSkill(skill, unlocked, isDebug);
    }

    public void DataCheck(UnlockableData data)
    {

    }

    /// <summary>
    /// Deducts cost only when there are enough crystals; for example, 300 held with a cost of 250
    /// leaves 50 and returns true. It does not unlock the skill.
    /// </summary>
    public bool TryPurchase()
    {
        if (CrabFile.current.inventoryData.wallet.GetCurrencyAmount(InventoryData.CURRENCY.UmamiCrystals) >= cost)
        {
            CrabFile.current.inventoryData.wallet.AddCurrency(InventoryData.CURRENCY.UmamiCrystals, -cost, true);
            return true;
        }
        return false;
    }
    public bool CheckPurchase(SkillTreeUnlocks choice)
    {
        return CrabFile.current.unlocks[choice].unlocked;
    }

    public void SetSkill(SkillTreeUnlocks choice, bool learned, bool isPurchase = false)
    {
        if (!isPurchase)
        {
            CrabFile.current.unlocks[choice].unlocked = learned;
        }
        else
        {
            CrabFile.current.unlocks[choice].unlocked = true;
        }
        // Base stats are re-initialised only for BasicUmamiTraining, before the umami upgrades are
        // applied again for every skill change.
        if (choice == SkillTreeUnlocks.BasicUmamiTraining)
        {
            Player.singlePlayer.playerStatBlock.InitBaseStats();
        }

        Player.singlePlayer.playerStatBlock.SetUmamiUpgrades();
        CheckSkillTreeAchievements();
    }
    /// <summary>
    /// A branch counts as complete when both of its two listed skills are unlocked, and the
    /// achievement value is set again on every call.
    /// </summary>
    public static void CheckSkillTreeAchievements()
    {
        if (CrabFile.current.unlocks[SkillTreeUnlocks.NakedParries].unlocked && CrabFile.current.unlocks[SkillTreeUnlocks.Kintsugi].unlocked)
        {
            AchievementThrower.SetValue("SkillTreeCompleted_Crab", 1);
        }
        if (CrabFile.current.unlocks[SkillTreeUnlocks.WaveBreaker].unlocked && CrabFile.current.unlocks[SkillTreeUnlocks.Dispatch].unlocked)
        {
            AchievementThrower.SetValue("SkillTreeCompleted_Predator", 1);
        }
        if (CrabFile.current.unlocks[SkillTreeUnlocks.EbbAndFlow].unlocked && CrabFile.current.unlocks[SkillTreeUnlocks.ChumInTheWater].unlocked)
        {
            AchievementThrower.SetValue("SkillTreeCompleted_Hermit", 1);
        }
    }
}
