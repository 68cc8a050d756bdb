/*
 * Drives the in-game heads-up display: health, shell, umami and affliction bars, stowaway slots,
 * currency counters, compass, enemy and boss health bars, tutorial side prompts and demo-mode
 * helpers. In gameplay scenes, Start calls RefreshHUD once. After that, Update polls
 * Player.singlePlayer every frame to sync shell warnings, prompts, afflictions, counters, the
 * compass and enemy bars. Game events subscribed in OnEnable push shell equips, unlock checks,
 * platform or language changes and umami technique use into the matching setters. Currency keeps a
 * target and a displayed value: the Update*Text methods set the target ints, and UpdateCurrency
 * moves the shown numbers toward them while DOTween slides the counters in and out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PelbeLia;
using DG.Tweening;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Random = UnityEngine.Random;

public class HUDManager : MonoBehaviour
{
    // Animator parameter strings
    const string activeParam = "Active";
    /// <summary>
    /// Drives the shell ability panel; Update sets it false every frame while no shell is equipped,
    /// and UpdateShellAbilityUsable recomputes it.
    /// </summary>
    const string openParam = "Open";
    /// <summary>
    /// SetShell sets this on bottomLeftAnim, so the bottom-left cluster follows whether a shell is
    /// worn.
    /// </summary>
    const string shellEquippedParam = "ShellEquipped";
	public Canvas canvas;

    [BoxGroup("Bars")]
    public UIBar healthBar;
    [BoxGroup("Bars")]
    public UIBar shellBar;

    [BoxGroup("Shell")]
    public Image shellIcon;

    [BoxGroup("Bars")]
    public Animator bottomLeftAnim;
    
    [BoxGroup("Shell")]
    public Animator shellAbilityAnim;
    [BoxGroup("Shell")]
    public GameObject shellAbilityIconHolder;
    [BoxGroup("Shell")]
    public TextMeshProUGUI shellAbilityName;
    [BoxGroup("Shell")]
    public TextMeshProUGUI shellAbilityPrompt;
    [BoxGroup("Shell")]
    public TextMeshProUGUI shellDEF;

    /// <summary>
    /// One Image per stowaway slot; UpdatePassengers walks this array, so its length sets how many
    /// slots are drawn, however many stowaways are active.
    /// </summary>
    [BoxGroup("Stowaways")]
    public Image[] passengers;
    [BoxGroup("Stowaways")]
    public Sprite noPassengerSprite;
    [BoxGroup("Stowaways")]
    public Color defaultStowawayColor;

    [BoxGroup("Bars")]
    public UIBar armorRegenBar;
    [BoxGroup("Bars")]
    public MultiUIBar umamiBar;
    /// <summary>
    /// Shown only with a shell equipped and Housewarming unlocked; SetShell fills it to 100, or to
    /// 0 once the shell's housewarming has been used.
    /// </summary>
    [BoxGroup("Bars")]
    public MultiUIBar housewarmingUmamiBar;
    [BoxGroup("Bars")]
    public GameObject umamiChargeHolder;

    [BoxGroup("AfflictionBars")]
    public UIBar fearAfflictionBar;
    [BoxGroup("AfflictionBars")]
    public UIBar gunkAfflictionBar;
    [BoxGroup("AfflictionBars")]
    public UIBar poisonAfflictionBar;
    [BoxGroup("AfflictionBars")]
    public UIBar hypnosisAfflictionBar;
    [BoxGroup("AfflictionBars")]
    public UIBar scourAfflictionBar;
    [BoxGroup("AfflictionBars")]
    public UIBar bleachAfflictionBar;
    
    [BoxGroup("Shell")]
    public GameObject shellWarning;

    [BoxGroup("Transforms")]
    public Transform enemyHealthBarTF;
    [BoxGroup("Transforms")]
    public Transform npcChatBubblesTF;
    [BoxGroup("Transforms")]
    public Transform bossHealthBarTF;
    [BoxGroup("Transforms")]
    public Transform interactablesTF;

    [BoxGroup("Prefabs")]
    public GameObject bossHealthBarPrefab;
    [BoxGroup("Prefabs")]
    public GameObject enemyHealthBarPrefab;

    /// <summary>
    /// The last bar made by SpawnBossHealthBar; SetEnemyHealthBars toggles its debug text together
    /// with the enemy bars.
    /// </summary>
    [BoxGroup("Prefabs")]
    [ReadOnly]
    public BossHealthBar activeBossHealthBar;
    
    /// <summary>
    /// Every bar from SpawnEnemyHealthBar is added here and nothing in this class removes entries,
    /// so destroyed bars stay in the list and are skipped by the null check in SetEnemyHealthBars.
    /// </summary>
    protected List<EnemyHealthBar> enemyHealthBars = new List<EnemyHealthBar>();

    [BoxGroup("Counters")]
    public TextMeshProUGUI clipsText;
    [BoxGroup("Counters")]
    public TextMeshProUGUI addedClipsText;
    [BoxGroup("Counters")]
    public TextMeshProUGUI umamiCrystalText;
    [BoxGroup("Counters")] 
    public TextMeshProUGUI drinkText;
    [BoxGroup("Counters")] 
    public TextMeshProUGUI fishinglineText;
    [BoxGroup("Counters")] 
    public GameObject drinkObject;
    [BoxGroup("Counters")] 
    public GameObject fishingLineObject;
    [BoxGroup("Counters")] 
    public Image drinkImage;

    /// <summary>
    /// Slid horizontally by UpdateCurrency: x = -215 while showing, 0 while hidden.
    /// </summary>
    [BoxGroup("Counters")]
    public RectTransform clipsCounterRect, umamiCounterRect;

    [BoxGroup("Notifications")]
    public Notification tutorialNotification;
    [BoxGroup("Notifications")]
    public Notification itemNotification;

    [BoxGroup("Umami Technique")]
    public GameObject umamiAbilityObject;
    [BoxGroup("Umami Technique")]
    public Image umamiAbilityIcon;
    [BoxGroup("Umami Technique")]
    public Image umamiAbilitySwapIcon;
    [BoxGroup("Umami Technique")]
    public GameObject umamiAbilitySwapOption;
    [BoxGroup("Umami Technique")]
    public TextMeshProUGUI umamiAbilityPrompt;
    [BoxGroup("Umami Technique")]
    public TextMeshProUGUI umamiAbilitySwapPrompt;
    [BoxGroup("Umami Technique")]
    public Animator umamiTechniques;

    [BoxGroup("Misc")]
    public Animator autosaveWheel;
    public GameObject loadingPrompt;

    [BoxGroup("Compass")]
    public Transform compassTransform, compassRose, compassArrow;
    [BoxGroup("Compass")]
    public Transform[] NSEW;
    [BoxGroup("Compass")]
    public CompassIcon compassIconPrefab, compassCorpseIcon;

    [BoxGroup("Tutorial")]
    [Required]
    public Transform tutorialPromptContainer;
    [BoxGroup("Tutorial")]
    [Required]
    public TutorialSidePrompt tutorialSidePromptPrefab;

    [BoxGroup("Demo")]
    public TextMeshProUGUI demoTimer;
    [BoxGroup("Demo")]
    public TextMeshProUGUI skipToBossFight;
    /// <summary>
    /// Static, so it outlives this HUD instance; once DisableFlyingToBoss sets it, the skip prompt
    /// and the teleport stay off for the rest of the session.
    /// </summary>
    public static bool teleportedToBossAlready;
	
    bool debugBars;

    /// <summary>
    /// While true, UpdateEnemyHealthBars re-applies bar visibility every frame, so bars follow
    /// their entities' active state.
    /// </summary>
    public bool enemyBarsActive;

    /// <summary>
    /// Cleared in Start for gameplay scenes; while it is false, TestFlyToBossDemo does nothing even
    /// past the 60 second mark.
    /// </summary>
    [ReadOnly]
    public static bool enableBossSkip;

    /// <summary>
    /// When true, UpdateCompass spins the north reference and makes the arrow spring three times
    /// faster.
    /// </summary>
    [HideInInspector]
    public bool compassUnderMagnet;
	private void Awake()
	{
		// Placeholder until SetCurrency writes the real formatted amount.
		clipsText.text = "0";
	}

	private void OnEnable()
	{
		// Each subscription here has a matching removal in OnDisable; keeping the two lists in
		// step stops events reaching a disabled HUD.
		GameManager.events.OnUnlockCheck += SetBarbedHooks;
        GameManager.events.OnShellEquipped += SetShell;
        GameManager.events.OnUmamiTechniqueUsed += FlashUmamiTechniques;
        GameManager.events.OnPlatformChanged += UpdateShellAbilityText;
        GameManager.events.OnLanguageChanged += UpdateShellAbilityText;
    }

	private void OnDisable()
	{
		GameManager.events.OnUnlockCheck -= SetBarbedHooks;
        GameManager.events.OnShellEquipped -= SetShell;
        GameManager.events.OnUmamiTechniqueUsed -= FlashUmamiTechniques;
        GameManager.events.OnPlatformChanged -= UpdateShellAbilityText;
        GameManager.events.OnLanguageChanged -= UpdateShellAbilityText;
    }

	/// <summary>
	/// A title-canvas HUD skips all setup. In the main menu scene (build index 0) the HUD hides
	/// itself. Otherwise the HUD is refreshed from the current save.
	/// </summary>
	private void Start() {
		// Skip start for the title canvas
		if (StartScreen.instance != null) {
			return;
		}
		// Reset before the scene check, so each gameplay load starts with the boss skip disabled.
		enableBossSkip = false;
		// Skip start if the scene is the main menu
		if (SceneManager.GetActiveScene().buildIndex == 0) {
			gameObject.SetActive(false);
			return;
		}

		RefreshHUD();
	}

    /// <summary>
    /// Shared across instances; holds 0 or 1 and selects which of the two equipped umami slots is
    /// current.
    /// </summary>
    public static int currentUmamiTechIndex = 0;
    /// <summary>
    /// Flips the index: 0 gives 1 and 1 gives 0, so it only fits exactly two slots.
    /// </summary>
    public static int nonCurrentUmamiTechIndex {
        get {
            return 1-currentUmamiTechIndex;
        }
    }
    public Sprite summonShellSprite;
    public Color summonShellColor;

	/// <summary>
	/// Pulls currency, fishing line visibility, stowaways, umami bars and technique icons from
	/// CrabFile.current and the player without animation. It then shows the session timer only if
	/// debug settings ask for it, and dismisses any pending item notification.
	/// </summary>
	public void RefreshHUD()
	{
        SetCurrency();
        // Passes null because SetBarbedHooks ignores its argument and reads only the Fishing
        // unlock.
        SetBarbedHooks(null);
        UpdatePassengers();
        // The player check comes first, so a missing player short-circuits before HasEquippedShell
        // is read.
        housewarmingUmamiBar.gameObject.SetActive(Player.singlePlayer && Player.singlePlayer.HasEquippedShell && CrabFile.current.unlocks[SkillTreeUnlocks.Housewarming].unlocked);
        umamiChargeHolder.SetActive(CrabFile.current.unlocks[SkillTreeUnlocks.BasicUmamiTraining].unlocked);
        UpdateUmamiTechniqueIcons();

		// Demo mode
		bool demoTimerIsActive =
			DebugSettings.settings.showSessionTimer;

		demoTimer.gameObject.SetActive(demoTimerIsActive);

		itemNotification.Dismiss();
	}

	public void ResetHUD()
	{
		// Only side prompts are cleared; bars and counters keep their values until the next
		// RefreshHUD.
		DestroyAllTutorialSidePrompts();
	}

	private void Update() {
		if (Player.singlePlayer) {
            bool isShellBroken = !Player.singlePlayer.HasEquippedShell;
            
        
            
            // BROLLMODE suppresses the broken-shell warning entirely.
            shellWarning.SetActive(DebugSettings.settings.BROLLMODE ? false : isShellBroken);

            // Without a shell, the ability panel is forced closed every frame, overriding whatever
            // UpdateShellAbilityUsable last set.
            if (isShellBroken) {
                shellAbilityAnim.SetBool(openParam, false);
            }

            // The umami prompt is hidden while blocking; it is only touched when the prompt's active
            // state differs from the non-blocking state.
            if (umamiAbilityPrompt.gameObject.activeSelf != !Player.singlePlayer.blocking)
            {
                umamiAbilityPrompt.gameObject.SetActive(!Player.singlePlayer.blocking);
            }

            // Tutorial prompts show while input is enabled, and also during a spear throw.
            // Comparing before setting avoids a SetActive call every frame.
            bool active = Player.singlePlayer.inputEnabled || Player.singlePlayer.throwingSpear;

            if (tutorialPromptContainer.gameObject.activeSelf != active) {
                tutorialPromptContainer.gameObject.SetActive(active);
            }
        }

		// These run every frame whether or not a player exists; SetAffliction returns early
		// without one, and UpdateCompass needs the camera and light controllers.
		UpdateAllAfflictions();
		UpdateCurrency();
		UpdateCompass();

        UpdateEnemyHealthBars();
	}

  /// <summary>
  /// T (through GameManager.DevKeyDown) toggles the bars. Otherwise, while the bars are on,
  /// SetEnemyHealthBars runs again each frame, so newly spawned or disabled enemies are picked up.
  /// </summary>
  void UpdateEnemyHealthBars()
  {
      if (GameManager.DevKeyDown(KeyCode.T))
      {
         SetEnemyHealthBars(!enemyBarsActive);
         debugBars = !enemyBarsActive;
      }
      else if (enemyBarsActive)
      {
         SetEnemyHealthBars(enemyBarsActive);
      }
  }

  /// <summary>
  /// A bar is shown only when choice is true and its entity exists and is active and enabled; its
  /// debug text follows the same flag.
  /// </summary>
  public void SetEnemyHealthBars(bool choice) {
        CameraController.instance.cam.ResetWorldToCameraMatrix();
        enemyBarsActive = choice;
        for (int i = 0; i < enemyHealthBars.Count; i++) {
            // Destroyed bars compare equal to null in Unity and are skipped.
            if (enemyHealthBars[i]) {
                bool activate = choice && enemyHealthBars[i].entity && enemyHealthBars[i].entity.isActiveAndEnabled;
                enemyHealthBars[i].gameObject.SetActive(activate);
                enemyHealthBars[i].debugText.gameObject.SetActive(activate);
            }
        }
      // The boss bar itself is never hidden here, only its debug text.
      if (activeBossHealthBar)
      {
         activeBossHealthBar.debugText.gameObject.SetActive(choice);
      }
    }

	/// <summary>
	/// Called with the elapsed session time; nothing happens in the first 60 seconds or while
	/// enableBossSkip is false. After that, pressing Select in demo mode moves the player to
	/// worldPoints[4] of the first level manager. In The Shallows, the skip prompt is shown until
	/// that teleport happens.
	/// </summary>
	public void TestFlyToBossDemo(TimeSpan time) {
		if (time.TotalSeconds > 60) {
			if (!enableBossSkip) {
				return;
			}
			//Fly to Boss key is being pressed
			if (!teleportedToBossAlready && DebugSettings.settings.debugBuildSettings.demoModeActive && GUIManager.uiInputPlayer.GetButtonDown("Select")) {
				//fly to boss arena
				Player.singlePlayer.transform.position = LevelDirector.instance.levelManagers[0].worldPoints[4].transform.position;
				DisableFlyingToBoss();
			}

			if (!teleportedToBossAlready && !skipToBossFight.gameObject.activeSelf && CrabFile.current.locationData.currentLevel == Level.TheShallows) {
				skipToBossFight.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Latches the static flag, so both branches in TestFlyToBossDemo stay off from then on.
	/// </summary>
	public void DisableFlyingToBoss() {
		teleportedToBossAlready = true;
		skipToBossFight.gameObject.SetActive(false);
	}

	// For non-hot paths
	public void SetTimerTime(TimeSpan time) {
		// Uses the default TimeSpan form, e.g. 65 seconds shows as 00:01:05.
		demoTimer.text = time.ToString();
	}

	private void UpdateCompass() {
		if (CameraController.instance && LightController.instance) {
            // The rose's Z rotation is the negated signed angle about world up, from the camera's
            // forward (through ZeroY) to north. For example, north 90 degrees right of the camera
            // gives a Z of -90, which turns the rose's top to the right.
            Vector3 NS = LightController.instance.north.forward;
            // Under the magnet, the reference direction spins about Y at 10000 degrees per second
            // of game time, so the rose whirls.
            if(compassUnderMagnet){
                NS = Quaternion.Euler(0,Time.time*10000, 0) * LightController.instance.north.forward;
            }
			// north roughly toward positive Z
			compassRose.localEulerAngles = new Vector3(0f, 0, -Vector3.SignedAngle((CameraController.instance.cam.transform.forward).ZeroY(), NS, Vector3.up));

			// The arrow springs toward the rose rather than snapping, using unscaled time so it
			// still moves with timeScale at 0; the rate is 15 under the magnet and 5 otherwise.
			compassArrow.up = Util.SpringLerp(compassArrow.up, compassRose.up, Time.unscaledDeltaTime * (compassUnderMagnet ? 15 : 5));

			// Points the corpse icon at the latest corpse; the target is not cleared when no
			// corpse exists.
			if (PlayerCorpse.currentCorpse) {
				compassCorpseIcon.target = PlayerCorpse.currentCorpse.gameObject;
			}

			// Keeps each NSEW transform pointing world up, so it stays upright while the rose
			// turns under it.
			for (int i = 0; i < NSEW.Length; i++) {
				NSEW[i].transform.up = Vector3.up;
			}
		}
	}

	/// <summary>
	/// Icons are parented to the compass and start centred; each hides once it is farther than
	/// maxDistance from its target.
	/// </summary>
	public CompassIcon AddCompassIcon(GameObject target, Sprite sprite, float maxDistance) {
		CompassIcon icon = Instantiate<CompassIcon>(compassIconPrefab, compassTransform);
		icon.target = target;
		icon.icon.sprite = sprite;
		icon.maxDistanceBeforeHiding = maxDistance;
		icon.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
		return icon;
	}

	// Health Bar
	public void UpdateStatusEffects() {
		healthBar.UpdateStatusEffects();
	}

	// Shell Bar functions

	public void NewShellDiscovered(Sprite icon) {
        // BROLLMODE suppresses both the notification and its sound.
        if (DebugSettings.settings.BROLLMODE) {
            return;
        }
		itemNotification.Play(LocalizedText.GetText("Notif_NewShellDiscovered", true), false, icon);
		AudioManager.PlayOneShot("UI/ShellAbility/UI_ShellAbilityDiscover", CameraController.instance.cam.transform.position);
	}

	public void NotifyShellDamaged() {
        if (DebugSettings.settings.BROLLMODE) {
            return;
        }
		itemNotification.Play(LocalizedText.GetText("Notif_ShellDamaged", true));
		AudioManager.PlayOneShot("UI/UI_Warning_Shell_Low", CameraController.instance.cam.transform.position);
	}
    
    // Stowaway functions
    public void UpdatePassengers() {
        for (int i = 0; i < passengers.Length; i++)
        {   
            if (PassengerManager.instance.activeStowaways.Count > i) {    
                if (PassengerManager.instance.activeStowaways[i] != null && PassengerManager.instance.activeStowaways[i].name != InventoryData.EmptyStowawayName) {
                    SetPassengerSprite(i);
                    continue;
                }
            }
            
            SetPassengerSpriteEmpty(i);
        }
    }
    /// <summary>
    /// Tints the slot by shell state on every call: white with a shell, black without. It skips the
    /// pop animation when the sprite is unchanged, so repeated refreshes don't restart it. A new
    /// sprite starts at double scale with its outline on, and the scale curve runs on GUIManager's
    /// coroutine.
    /// </summary>
    public void SetPassengerSprite(int i) {
        var passengerData = InventoryData.LookupEquippedStowaway(i);
        if (passengerData == null) {
            return;
        }
        var sprite = passengerData.GetIcon();
        
        // Missing sprite from enum
        if (sprite == null) {
            // Execution continues after logging, so a null icon can still be assigned below.
            Teltavex.LogError("Stowaway DATA FOR: " + passengerData + " not found");
        }

        passengers[i].color = Player.singlePlayer.HasEquippedShell ? Color.white : Color.black;
        
        if (passengers[i].sprite == sprite) {
            return;
        }

        passengers[i].sprite = sprite;
        passengers[i].transform.localScale = Vector3.one * 2;
        passengers[i].GetComponent<NicerOutline>().enabled = true;
        
        GUIManager.instance.StartCoroutine(GUIManager.instance.ApplyScaleCurve(passengers[i].transform, GUIManager.instance.scaleUpCurve, 1));
    }

    /// <summary>
    /// Unlike SetPassengerSprite, this always restarts the scale curve, even when the slot was
    /// already empty.
    /// </summary>
    public void SetPassengerSpriteEmpty(int i) {
        passengers[i].sprite = noPassengerSprite;
        passengers[i].color = defaultStowawayColor;
        passengers[i].transform.localScale = Vector3.one;
        passengers[i].GetComponent<NicerOutline>().enabled = false;

        GUIManager.instance.StartCoroutine(
            GUIManager.instance.ApplyScaleCurve(passengers[i].transform, GUIManager.instance.scaleUpCurve, 1));
    }

	// Umami
    public void UpdateUmamiTechniqueIcons() {
        if (!Player.singlePlayer) {
            return;
        }
        // With no techniques the whole widget hides; the swap option appears only when at least
        // two are known.
        int techniquesCount = CrabFile.current.CountUmamiTechniques();
        umamiAbilityObject.SetActive(techniquesCount > 0);
        umamiAbilitySwapOption.SetActive(techniquesCount > 1);
        SwapUmamiTechniques(currentUmamiTechIndex > 0);
        if (Player.singlePlayer.EquippedUmamiAttackValid(0)) {
            umamiAbilityIcon.gameObject.SetActive(true);
            umamiAbilityIcon.enabled = true;
            umamiAbilityIcon.material = Player.singlePlayer.EquippedUmamiAttack(0).GetAttackData.iconMaterial;
            // The icon dims to half grey at half alpha when the player can't pay the technique's
            // umami cost.
            umamiAbilityIcon.color = Player.singlePlayer.HasUmami(Player.singlePlayer.EquippedUmamiAttack(0).GetAttackData.umamiCost) ? Color.white : new Color(0.5f,0.5f,0.5f,0.5f);
        } else {
            umamiAbilityIcon.enabled = false;
        }
        if (Player.singlePlayer.EquippedUmamiAttackValid(1) && Player.singlePlayer.EquippedUmamiAttack(1) && Player.singlePlayer.EquippedUmamiAttack(1).GetAttackData) {
            umamiAbilitySwapIcon.enabled = true;
            umamiAbilitySwapIcon.material = Player.singlePlayer.EquippedUmamiAttack(1).GetAttackData.iconMaterial;
            umamiAbilitySwapIcon.color = Player.singlePlayer.HasUmami(Player.singlePlayer.EquippedUmamiAttack(1).GetAttackData.umamiCost) ? Color.white : new Color(0.5f,0.5f,0.5f,0.5f);
        } else {
            umamiAbilitySwapIcon.enabled = false;
        }

        // The swap prompt needs more than one technique, plus a valid attack with data in the
        // non-current slot.
        umamiAbilitySwapPrompt.enabled = techniquesCount > 1 && Player.singlePlayer.EquippedUmamiAttack(nonCurrentUmamiTechIndex) && Player.singlePlayer.EquippedUmamiAttack(nonCurrentUmamiTechIndex).GetAttackData;


        // The main prompt is enabled only if the active umami attack is affordable.
        if (Player.singlePlayer.umamiAttack) {
            umamiAbilityPrompt.enabled =
                Player.singlePlayer.HasUmami(Player.singlePlayer.umamiAttack.umamiCost);
        }
        else {
            umamiAbilityPrompt.enabled = false;
        }
    }

    public void SwapUmamiTechniques(bool swapped) {
        umamiTechniques.SetBool("Swapped", swapped);
    }
    public void FlashUmamiTechniques() {
        umamiTechniques.Play("Flash");
    }

	// Initialize Statbars with a static health
	public void InitStatBars(int health, int shell, int umami) {
		healthBar.Initialize(health);

		// The same shell value sets both the shell bar and the armor regen bar, so the two start
		// in step.
		shellBar.Initialize(shell);
		armorRegenBar.Initialize(shell);

		umamiBar.Initialize(umami);
	}
    
	/// <summary>
	/// Called with null when a shell is removed: the shell bars hide, and only
	/// UpdateShellAbilityUsable runs after that. With a shell, the bars take startingHealth as the
	/// maximum and health as the current value. The int casts drop fractions, e.g. 37.9 becomes 37.
	/// </summary>
	public void SetShell(Shell shell) {
		// Toggling the Shell Unique UI
		shellBar.gameObject.SetActive(shell != null);
        armorRegenBar.gameObject.SetActive(shell != null);
        housewarmingUmamiBar.gameObject.SetActive(shell != null && CrabFile.current.unlocks[SkillTreeUnlocks.Housewarming].unlocked);
        bottomLeftAnim.SetBool(shellEquippedParam, shell != null);

        UpdatePassengers();

		if (shell)
        {
            // Full (100) until the shell's housewarming has been used, then empty.
            housewarmingUmamiBar.Initialize(100, shell.housewarmingUsed ? 0 : 100);
            shellBar.Initialize((int)shell.startingHealth, (int)shell.health);
			armorRegenBar.Initialize((int)shell.startingHealth, (int)shell.health);
            UpdateShellAbilityText();
            shellIcon.sprite = shell.stats.shellCollectable.GetIcon();
            StartCoroutine(GUIManager.instance.ApplyScaleCurve(shellIcon.transform, GUIManager.instance.scaleUpCurve, 1));
        }

        UpdateShellAbilityUsable(shell);
    }

    public void UpdateShellAbilityText() {
	    if (Player.singlePlayer == null) {
		    return;
	    }
        // Refreshes only when the equipped shell has an umami ability; otherwise the old text is
        // left as it was.
        if (Player.singlePlayer.HasEquippedShell && Player.singlePlayer.equippedShell.stats.umamiAbility) {
            shellAbilityName.text = LocalizedText.GetText("PROMPT_SHELLABILITY", true) + LocalizedText.GetText(Player.singlePlayer.equippedShell.stats.umamiAbility.displayName, true);
            // The parent is switched off and on, then both layouts are rebuilt immediately, so the
            // new text's size is applied in this frame.
            shellAbilityName.transform.parent.gameObject.SetActive(false);
            shellAbilityName.transform.parent.gameObject.SetActive(true);
            shellDEF.text = Player.singlePlayer.equippedShell.stats.defStat.ToString() ?? "";

            LayoutRebuilder.ForceRebuildLayoutImmediate(shellAbilityName.rectTransform);
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)shellAbilityAnim.transform.parent);
		}
	}

	public void UpdateShellAbilityUsable(Shell shell) {
        // The panel opens only for a shell whose ability has a ShellTech other than None, and only
        // once ShellAbility is unlocked. A ShellGun opens it without that unlock.
        shellAbilityAnim.SetBool(openParam, shell && shell.stats.umamiAbility && shell.stats.umamiAbility.shellTech != TechHolder.ShellTech.None && (CrabFile.current.unlocks[SkillTreeUnlocks.ShellAbility].unlocked || shell is ShellGun));
        
        UmamiAttack shellAttack = null;
		// Bug squashed before this was a thing, but just in case
		if (shell && shell.stats.umamiAbility) {
			shellAttack = shell.stats.umamiAbility;
		}

        if (shellAttack) {
            // The ability counts as startable if the player can pay its cost, or if Housewarming
            // is unlocked and this shell hasn't used it yet.
            bool hasUmamiToInitiate = Player.singlePlayer.HasUmami(shellAttack.umamiCost) || (shell && CrabFile.current.unlocks[SkillTreeUnlocks.Housewarming].unlocked && !shell.housewarmingUsed);
            // When the ability can't be started, the name dims to half RGB with alpha 1; e.g. (1,
            // 0.6, 0.2) becomes (0.5, 0.3, 0.1).
            shellAbilityName.color = hasUmamiToInitiate ? shellAttack.color : new Color(shellAttack.color.r * 0.5f, shellAttack.color.g * 0.5f, shellAttack.color.b * 0.5f);
        }
        else {
            // Without an ability the prompt text is hidden; this method never turns it back on.
            shellAbilityPrompt.gameObject.SetActive(false);
        }
    }

	public void Autosave() {
		autosaveWheel.gameObject.SetActive(true);
		autosaveWheel.Play("Save");
	}

	/// <summary>
	/// Polled every frame from Update, with one call per affliction bar.
	/// </summary>
	private void UpdateAllAfflictions()
	{
		SetAffliction(HitEvent.AFFLICTIONTYPE.FEAR);
        SetAffliction(HitEvent.AFFLICTIONTYPE.GUNK);
        SetAffliction(HitEvent.AFFLICTIONTYPE.VENOM);
        SetAffliction(HitEvent.AFFLICTIONTYPE.HYPNOSIS);
        SetAffliction(HitEvent.AFFLICTIONTYPE.SCOUR);
        SetAffliction(HitEvent.AFFLICTIONTYPE.BLEACH);
	}

    /// <summary>
    /// An affliction with an active timed effect shows that effect's remaining fraction as a
    /// percentage, in the alternate colour (e.g. 0.42 remaining shows 42). Otherwise the bar shows
    /// the build-up value in the normal colour. Venom has only the build-up form.
    /// </summary>
    public void SetAffliction(HitEvent.AFFLICTIONTYPE affliction) {
        if (Player.singlePlayer is null) {
            return;
        }
        
        if(affliction == HitEvent.AFFLICTIONTYPE.FEAR) {
			if (Player.singlePlayer.currentFear != null) {
				fearAfflictionBar.SetAltColor();
				SetAfflictionBar(fearAfflictionBar, Player.singlePlayer.currentFear.percentageRemaining * 100);
			} else {
				fearAfflictionBar.ResetColor();
                SetAfflictionBar(fearAfflictionBar, Player.singlePlayer.fearAffliction);
			}
            return;
        }
        if (affliction == HitEvent.AFFLICTIONTYPE.GUNK) {
			if (Player.singlePlayer.gunked) {
				gunkAfflictionBar.SetAltColor();
				SetAfflictionBar(gunkAfflictionBar, Player.singlePlayer.currentGunk.percentageRemaining * 100);
            } else {
				gunkAfflictionBar.ResetColor();
                SetAfflictionBar(gunkAfflictionBar, Player.singlePlayer.gunkAffliction);
            }
            return;
        }
        if (affliction == HitEvent.AFFLICTIONTYPE.VENOM) {
			SetAfflictionBar(poisonAfflictionBar, Player.singlePlayer.venomAffliction);
            return;
        }
        if (affliction == HitEvent.AFFLICTIONTYPE.SCOUR) {
			if (Player.singlePlayer.scoured) {
				scourAfflictionBar.SetAltColor();
				SetAfflictionBar(scourAfflictionBar, Player.singlePlayer.currentScour.percentageRemaining * 100);
			} else {
				scourAfflictionBar.ResetColor();
                SetAfflictionBar(scourAfflictionBar, Player.singlePlayer.scourAffliction);
			}
            return;
        }
		if (affliction == HitEvent.AFFLICTIONTYPE.HYPNOSIS) {
			if (Player.singlePlayer.hypnotized) {
				hypnosisAfflictionBar.SetAltColor();
				SetAfflictionBar(hypnosisAfflictionBar, Player.singlePlayer.currentHypnosis.percentageRemaining * 100);
			} else {
				hypnosisAfflictionBar.ResetColor();
				SetAfflictionBar(hypnosisAfflictionBar, Player.singlePlayer.hypnosisAffliction);
			}
			return;
		}
		if (affliction == HitEvent.AFFLICTIONTYPE.BLEACH) {
			if (Player.singlePlayer.bleached) {
				bleachAfflictionBar.SetAltColor();
				SetAfflictionBar(bleachAfflictionBar, Player.singlePlayer.currentBleach.percentageRemaining * 100);
			} else {
				bleachAfflictionBar.ResetColor();
				SetAfflictionBar(bleachAfflictionBar, Player.singlePlayer.bleachAffliction);
			}
			return;
		}

    }

	/// <summary>
	/// An amount of zero or below hides the bar. When a hidden bar reappears, it is first
	/// initialized with max 100 and the rounded amount, e.g. 37.6 gives Initialize(100, 38).
	/// SetAmount(37.6) then applies the exact value.
	/// </summary>
	private void SetAfflictionBar(UIBar bar, float amount) {
		if (amount <= 0f) {
			bar.gameObject.SetActive(false);
			return;
		}
		if (!bar.gameObject.activeSelf) {
			bar.gameObject.SetActive(true);
			bar.Initialize(100, Mathf.RoundToInt(amount));
		}

		bar.SetAmount(amount);
	}

    /// <summary>
    /// Each new bar is tracked in enemyHealthBars, so SetEnemyHealthBars can toggle it.
    /// </summary>
    public EnemyHealthBar SpawnEnemyHealthBar(Entity entity) {
        EnemyHealthBar enemyHealthBar = Instantiate<GameObject>(enemyHealthBarPrefab, enemyHealthBarTF).GetComponent<EnemyHealthBar>();
        enemyHealthBar.Initialize(entity);
        enemyHealthBars.Add(enemyHealthBar);
        return enemyHealthBar;
    }

    /// <summary>
    /// Older boss bars are only deactivated, not destroyed, so they remain children of
    /// bossHealthBarTF.
    /// </summary>
    public BossHealthBar SpawnBossHealthBar(Entity entity) {
        // make sure there is only 1 boss health bar at a time
        foreach (Transform child in bossHealthBarTF) {
            if (child != bossHealthBarTF) {
                child.gameObject.SetActive(false);
            }
        }

        BossHealthBar bar = Instantiate<GameObject>(bossHealthBarPrefab, bossHealthBarTF).GetComponent<BossHealthBar>();
        bar.Initialize(entity);
        activeBossHealthBar = bar;
        return bar;
    }

	/// <summary>
	/// The default -1 resyncs tempUmami straight from the wallet. Any other value counts up by
	/// exactly one, capped at the wallet amount: 5 with 8 in the wallet becomes 6. UpdateCurrency
	/// then shows the new value.
	/// </summary>
	public void UpdateUmamiText(int increment = -1) {
        if (CrabFile.current == null) {
            return;
        }

		if (increment == -1) {
			tempUmami = CrabFile.current.inventoryData.wallet.GetCurrencyAmount(InventoryData.CURRENCY.UmamiCrystals);
			return;
		}

		tempUmami = Mathf.Min(tempUmami + 1, CrabFile.current.inventoryData.wallet.GetCurrencyAmount(InventoryData.CURRENCY.UmamiCrystals));
	}
    
	/// <summary>
	/// tempClips always resyncs to the wallet. A positive amt also adds to the running +N gain
	/// text, which UpdateCurrency clears once the displayed count catches up.
	/// </summary>
	public void UpdateCurrencyText(int amt = -1) {
        if (!CrabFile.current) {
            return;
        }
        tempClips = CrabFile.current.inventoryData.wallet.clips;
        if (amt > 0) {
            tempAddedClips += amt;
            // The format groups thousands by the current culture, e.g. 12345 shows as 12,345 in
            // English.
            addedClipsText.text = "+" + string.Format("{0:#,###0}", Mathf.CeilToInt(tempAddedClips));
            addedClipsText.enabled = true;
        }
	}
    
	public void SetBarbedHooks(UnlockableData data) {
		if (CrabFile.current == null) {
			return;
		}
		// Only the Fishing unlock matters here; the data argument is not read.
		fishingLineObject.SetActive(CrabFile.current.unlocks[SkillTreeUnlocks.Fishing].unlocked);
    }

    public void UpdateDrinkText() {
        // The drink counter hides while healing is blocked.
        drinkObject.SetActive(!Player.singlePlayer.healBlocked);
        drinkText.text = Player.singlePlayer.healthyEggCount.ToString() ?? "";
    }
    Coroutine drinks;
    /// <summary>
    /// Stopping the previous run first keeps two flashes from fighting over the colour.
    /// </summary>
    public void FlashDrinkRed() {
        if (drinks != null) {
            StopCoroutine(drinks);
        }
        drinks = StartCoroutine(FlashDrinkRoutine());
    }

    IEnumerator FlashDrinkRoutine() {
        drinkImage.color = Color.red;
        float t = 0;
        while (t < 1) {
            // t rises by 3 per second of scaled time, so the red fades to white in about a third
            // of a second and freezes when timeScale is 0.
            t += Time.deltaTime * 3f;
            drinkImage.color = Color.Lerp(Color.red, Color.white, t);
            yield return null;
        }
        drinkImage.color = Color.white;
    }

	public void UpdateFishinglineText() {
		fishinglineText.text = Player.singlePlayer.barbedHooks.ToString() ?? "";
    }

    // New Currency UI
    int tempClips;
    /// <summary>
    /// tempClips and tempUmami are the targets written by UpdateCurrencyText and UpdateUmamiText.
    /// tempAddedClips is the +N gain, shown until the count catches up.
    /// </summary>
    int tempUmami;
    int tempAddedClips;

	// Displaying values while lerping
	float displayingClips;
	/// <summary>
	/// Shown values: clips ease toward tempClips, while umami jumps straight to tempUmami.
	/// </summary>
	float displayingUmami;

	// Counter tweening
	Sequence clipsSequence;
	Tweener clipsTweener;
	/// <summary>
	/// True from the start of the slide-in until the slide-back begins, so the slide-in isn't
	/// restarted each frame.
	/// </summary>
	bool clipsCounterShowing;

	Sequence umamiSequence;
	Tweener umamiTweener;
	bool umamiCounterShowing;


	// No lerping, for starting save file
	public void SetCurrency() {
		// Syncs the targets from the save, then copies them straight into the displayed values, so
		// a newly loaded file shows its totals with no count-up.
		UpdateUmamiText();
		UpdateCurrencyText();

		displayingClips = tempClips;
		displayingUmami = tempUmami;

		clipsText.text = string.Format("{0:#,###0}", Mathf.CeilToInt(displayingClips));
		umamiCrystalText.text = string.Format("{0:#,###0}", Mathf.CeilToInt(displayingUmami));
	}
    
	/// <summary>
	/// Runs each frame. While the clip target differs from the shown value, or the top window asks
	/// for microplastics, the counter slides in and the number counts up; when idle at zero it
	/// slides back. Umami follows the same pattern, but its value jumps directly, and any
	/// SkillTreeWindow on top also keeps it out.
	/// </summary>
	private void UpdateCurrency() {
		// Converting Clips
		if (!Mathf.Approximately(tempClips, displayingClips) || 
			GUIManager.instance.windowOnTop != null && 
			GUIManager.instance.windowOnTop &&  
			GUIManager.instance.windowOnTop.showMicroplastics) {

			// Sequence Trigger
			if (clipsTweener == null || !clipsTweener.IsActive() || !clipsTweener.IsPlaying()) {
				// A new slide-in starts only when no slide tween is playing and the counter isn't
				// already out. It takes 1 second with OutBack to x = -215 on unscaled time, and
				// the sequence then holds for 2.2 seconds.
				if (!clipsCounterShowing) {
					if (clipsTweener != null) {
						clipsTweener.Kill();
					}
					clipsTweener = clipsCounterRect.DOAnchorPosX(-215, 1f);
					clipsTweener.SetEase(Ease.OutBack);
					clipsTweener.SetUpdate(true);

					clipsSequence = DOTween.Sequence();
					clipsSequence.SetUpdate(true);

					clipsSequence.Append(clipsTweener);
					clipsSequence.AppendInterval(2.2f);
					clipsCounterShowing = true;
				}
			}
			//Converting currency
			if (displayingClips < tempClips) {
				// The step grows with the gap, at a floor of 10 per second. For a gap of 500 at
				// 1/60 s, 10 * (1/60) * 50 is about 8.3 per frame; for a gap of 5, 10 * (1/60) * 1
				// is about 0.17.
				displayingClips = Mathf.MoveTowards(displayingClips, tempClips, 10f * Time.unscaledDeltaTime * Mathf.Max((tempClips - displayingClips) * 0.1f,1));
			}
			//Stop converting
			if (displayingClips >= tempClips) {
				// Snaps exactly to the target and clears the gain, so the +N text restarts from
				// zero for the next pickup.
				displayingClips = tempClips;
				addedClipsText.enabled = false;
				tempAddedClips = 0;
			}

			clipsText.text = string.Format("{0:#,###0}", Mathf.CeilToInt(displayingClips));
		} else {
			// The counter slides back only when the shown clip count is zero and its hold sequence
			// has finished; with a non-zero count it stays out, and only the gain text is hidden.
			if (displayingClips == 0) {
				if (clipsSequence == null || !clipsSequence.IsActive() || !clipsSequence.IsPlaying()) {
					if (clipsCounterShowing) {
						clipsTweener = clipsCounterRect.DOAnchorPosX(0, 1f);
						clipsTweener.SetUpdate(true);
						clipsTweener.SetEase(Ease.InBack);
						clipsCounterShowing = false;
					}
				}
			} else {
				addedClipsText.enabled = false;
			}
		}
			
		// Converting Umami
		if (!Mathf.Approximately(tempUmami,displayingUmami) || 
			GUIManager.instance.windowOnTop &&
			(GUIManager.instance.windowOnTop.showUmamiCrystals||
			 GUIManager.instance.windowOnTop is SkillTreeWindow)) {
			// Sequence Trigger
			if (umamiTweener == null || !umamiTweener.IsActive() || !umamiTweener.IsPlaying()) {
				if (!umamiCounterShowing) {
					if (umamiTweener != null) {
						umamiTweener.Kill();
					}

					umamiTweener = umamiCounterRect.DOAnchorPosX(-215, 1f);
					umamiTweener.SetEase(Ease.OutBack);
					umamiTweener.SetUpdate(true);

					umamiSequence = DOTween.Sequence();
					umamiSequence.SetUpdate(true);

					// Umami waits 0.2 seconds before sliding in, then holds for 2 seconds,
					// slightly offset from the clips counter.
					umamiSequence.PrependInterval(0.2f);
					umamiSequence.Append(umamiTweener);
					umamiSequence.AppendInterval(2f);

					umamiCounterShowing = true;
				}
			}

			// No count-up for umami: the shown value jumps to the target.
			displayingUmami = tempUmami;
			umamiCrystalText.text = string.Format("{0:#,###0}", Mathf.CeilToInt(displayingUmami));
		} else {
			// Slides back only after the hold sequence finishes.
			if (umamiSequence == null || !umamiSequence.IsActive() || !umamiSequence.IsPlaying()) {
				if (umamiCounterShowing) {
					umamiTweener = umamiCounterRect.DOAnchorPosX(0, 1f);
					umamiTweener.SetEase(Ease.InBack);
					umamiTweener.SetUpdate(true);
					umamiCounterShowing = false;
				}
			}
		}

	}
    /// <summary>
    /// Respects the tutorialPopupsActive user setting. Extra prompts are created in reverse list
    /// order before the main one, so the main prompt is the last child added. In this overload
    /// every created prompt is tracked, whatever Init returns.
    /// </summary>
    public void SpawnTutorialSidePrompt(TutorialCollection.Tutorials tutorialType) {
        if (!UserSettings.GetBool("tutorialPopupsActive")) {
            return;
        }

        var popup = tutorialSidePromptPrefab.tutorialCollection.GetPopup(tutorialType);

        if (popup == null) {
            return;
        }

        if (popup.extraSidePrompts != null) {
            for (var index = popup.extraSidePrompts.Count - 1; index >= 0; index--) {
                var extras = popup.extraSidePrompts[index];
                var newPrompt = Instantiate(tutorialSidePromptPrefab, tutorialPromptContainer);
                newPrompt.Init(extras, this);
                sidePrompts.Add(newPrompt);
            }
        }
        var sidePrompt = Instantiate(tutorialSidePromptPrefab, tutorialPromptContainer);
        sidePrompt.Init(popup, this);
        sidePrompts.Add(sidePrompt);
        
    }

    /// <summary>
    /// Same as the enum overload, but it takes the data directly and keeps in sidePrompts only
    /// prompts whose Init returns true.
    /// </summary>
    public void SpawnTutorialSidePrompt(TutorialData tutorial) {
        if (!UserSettings.GetBool("tutorialPopupsActive")) {
            return;
        }

        if (tutorial.extraSidePrompts != null) {
            for (var index = tutorial.extraSidePrompts.Count - 1; index >= 0; index--) {
                var prompt = tutorial.extraSidePrompts[index];
                var newPrompt = Instantiate(tutorialSidePromptPrefab, tutorialPromptContainer);
                if (newPrompt.Init(prompt, this)) {
                    sidePrompts.Add(newPrompt);
                }
            }
        }
        var sidePrompt = Instantiate(tutorialSidePromptPrefab, tutorialPromptContainer);
        if (sidePrompt.Init(tutorial, this)) {
            sidePrompts.Add(sidePrompt);
        }
    }

    private List<TutorialSidePrompt> sidePrompts = new List<TutorialSidePrompt>();
    
    /// <summary>
    /// Entries already destroyed elsewhere are skipped, and the list is emptied afterwards, so no
    /// destroyed prompt stays listed.
    /// </summary>
    public void DestroyAllTutorialSidePrompts() {
        for (int i = 0; i < sidePrompts.Count; i++) {
            if (sidePrompts[i] != null) {
                Destroy(sidePrompts[i].gameObject);
            }
        }
        sidePrompts.Clear();
    }

    /// <summary>
    /// Re-initializes only the health bar, with the value truncated to int.
    /// </summary>
    public void RefreshUIBars(float health) {
		healthBar.Initialize((int)health);
	}

    /// <summary>
    /// Static shortcut that reaches this HUD through GUIManager.instance, so it needs a GUIManager
    /// with a HUD assigned.
    /// </summary>
    public static void SetLoadingPrompt(bool status) {
        GUIManager.instance.HUD.loadingPrompt.SetActive(status);
    }
}
