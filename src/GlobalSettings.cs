/*
 * Holds game-wide tuning values, layer masks, fonts, prefabs and default stats in one
 * ScriptableObject asset, which code reaches through the static settings property. That property
 * loads the asset named GlobalSettings from a Resources folder on first use and caches it in _s.
 * Most values are public fields edited in the inspector and grouped by NaughtyAttributes foldouts.
 * The optimization distances are private serialized fields exposed through read-only properties.
 * Apart from that lazy load, nothing here changes state, so callers only read values.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using TMPro;
using NaughtyAttributes;

/// <summary>
/// The menu entry lets designers create the asset in the editor; the settings getter only finds an
/// instance that is named GlobalSettings and placed under a Resources folder.
/// </summary>
[CreateAssetMenu(menuName = "Game Data/Settings Files/Global Settings")]
public class GlobalSettings : ScriptableObject {
	public const float NORMIE_MASS = 6F;

	[BoxGroup]
	public StatusEffectStats statusEffects;
	public TutorialCollection tutorialCollection;

	/// <summary>
	/// Cache behind the settings property; it stays null until the first access.
	/// </summary>
	private static GlobalSettings _s;

	/// <summary>
	/// Foldout only groups fields in the inspector, and a value saved on the asset replaces the 300
	/// initializer, which applies only to a newly created asset.
	/// </summary>
	[Foldout("Optimization")][SerializeField] private float defaultShadowDistance = 300;
	[Foldout("Optimization for Switch")][SerializeField] private float defaultShadowDistance_switch = 300;
	/// <summary>
	/// Each _activeValue property in this class returns its plain field, not the _switch
	/// counterpart.
	/// </summary>
	public float defaultShadowDistance_activeValue { 
		get {
			return defaultShadowDistance;
		}
	}

	[Foldout("Optimization")][SerializeField] private float enemyCullDistance;
	[Foldout("Optimization for Switch")][SerializeField] private float enemyCullDistance_switch;
	public float enemyCullDistance_activeValue {
		get {
			return enemyCullDistance;
		}
	}
	/// <summary>
	/// Multiplies the serialized cull distance by cullMultiplier alone, so a distance of 80 with a
	/// multiplier of 0.5 yields 40 whatever cullRatio is passed.
	/// </summary>
	public float GetEnemyCullDistance(float cullRatio, float cullMultiplier) {
		return enemyCullDistance * cullMultiplier;
	}

	[Foldout("Optimization")][SerializeField] private float enemyInertDistance;
	[Foldout("Optimization for Switch")][SerializeField] private float enemyInertDistance_switch;
	public float enemyInertDistance_activeValue {
		get {
			return enemyInertDistance;
		}
	}

	[Foldout("Optimization")][SerializeField] private float shellCullDistance;
	[Foldout("Optimization for Switch")][SerializeField] private float shellCullDistance_switch;
	public float shellCullDistance_activeValue {
		get {
			return shellCullDistance;
		}
	}



	[Foldout("Time")] public float[] hitPauseTime;



	/// <summary>
	/// A LayerMask is a bit mask, so each of these fields can select several layers at once, in the
	/// form physics queries take as their layer argument.
	/// </summary>
	[Foldout("Layers")] public LayerMask environmentLayers;
	[Foldout("Layers")] public LayerMask playerLayer;
	[Foldout("Layers")] public LayerMask playerBlockingLayers;
	[Foldout("Layers")] public LayerMask groundLayers;
	[Foldout("Layers")] public LayerMask waterLayers;
	[Foldout("Layers")] public LayerMask enemyLayers;
	[Foldout("Layers")] public LayerMask cameraPlayerInvisibleLayers;



	[Foldout("Fonts")] public FontLanguageList headerFonts;
	[Foldout("Fonts")] public FontLanguageList header2Fonts;
	[Foldout("Fonts")] public FontLanguageList bodyFonts;
	[Foldout("Fonts")] public TMP_SpriteAsset defaultSpriteSheet;
	[Foldout("Fonts")] public TMP_SpriteAsset xboxSpriteSheet;
	[Foldout("Fonts")] public TMP_SpriteAsset ps4SpriteSheet;
	[Foldout("Fonts")] public TMP_SpriteAsset ps5SpriteSheet;
	[Foldout("Fonts")] public TMP_SpriteAsset switchSpriteSheet;
	[Foldout("Fonts")] public TMP_SpriteAsset keyboardSpriteSheet;
	[Foldout("Fonts")] public TMP_SpriteAsset keyboardSpriteSheetRussian;
	[Foldout("Fonts")] public TMP_SpriteAsset keyboardSpriteSheetAsian;



	[Foldout("Default Stats")] public ShellStats defaultShellStats;
	[Foldout("Default Stats")] public PhysicMaterial noFrictionMaterial;
	[Foldout("Default Stats")] public PhysicMaterial frictionMaterial;
	[Foldout("Default Stats")] public PlayerStats defaultPlayerStats;
	[Foldout("Default Stats")] public PlayerStats godPlayerStats;



	[Foldout("Shell Behavior")] public float knockbackResistLight;
	[Foldout("Shell Behavior")] public float knockbackResistMedium;
	[Foldout("Shell Behavior")] public float knockbackResistHeavy;
	[Foldout("Shell Behavior")] public float knockbackResistBlocking;



	[Foldout("Umami drops")] public CurrencyCollectable enemyUmamiDropPrefab;
	[Foldout("Umami drops")] public Vector3 defaultUmamiDropVelocity;

	/// <summary>
	/// ColorUsage(false, true) hides the alpha channel and allows HDR intensities above 1 in the
	/// color picker.
	/// </summary>
	[Foldout("Umami")][ColorUsage(false, true)] public Color umamiEyesColor;
	[Foldout("Text Colors")] public Gradient umamiTextGradient;
	[Foldout("Text Colors")] public Gradient gunkTextGradient;
	[Foldout("Text Colors")] public Gradient whorlTextGradient;
	[Foldout("Text Colors")] public Gradient bleachedTextGradient;

	[Foldout("Scrobs")] public ShellModData shellModData;

	/// <summary>
	/// The 9.8 default applies only to a new asset; the saved asset value wins.
	/// </summary>
	[Foldout("Physics")] public float extraEnemyGravity = 9.8F;




	/// <summary>
	/// Marked serializable so instances can be edited and saved inside inspector lists; it pairs a
	/// count with a weight, and nothing in this class reads it.
	/// </summary>
	[System.Serializable] public class EnemyTypeCount {
		public int enemyTypeCount;
		public float weight;
	}

	[Foldout("RockMaterials")] public Material[] rockMaterials;
	[Foldout("RockMaterials")] public Material[] rockMaterialsSwitch;

	[Foldout("Combat")] public float enemyFallDeathDistance = 20F;
	[Foldout("Combat")] public float enemyPoiseRecoveryRate;
	[Foldout("Combat")] public float enemyPoiseRecoveryDelay;
	/// <summary>
	/// Range only shapes the inspector slider; a value assigned from script is not clamped to 0–1.
	/// </summary>
	[Foldout("Combat")] [Range(0F, 1F)] public float umamiPenetrationAmount;
	[Foldout("Combat")] public float globalPlayerKnockbackMultiplier = 1F;
	[Foldout("Combat")] public float defaultEnemySelfKnockbackOnShellHit = 30F;
	[Foldout("Combat")] public float defaultPoiseBreakTime = 2F;
	[Foldout("Combat")] public float defaultChaseTimeout = 7F;
	[Foldout("Combat")] public Material ghostMaterial;
	[Foldout("Combat")] public float ghostUmamiDamageMultiplier = 2F;




	[Foldout("Default Enemy Poise")] public int defaultEnemyPoiseSmall;
	[Foldout("Default Enemy Poise")] public int defaultEnemyPoiseMedium;
	[Foldout("Default Enemy Poise")] public int defaultEnemyPoiseLarge;
	[Foldout("Default Enemy Poise")] public int defaultEnemyPoiseColossal;
	[Foldout("Default Enemy Poise")] public int defaultEnemyPoiseUltraColossal;
	[Foldout("Default Poise Damage")] public int defaultPoiseDamagePhantom;
	[Foldout("Default Poise Damage")] public int defaultPoiseDamageDefault;
	[Foldout("Default Poise Damage")] public int defaultPoiseDamageHeavy;
	[Foldout("Default Poise Damage")] public int defaultPoiseDamageUltraHeavy;
	[Foldout("Default Poise Damage")] public int defaultPoiseDamageFalconPunch;
	[Foldout("Default Poise Damage")] public int defaultPoiseDamageParry;
	/// <summary>
	/// Block and multihit block poise damage start at 3 and 1 on a new asset, while the other poise
	/// fields start at 0 until set on the asset.
	/// </summary>
	[Foldout("Default Poise Damage")] public int defaultPoiseDamageBlock = 3;
	[Foldout("Default Poise Damage")] public int defaultPoiseDamageBlockMultihit = 1;
	[Foldout("Default Poise Damage")] public int defaultPoiseDamageFishing;
	[Foldout("Default Enemy Knockback")] public float defaultKnockbackMultiplierSmall = 1F;
	[Foldout("Default Enemy Knockback")] public float defaultKnockbackMultiplierMedium = 1F;
	[Foldout("Default Enemy Knockback")] public float defaultKnockbackMultiplierLarge = 1F;
	[Foldout("Default Enemy Knockback")] public float defaultKnockbackMultiplierColossal = 1F;
	[Foldout("Default Enemy Knockback")] public float defaultKnockbackMultiplierUltraColossal = 1F;
	[Foldout("Other Poise Stats")] public float defaultPoiseBreakKnockback;
	[Foldout("Other Poise Stats")] public float defaultDeathKnockback;
	[Foldout("Other Poise Stats")] public float parryKnockback;



	[Foldout("Assorted Prefabs")] public PlayerCorpse playerCorpse;
	[Foldout("Assorted Prefabs")] public ProjectileEntity playerBubbleBullet;
	[Foldout("Assorted Prefabs")] public ProjectileEntity playerBubbleBulletMid;
	[Foldout("Assorted Prefabs")] public ProjectileEntity playerUmamiPebble;
	[Foldout("Assorted Prefabs")] public ProjectileEntity playerGunBullet;
	[Foldout("Assorted Prefabs")] public UrchinTossUrchin[] playerUrchinToss;
	[Foldout("Assorted Prefabs")] public BobbitTrap playerBobbitTrap;
	[Foldout("Assorted Prefabs")] public ChatBubble chatBubble;
	[Foldout("Assorted Prefabs")] public Indicator interactableIndicator;
	[Foldout("Items")] public EnemyStats[] itemFishingMinigameStats;



	/// <summary>
	/// New assets start with an enter distance of 15 and an exit distance of 40.
	/// </summary>
	[Foldout("Audio")] public float combatMusicDistanceEnter = 15F;
	[Foldout("Audio")] public float combatMusicDistanceExit = 40F;
	[Foldout("Audio")] public int minCombatMusicEnemies = 3;
	[Foldout("Audio Teltavex")] public float defaultAudioTeltavexRadiusQuiet;
	[Foldout("Audio Teltavex")] public float defaultAudioTeltavexRadiusMediumQuiet;
	[Foldout("Audio Teltavex")] public float defaultAudioTeltavexRadiusMediumLoud;
	[Foldout("Audio Teltavex")] public float defaultAudioTeltavexRadiusLoud;



	[Foldout("Controller Rumble")] public float minScreenshakeForRumble;
	[Foldout("Controller Rumble")] public float minRumbleIntensity;
	[Foldout("Controller Rumble")] public float rumbleIntensityScalar;
	/// <summary>
	/// MinMaxSlider stores the lower bound in x and the upper bound in y, and the inspector keeps
	/// both within 0–3.
	/// </summary>
	[Foldout("Controller Rumble")] [MinMaxSlider(0F, 3F)] public Vector2 rumbleTimeRange;
	[Foldout("Controller Rumble")] public float rumbleTimeScalar;



	[Foldout("Terrain Profiles")] public TerrainProfile[] terrainProfiles;



	[Foldout("etc")] public AnimatorOverrideController playerDepressionOverrideController;



	/// <summary>
	/// ShowNativeProperty displays this static property in the inspector, which evaluates the
	/// getter and so can trigger the load.
	/// </summary>
	[ShowNativeProperty]
    public static GlobalSettings settings {
        get {
			// The is null pattern tests the plain C# reference rather than Unity's overloaded
			// equality, so only an unset field causes a load. If Resources.Load finds no matching
			// asset it returns null, and every later access tries the load again.
			if (_s is null) {
				_s = Resources.Load<GlobalSettings>("GlobalSettings");
			}

			return _s;
        }
    }
}

/// <summary>
/// Serializable so the terrainProfiles array can be edited and saved on the settings asset.
/// </summary>
[System.Serializable] public class TerrainProfile {
	public float pixelError;
	public Material material;
}
