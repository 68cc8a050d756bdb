/*
 * Holds an enemy type's tuning as a ScriptableObject asset: teltavex, movement, combat, poise,
 * hitboxes, fishing, drops, camera and death settings, grouped for the inspector. A few getters
 * turn these settings into runtime values. Each one uses a per-asset override when its flag is
 * set, and otherwise a GlobalSettings.settings default chosen by weight class or sound volume.
 * NaughtyAttributes ShowIf and HideIf keep an override value out of sight until its toggle is on.
 * HitboxData is a plain serializable record of one hitbox's damage and knockback.
 */
using System;
using NaughtyAttributes;
using UnityEngine;

[CreateAssetMenu(menuName = "Game Data/Enemy Stats")]
public class EnemyStats : ScriptableObject
{
    #region //Teltavex
    [BoxGroup("Teltavex")]
    public bool alwaysTeltavex = false;

    [BoxGroup("Teltavex")]
    public bool constantTeltavexRadius = false;

    [BoxGroup("Teltavex")]
    public float teltavexRadius = 20;

    [BoxGroup("Teltavex")]
    public float verticalTeltavexDistance = -1;

    [BoxGroup("Teltavex")]
    [HideIf("constantTeltavexRadius")]
    public float visualTeltavexAngle = 30;

    [BoxGroup("Teltavex")]
    [HideIf("constantTeltavexRadius")]
    public bool superHearing = false;

    [BoxGroup("Teltavex")]
    [HideIf("constantTeltavexRadius")]
    public float hearingMultiplier = 1;

    [BoxGroup("Teltavex")]
    [HideIf("constantTeltavexRadius")]
    public AudioTeltavexEvent.Volume teltavexVolume = AudioTeltavexEvent.Volume.MediumLoud;

    [BoxGroup("Teltavex")]
    [HideIf("constantTeltavexRadius")]
    public bool respondToEnemyShout = true;

    [BoxGroup("Teltavex")]
    [HideIf("constantTeltavexRadius")]
    public bool respondToEnemyAlert = true;

    /// <summary>
    /// Read-only inspector previews. Each multiplies the global default radius for one volume by
    /// hearingMultiplier, so a global Loud radius of 40 with a multiplier of 1.5 shows 60.
    /// GlobalSettings.settings is dereferenced on every read, so it must be reachable wherever the
    /// inspector draws.
    /// </summary>
    [ShowNativeProperty]
    [SerializeField]
    private float hearingDistanceQuiet {
        get {
            return GlobalSettings.settings.defaultAudioTeltavexRadiusQuiet * hearingMultiplier;
        }
    }
    [ShowNativeProperty]
    [SerializeField]
    private float hearingDistanceMediumQuiet {
        get {
            return GlobalSettings.settings.defaultAudioTeltavexRadiusMediumQuiet * hearingMultiplier;
        }
    }
    [ShowNativeProperty]
    [SerializeField]
    private float hearingDistanceMediumLoud {
        get {
            return GlobalSettings.settings.defaultAudioTeltavexRadiusMediumLoud * hearingMultiplier;
        }
    }
    [ShowNativeProperty]
    [SerializeField]
    private float hearingDistanceLoud {
        get {
            return GlobalSettings.settings.defaultAudioTeltavexRadiusLoud * hearingMultiplier;
        }
    }

    /// <summary>
    /// With superHearing, every event carries as far as a Loud sound, whatever its own volume;
    /// otherwise the event's defaultRadius is used. Both paths scale by hearingMultiplier, so a
    /// radius of 20 and a multiplier of 0.5 give 10.
    /// </summary>
    public float GetListenableDistance(AudioTeltavexEvent audioEvent) {
        if (superHearing) {
            return AudioTeltavexEvent.GetDefaultSoundRadius(AudioTeltavexEvent.Volume.Loud) * hearingMultiplier;
        } else {
            return audioEvent.defaultRadius * hearingMultiplier;
        }
    }
    #endregion

    #region //Movement
    [BoxGroup("Movement")]
    public bool nonFriction = false;
    [BoxGroup("Movement")]
    public bool pathfindThroughGunk = false;

    #endregion

    #region //Combat
    [BoxGroup("Combat")]
    public float startingHealth = 0;
    [BoxGroup("Combat")]
    public float moveForce = 100;
    [BoxGroup("Combat")]
    public float rotateSpeed = 180;
    [BoxGroup("Combat")]
    public float minChaseDistance = 6;
    [BoxGroup("Combat")]
    public float defaultLedgeAvoidanceHeight = 6;
    [BoxGroup("Combat")]
    public float defaultLedgeAvoidanceDistance = 6;
    /// <summary>
    /// Uses the asset's own break time only when overridePoiseBreakTime is set; otherwise it
    /// returns the shared global default.
    /// </summary>
    public float GetPoiseBreakTime() {
        if (overridePoiseBreakTime) {
            return poiseBreakTimeOverride;
        } else {
            return GlobalSettings.settings.defaultPoiseBreakTime;    
        }
    }
    
    /// <summary>
    /// An override wins outright. Otherwise the multiplier follows the weight class, and a weight
    /// outside the five listed values falls back to the Small default.
    /// </summary>
    public float GetKnockbackMultiplier() {
        if (overrideKnockbackMultiplier) {
            return knockbackMultiplier;
        }
        
        switch (weight) {
            case Character.CHARACTERWEIGHT.Small:
                return GlobalSettings.settings.defaultKnockbackMultiplierSmall;
            case Character.CHARACTERWEIGHT.Medium:
                return GlobalSettings.settings.defaultKnockbackMultiplierMedium;
            case Character.CHARACTERWEIGHT.Large:
                return GlobalSettings.settings.defaultKnockbackMultiplierLarge;
            case Character.CHARACTERWEIGHT.Colossal:
                return GlobalSettings.settings.defaultKnockbackMultiplierColossal;
            case Character.CHARACTERWEIGHT.UltraColossal:
                return GlobalSettings.settings.defaultKnockbackMultiplierUltraColossal;
            default:
                return GlobalSettings.settings.defaultKnockbackMultiplierSmall;
        }
    }
    
    /// <summary>
    /// Same pattern as the knockback lookup, but an unlisted weight falls back to the UltraColossal
    /// poise, not Small. The override is stored as an int and widened to float on return.
    /// </summary>
    public float GetStartingPoise() {
        if (overridePoise) {
            return startingPoiseOverride;
        }
        switch (weight) {
            case Character.CHARACTERWEIGHT.Small:
                return GlobalSettings.settings.defaultEnemyPoiseSmall;
            case Character.CHARACTERWEIGHT.Medium:
                return GlobalSettings.settings.defaultEnemyPoiseMedium;
            case Character.CHARACTERWEIGHT.Large:
                return GlobalSettings.settings.defaultEnemyPoiseLarge;
            case Character.CHARACTERWEIGHT.Colossal:
                return GlobalSettings.settings.defaultEnemyPoiseColossal;
            case Character.CHARACTERWEIGHT.UltraColossal:
                return GlobalSettings.settings.defaultEnemyPoiseUltraColossal;
            default:
                return GlobalSettings.settings.defaultEnemyPoiseUltraColossal;
        }
    } 
    
    /// <summary>
    /// Protected, so code outside this class and its subclasses reaches these values only through
    /// the getters above.
    /// </summary>
    [BoxGroup("Poise")]
    [SerializeField]
    protected bool overridePoise;
    [BoxGroup("Poise")]
    [SerializeField]
    protected bool overrideKnockbackMultiplier;
    [BoxGroup("Poise")]
    [SerializeField]
    protected bool overridePoiseBreakTime;
    
    [BoxGroup("Poise")]
    [ShowIf("overridePoise")]
    [SerializeField]
    protected int startingPoiseOverride;
    [BoxGroup("Poise")]
    [ShowIf("overrideKnockbackMultiplier")]
    [SerializeField]
    protected float knockbackMultiplier;
    [BoxGroup("Poise")]
    [ShowIf("overridePoiseBreakTime")]
    [SerializeField]
    protected float poiseBreakTimeOverride;
    [BoxGroup("Poise")]
    public Character.CHARACTERWEIGHT weight;
    [BoxGroup("Poise")]
    public bool immuneToPoiseBreak;
    [BoxGroup("Hitboxes")]
    public HitboxData[] hitboxes;
    #endregion
    
    #region //Fishing
    [BoxGroup("Fishing")]
    public bool requireFishingGame = false;
    /// <summary>
    /// Shown only when showSuccessAngles holds. That needs the fishing game on, a FishingStats
    /// assigned, and that asset's overrideSuccessAngles set.
    /// </summary>
    [BoxGroup("Fishing")]
    [ShowIf("showSuccessAngles")]
    public Vector2 successAngleEntryExit = new Vector2(15, 30);
    [BoxGroup("Fishing")]
    [ShowIf("requireFishingGame")]
    public FishingStats fishingStats;
    [BoxGroup("Fishing")]
    public bool alwaysShowSpearTarget;
    [BoxGroup("Fishing")]
    [ShowIf("requireFishingGame")]
    public Vector2 maxSpearAngle;
    private bool showSuccessAngles {
        get {
            return requireFishingGame && fishingStats != null && fishingStats.overrideSuccessAngles;
        }
    }
    [BoxGroup("Fishing")]
    public bool lookAtPlayerWhenFished = true;
    #endregion
    
    
    
    [BoxGroup("Drops")]
    public int umamiDrops = 1;
    [BoxGroup("Drops")]
    public Vector2 clipDrops;
    
    [BoxGroup("Camera")]
    public float extraFocusZoom;
    [BoxGroup("Camera")]
    public Vector3 focusAimTransformOffset;
    [BoxGroup("Camera")]
    public bool ignoreFocusLOS;
    
    [BoxGroup("etc")]
    public bool ragdollDeath = false;
    [BoxGroup("etc")]
    public bool actualRagdollDeath = false;
    [BoxGroup("etc")]
    public bool kinematicDeath = false;
    [BoxGroup("etc")]
    public bool gravityOnDeath;
    [BoxGroup("etc")]
    public bool blockAutoTargeting = false;
    [BoxGroup("etc")]
    public int combatMusicWeight = 1;
    [BoxGroup("etc")]
    public ENEMYMATERIAL impactMaterial;
        

    /// <summary>
    /// Copies only health and weight from an existing Enemy; every other field keeps its current
    /// value.
    /// </summary>
    public void CopyFromEnemy(Enemy e) {
        startingHealth = e.startingHealth;
        weight = e.weight;
    }
    
    /// <summary>
    /// NONE has the explicit value 100, so members added after Fish don't shift it. Serialized
    /// fields store the number, so it stays stable.
    /// </summary>
    public enum ENEMYMATERIAL {
        Crab,
        Crystal,
        Fish,
        NONE = 100
    }
}

/// <summary>
/// Serializable so the hitboxes array shows and saves in the inspector; the constructor fills every
/// field.
/// </summary>
[Serializable]
public class HitboxData
{
    public string name;
    public float damage;
    public float knockback;
    public float knockbackY;
    public HITWEIGHT hitWeight;

    public HitboxData(string name, float damage, float knockback, float knockbackY, HITWEIGHT hitWeight) {
        this.name = name;
        this.damage = damage;
        this.knockback = knockback;
        this.knockbackY = knockbackY;
        this.hitWeight = hitWeight;
    }
}
