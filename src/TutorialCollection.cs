/*
 * Maps each Tutorials enum value to a TutorialData asset. A collection asset keeps an array of
 * TutorialData, and GetPopup looks through it for the first entry whose tutorialType matches the
 * requested value. The enum is also used as a field type by TutorialData and UmamiAttack.
 */
using UnityEngine;
using System.Linq;

[CreateAssetMenu(fileName = "NewTutorialCollection", menuName = "Game Data/UI Stuff/Tutorial Data Collection")]
public class TutorialCollection : ScriptableObject
{
    /// <summary>
    /// Unity serializes enum fields as their integer value, so new members belong just before Max.
    /// Inserting or removing a member shifts the numbers that existing assets have saved.
    /// </summary>
    public enum Tutorials
    {
        DebugTest,
        Sword,
        Dodge,
        Jump,
        Climb,
        String,
        Block,
        Peril,
        BloodStarWhole,
        UmamiIncrease,
        BarbedHooks,
        Camera,
        Movement,
        Sprint,
        /// <summary>
        /// DONOTUSE keeps its slot so that the members after it keep their saved numbers.
        /// </summary>
        DONOTUSE,
        Float,
        GetKelpHearts,
        Heal,
        Focus,
        MSS,
        ShellAbility,
        Shelleport,
        LurePouch,
        CrushPeril,
        LevelUp,
        TechRoyalWave,
        TechMantisPunch,
        TechBubbleBullet,
        TechEelectrocute,
        TechBobbitTrap,
        TechUrchinToss,
        TechSpectralTentacle,
        TechFiddlersCrescendo,
        TechFuriousMolt,
        UmamiAttacks,
        AssistMode,
        TechSnailSanctum,
        KillPrawnathan,
        Roll,
        ChargeAttack,
        Skill_Fishing,
        Skill_Skewer,
        Skill_Plunge,
        Skill_Dispatch,
        Skill_ScrapHammer,
        Skill_WaveBreaker,
        Skill_Parry,
        Skill_Riposte,
        Skill_SelfRepair,
        Skill_Kintsugi,
        Skill_AirDodge,
        Skill_Skedaddle,
        Skill_EbbAndFlow,
        CorpseRun,
        PoiseBreak,
        Stowaways,
        ShellInsurance,
        ShellWeight,
        /// <summary>
        /// Max is the last member, and its value, 58, equals the count of members before it.
        /// </summary>
        Max
    }

    public TutorialData[] tutorials;

    public TutorialData GetPopup(Tutorials goal)
    {
        // The search is linear and returns null when nothing matches. With duplicates, the
        // earliest array entry wins. A null array makes the LINQ call throw, and a null element
        // throws when its tutorialType is read.
        return tutorials.FirstOrDefault(t => t.tutorialType == goal);
    }
}
