/*
 * Holds the tuning values for every status effect in one Unity asset, made through the Create
 * Asset menu and edited in the inspector. NaughtyAttributes Foldout attributes group the fields
 * into one collapsible section per effect; gunk shares the Sludge section. The class has no
 * methods and no state of its own, so other code reads these fields straight off the asset. Fields
 * with an initializer start new assets at that value, and the rest start at zero or empty.
 */
using NaughtyAttributes;
using UnityEngine;


/// <summary>
/// The menu path puts the asset under Game Data/Settings Files in the Create menu.
/// </summary>
[CreateAssetMenu(menuName ="Game Data/Settings Files/Status Effect Stats")]
public class StatusEffectStats : ScriptableObject
{
    // Sludge
    [Foldout("Sludge")]
    public float lightSludgeJumpMultiplier;
    [Foldout("Sludge")]
    public float lightSludgeSpeedMultiplier;
    [Foldout("Sludge")]
    public float heavySludgeJumpMultiplier;
    [Foldout("Sludge")]
    public float heavySludgeSpeedMultiplier;
    /// <summary>
    /// Only sludgeRollDrag has a default (1) in this group, so the sludge multipliers on a new
    /// asset read as 0 until they are set.
    /// </summary>
    [Foldout("Sludge")]
    public float sludgeRollDrag = 1f;

    /// <summary>
    /// The gunk timing, multiplier and damage fields sit in the same Sludge foldout as the light
    /// and heavy sludge values.
    /// </summary>
    [Foldout("Sludge")]
    public float gunkStatusTime;
    [Foldout("Sludge")]
    public float gunkSpeedMultiplier;
    [Foldout("Sludge")]
    public float gunkJumpMultiplier;
    
    [Foldout("Sludge")]
    public float gunkDamagePerSecond;

    // Venom
    [Foldout("Venom")]
    public float venomDamage;
    [Foldout("Venom")]
    public float venomUmamiReduction;

    // Scour
    [Foldout("Scour")]
    public float scourStatusTime;
    [Foldout("Scour")]
    public float scourDamagePerSecond;

    // Bleach
    [Foldout("Bleach")]
    public float bleachStatusTime;

    // Juggernaut
    [Foldout("Juggernaut")]
    public float juggernautStatusTime;
    [Foldout("Juggernaut")]
    public GameObject juggernautParticlePrefab;    

    // Fortify
    [Foldout("Fortify")]
    public float fortifyTime = 10;
    [Foldout("Fortify")]
    public GameObject fortifyParticlePrefab;

    // Royal Wave "Vulnerable" Tag
    [Foldout("RoyalWaveVulnerable")]
    public float vulnerableTime = 5;
    [Foldout("RoyalWaveVulnerable")]
    public float vulnerableDamageMultiplier = 1.25f;
    [Foldout("RoyalWaveVulnerable")]
    public Material vulnerableMaterial;
    /// <summary>
    /// Two separate materials are kept for the vulnerable tag, and both are assigned in the
    /// inspector.
    /// </summary>
    [Foldout("RoyalWaveVulnerable")]
    public Material vulnerableMaterialFirth;

    //drunken claw buff
    [Foldout("Drunken Claw")]
    public float drunkenClawDamageBoost;
    [Foldout("Drunken Claw")]
    public float drunkenClawStatusTime;
    [Foldout("Drunken Claw")]
    public GameObject drunkenClawParticlePrefab;

    //Probiotic buff
    [Foldout("Probiotic")]
    public float probioticHealAmount = 100;
    [Foldout("Probiotic")]
    public float probioticHealTime = 10;
    [Foldout("Probiotic")]
    public GameObject probioticParticlePrefab;

    //Morning buzz
    [Foldout("Morning Buzz")]
    public float morningBuzzStatusTime = 8f;
    [Foldout("Morning Buzz")]
    public float morningBuzzAttackSpeedBuff = 0.5f;
    [Foldout("Morning Buzz")]
    public GameObject morningBuzzParticlePrefab;

    //Stealth
    [Foldout("Stealth")]
    public GameObject smokescreenParticlePrefab;
    [Foldout("Stealth")]
    public float smokescreenDuration = 5;

    //Freeze
    [Foldout("Freeze")]
    public float[] freezeStatusWeightDependentTime;
    [Foldout("Freeze")]
    public GameObject freezeParticlePrefab;

    //Elusive Prey
    [Foldout("Elusive Prey")]
    public float elusivePreyDuration;
    [Foldout("Elusive Prey")]
    public GameObject elusivePreyParticlePrefab;

    // Spectral Shell
    [Foldout("Spectral Shell")]
    public GameObject spectralShellParticlePrefab;
    /// <summary>
    /// This links to another UmamiAttack asset by reference, so edits to that asset show up here.
    /// </summary>
    [Foldout("Spectral Shell")]
    public UmamiAttack spectralShellAttack;

    // Cycle of Decay
    [Foldout("CycleOfDecay")]
    public GameObject cycleOfDecayParticle;
    [Foldout("CycleOfDecay")]
    public float cycleOfDecayChargeTime;
    [Foldout("CycleOfDecay")]
    public float cycleOfDecayDuration;
    [Foldout("CycleOfDecay")]
    public float cycleOfDecayUmamiIncrease;

    //Aggravation
    [Foldout("Aggravation")]
    public float aggravationTime = 2f;
    [Foldout("Aggravation")]
    public float aggravationDamageBuff;

    //Chum In The Water
    [Foldout("Chum In The Water")]
    public GameObject chumHealingBuffParticlePrefab;
    [Foldout("Chum In The Water")]
    public float chumDamageBuffDuration;
    [Foldout("Chum In The Water")]
    public float chumHealAmount;
    [Foldout("Chum In The Water")]
    public float chumInteractionLifetime;
    [Foldout("Chum In The Water")]
    public float chumDamageBuff;
    [Foldout("Chum In The Water")]
    public GameObject chumInteractPrefab;

    // Kintsugi
    [Foldout("Kintsugi")]
    public AnimationCurve kintsugiStepCurve;
    [Foldout("Kintsugi")]
    public AnimationCurve kintsugiShardScaleCurve;
    [Foldout("Kintsugi")]
    public AnimationCurve kintsugiExplodeCurve;
}
