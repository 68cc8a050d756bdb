/*
 * Holds per-shell design data as an asset: name, description, weight, health, defense, material,
 * sounds and icon layout. It also works out the knockback resist from weight, builds the status
 * menu description and tells whether the shell can be a hammer.
 */
using System;
using UnityEngine;
using NaughtyAttributes;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "Game Data/Shell Stats")]
public class ShellStats : ScriptableObject
{
    [Localized]
    public string displayName;
    [Localized]
    public string description;
    [SerializeField]
    public WEIGHT weight;
    public float startingHealth;
    [Serializable]
    public class ShellModData
    {
        public SHELLMODTYPE modType;
        public float floatValue;
    }

    [BoxGroup("Damage Resist")]
    public int defStat;
    public Vector3 initialRollRotation;
    public Vector3 initialRollPosition;
    public UmamiAttack umamiAbility;

    public bool canRoll = true;
    public enum SHELLMATERIAL { Default, Metallic, Glass, Ceramic, Rubber }
    public SHELLMATERIAL shellMaterial;
    public bool slippery;
    public bool lookWhileBlockingFocused;

    public enum KNOCKBACKRESIST { None, Low, Medium, High }
    public StatBlock.GameStat[] additionalStats;

    [SerializeField]
    ShellSounds Sounds;

    [FormerlySerializedAs("inventoryShell")]
    public ShellCollectable shellCollectable;
    public StowawayCollectable[] shellStowaways = {};

    public float squished;
    [BoxGroup("Icon Options")]
    public float iconLocalScale = 1f;
    [BoxGroup("Icon Options")]
    public Vector3 iconPosition;
    [BoxGroup("Icon Options")]
    public Vector3 iconEulerAngles;
    [BoxGroup("UI")]
    public bool hideDescriptionInStatusMenu;

    public string localizedDisplayName {
        get {

            return LocalizedText.GetText(displayName);
        }
    }

    public string localizedDescription {
        get {

            return LocalizedText.GetText(description);
        }
    }

    public string GetFullDescription()
    {
        string desc = "<i>" + localizedDescription;

        // The umami section is shown when the skill is unlocked, or always when the ability's tech
        // is Shoot.
        bool umamiAttackUnlocked = CrabFile.current.unlocks[SkillTreeUnlocks.ShellAbility].unlocked || (umamiAbility && umamiAbility.shellTech == TechHolder.ShellTech.Shoot);

        if (umamiAbility && umamiAttackUnlocked)
        {
            desc += "</i>\n\n";

            // French typography places a non-breaking space before the colon.
            if (LocalizedText.currentLanguage == LocalizedText.Language.French)
                desc += "<color=#" + ColorUtility.ToHtmlStringRGB(umamiAbility.color) + ">" + LocalizedText.GetText(umamiAbility.displayName) + "\u00A0: </color>" + LocalizedText.GetText(umamiAbility.description);
            else
            desc += "<color=#" + ColorUtility.ToHtmlStringRGB(umamiAbility.color) + ">" + LocalizedText.GetText(umamiAbility.displayName) + ": </color>" + LocalizedText.GetText(umamiAbility.description);
        }

        return desc;
    }

    public ShellSounds sounds
    {
        get
        {
            if (Sounds == null)
            {
                // When no sounds are assigned, the default set is loaded from Resources once and
                // kept.
                Sounds = Resources.Load("Data/DefaultShellSounds") as ShellSounds;
            }
            return Sounds;
        }
    }

    public bool CanBeHammer()
    {
        // Glass and ceramic shells can't be used as hammers.
        return shellMaterial != SHELLMATERIAL.Glass && shellMaterial != SHELLMATERIAL.Ceramic;
    }

    public float GetKnockbackResist()
    {
        int shellWeightModification = Mathf.RoundToInt(PassengerManager.instance.totalStowawayMods.GetStowawayModValue(StowawayModType.ShellWeight));
        // Same clamped weight as Shell.GetRollWeight, so a stowaway modifier can move a shell
        // between knockback tiers.
        WEIGHT checkWeight = (WEIGHT)Mathf.Clamp(((int)weight + shellWeightModification), 0, 2);

        if (checkWeight == WEIGHT.Light)
            return GlobalSettings.settings.knockbackResistLight;
        else if (checkWeight == WEIGHT.Medium)
            return GlobalSettings.settings.knockbackResistMedium;
        else if (checkWeight == WEIGHT.Heavy)
            return GlobalSettings.settings.knockbackResistHeavy;

        return 0;
    }

    public static string GetShellModName( SHELLMODTYPE type )
    {
        if (type == SHELLMODTYPE.BASICATTACKBONUS)
            return "+DMG";
        else if (type == SHELLMODTYPE.UMAMIATTACKBONUS)
            return "+UMAMI DMG";
        else if (type == SHELLMODTYPE.UMAMIREGENBONUS)
            return "+UMAMI REGEN";
        else if (type == SHELLMODTYPE.THORNS)
            return "THORNS";
        else if (type == SHELLMODTYPE.VAMPIRISM)
            return "LEECH";

        // Types not listed here get an empty label.
        return "";
    }

    public enum WEIGHT { Light, Medium, Heavy }
}
