/*
 * Debug actions that change the current save's inventory and wallet, the player's health, nearby
 * enemies, debug setting flags and the game's time scale. Awake caches the Rewired player helper
 * and fills the god mode, fork and health labels from the current save. The fork and health
 * handlers rebuild their labels after every change, so the text follows the inventory counts. Many
 * handlers hide the cursor and force the pause menu closed before they act.
 */
using System;
using System.Collections;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DebugPanel : MenuWindow
{
	/// <summary>
	/// Exposes the cached Rewired player helper; only this class and subclasses can replace it.
	/// </summary>
	public ReInput.PlayerHelper input
	{
		get
		{
			return this._input;
		}
		protected set
		{
			this._input = value;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// SetForkLevelText and SetHealthLevelText read CrabFile.current, so a save must already be
		// loaded when this window wakes.
		this.input = ReInput.players;
		// Starts as disabled whatever the GameManager state is; only ToggleGodMode rewrites this
		// label afterwards.
		this.godmodeText.text = "God Mode: disabled";
		this.SetForkLevelText();
		this.SetHealthLevelText();
	}

	protected void OnEnable()
	{
		this.RefreshOcclusionCullingText();
	}

	public void Socialism()
	{
		CrabFile.current.inventoryData.wallet.AddCurrency(InventoryData.CURRENCY.Clips, 10000, true);
	}

	public void Socialism2()
	{
		CrabFile.current.inventoryData.wallet.AddCurrency(InventoryData.CURRENCY.UmamiCrystals, 50, true);
	}

	public void GiveAllItems()
	{
		CrabFile.current.inventoryData.MaxInv();
	}

	public void GiveAllPassengers()
	{
		CrabFile.current.inventoryData.MaxStowaways();
	}

	public void GiveAllCostumes()
	{
		CrabFile.current.inventoryData.MaxCostumes();
	}

	public void GiveShell()
	{
		DebugManager.instance.GiveShell();
	}

	public void GiveAllUmamiTechniques()
	{
		CrabFile.current.inventoryData.MaxUmamiTechniques();
	}

	public void UpgradeAllAdaptations()
	{
		// Walks adaptation values 0 through 7 by casting the index. Unowned slots (amount 0) are
		// skipped, so nothing new is granted. Owned ones rise by one, capped at 3: 2 becomes 3,
		// and 3 stays 3.
		for (int i = 0; i < 8; i++)
		{
			if (CrabFile.GetAdaptation((Adaptation)i).GetInventorySlot().amount != 0)
			{
				CrabFile.GetAdaptation((Adaptation)i).GetInventorySlot().amount = Mathf.Min(3, CrabFile.GetAdaptation((Adaptation)i).GetInventorySlot().amount + 1);
			}
		}
	}

	public void DowngradeAllAdaptations()
	{
		for (int i = 0; i < 8; i++)
		{
			// Owned adaptations drop by one but never below 1, so this never removes one: 3
			// becomes 2, and 1 stays 1.
			if (CrabFile.GetAdaptation((Adaptation)i).GetInventorySlot().amount != 0)
			{
				CrabFile.GetAdaptation((Adaptation)i).GetInventorySlot().amount = Mathf.Max(1, CrabFile.GetAdaptation((Adaptation)i).GetInventorySlot().amount - 1);
			}
		}
	}

	public void GiveAllSkills()
	{
		// The tab is switched before it is fetched. If tab 2 is not a SkillTreeWindow, the cast
		// gives null and no flag is set.
		GUIManager.instance.pauseMenu.SetTab(2);
		SkillTreeWindow skillTreeWindow = GUIManager.instance.pauseMenu.tabs[2] as SkillTreeWindow;
		if (skillTreeWindow)
		{
			skillTreeWindow.isDebug = true;
		}
	}

	public void WarpToShell()
	{
		GameManager.instance.SetCursor(false);
		GUIManager.instance.ForceClosePauseMenu();
		// Each debug flag is set before the matching Open call.
		GUIManager.instance.MSSMenuManager.isDebug = true;
		GUIManager.instance.MSSMenuManager.Open();
		GUIManager.instance.MSSMenuManager.teleportPanel.isDebug = true;
		GUIManager.instance.MSSMenuManager.teleportPanel.Open();
	}

	public void ToggleNoClipCam()
	{
		GameManager.instance.ToggleNoClipMode();
		GUIManager.instance.ForceClosePauseMenu();
	}

	public void UnKillAllEnemies()
	{
		GameManager.instance.SetCursor(false);
		LevelDirector.instance.ReloadGameLevels();
		GUIManager.instance.ForceClosePauseMenu();
	}

	public void ToggleGameplayScenes()
	{
		DebugSettings.settings.IgnoreGameplaySceneLoading = !DebugSettings.settings.IgnoreGameplaySceneLoading;
		// KillPlayer also hides the cursor and closes the pause menu.
		this.KillPlayer();
	}

	public void KillPlayer()
	{
		GameManager.instance.SetCursor(false);
		GUIManager.instance.ForceClosePauseMenu();
		// Deals twice the starting health, more than the full starting pool; with startingHealth
		// 10 that is 20 damage.
		Player.singlePlayer.TakeDamage(Player.singlePlayer.startingHealth * 2f);
	}

	public void HealPlayer()
	{
		// The equipped shell's health is reset first, and only when a shell is worn; the player's
		// own health is reset either way.
		if (Player.singlePlayer.HasEquippedShell)
		{
			Player.singlePlayer.equippedShell.ResetHealth();
		}
		Player.singlePlayer.InitializeHealth();
		GameManager.instance.SetCursor(false);
		GUIManager.instance.ForceClosePauseMenu();
	}

	public void HealNearbyEnemies()
	{
		foreach (Enemy enemy in Enemy.allEnemies)
		{
			// Only enemies strictly closer than 40 units are healed. KillNearbyEnemies uses a
			// wider radius of 100.
			if (Vector3.Distance(enemy.transform.position, Player.singlePlayer.transform.position) < 40f)
			{
				enemy.Heal(10000f, false);
			}
		}
	}

	public void ToggleSessionTimer()
	{
		DebugSettings.settings.showSessionTimer = !DebugSettings.settings.showSessionTimer;
		GUIManager.instance.HUD.RefreshHUD();
	}

	public void ToggleFPS()
	{
		DebugSettings.settings.EnableFpsCounter = !DebugSettings.settings.EnableFpsCounter;
		// Each flag is flipped on its own. If they ever differ, a toggle swaps which one is on
		// rather than turning both on or off.
		DebugSettings.settings.EnableFpsSmiler = !DebugSettings.settings.EnableFpsSmiler;
	}

	public void ToggleJukebox()
	{
		DebugSettings.settings.EnableJukebox = !DebugSettings.settings.EnableJukebox;
	}

	public void ToggleOcclusionCulling()
	{
		CameraController.instance.cam.useOcclusionCulling = !CameraController.instance.cam.useOcclusionCulling;
		this.RefreshOcclusionCullingText();
	}

	public void RefreshOcclusionCullingText()
	{
		this.occlusionCullText.text = "this doesnt work anymore!";
	}

	public void KillNearbyEnemies()
	{
		foreach (Enemy enemy in Enemy.allEnemies)
		{
			if (Vector3.Distance(enemy.transform.position, Player.singlePlayer.transform.position) < 100f)
			{
				enemy.MegaDamage();
			}
		}
	}

	public void ToggleGodMode()
	{
		GameManager.instance.ToggleGodmode();
		// The label is taken from GameManager's state after the toggle, not from a local flag.
		if (GameManager.instance.IsGodMode())
		{
			this.godmodeText.text = "God Mode: enabled";
		}
		else
		{
			this.godmodeText.text = "God Mode: disabled";
		}
		GameManager.instance.SetCursor(false);
		GUIManager.instance.ForceClosePauseMenu();
	}

	public void UnlockAllMSS()
	{
		CrabFile.current.inventoryData.UnlockAllMSS();
	}

	public void MaxStowawayTraining()
	{
		// Sets training to the last index of the carry limit table; a table of length 4 gives 3.
		CrabFile.current.inventoryData["StowawayTraining"].amount = Player.singlePlayer.stats.stowawayCarryLimit.Length - 1;
	}

	public void DiscoverAllShells()
	{
		CrabFile.current.inventoryData.DiscoverAllShells();
	}

	public void DiscoverAndInsureAllShells()
	{
		CrabFile.current.inventoryData.InsureAllShells();
	}

	public void AddOneFork()
	{
		// Forks are capped at 5 here and floored at 0 in LoseOneFork. Unlock checks and the label
		// refresh still run when the count did not change.
		if (CrabFile.current.inventoryData["SpentRelic"].amount < 5)
		{
			CrabFile.current.inventoryData.AdjustAmount("SpentRelic", 1);
		}
		GameManager.events.CheckUnlocks();
		this.SetForkLevelText();
	}

	public void SetForkLevelText()
	{
		// The prefix is joined directly onto the count, e.g. "Fork: (3/5)".
		this.forklevel.text = this.frokPrefix + string.Format("({0}/{1})", CrabFile.current.inventoryData["SpentRelic"].amount, 5);
	}

	public void ChangeHeartkelpPouch(int amount)
	{
		CrabFile.current.inventoryData.AdjustAmount("Heartkelp Sprout", amount);
	}

	public void LoseOneFork()
	{
		if (CrabFile.current.inventoryData["SpentRelic"].amount > 0)
		{
			CrabFile.current.inventoryData.AdjustAmount("SpentRelic", -1);
		}
		GameManager.events.CheckUnlocks();
		this.SetForkLevelText();
	}

	public void AddOneHealth()
	{
		// Whole bloodstars are capped at 10 here and floored at 0 in LoseOneHealth.
		if (CrabFile.current.inventoryData["BloodstarWhole"].amount < 10)
		{
			CrabFile.current.inventoryData.AdjustAmount("BloodstarWhole", 1);
		}
		this.SetHealthLevelText();
	}

	public void LoseOneHealth()
	{
		if (CrabFile.current.inventoryData["BloodstarWhole"].amount > 0)
		{
			CrabFile.current.inventoryData.AdjustAmount("BloodstarWhole", -1);
		}
		this.SetHealthLevelText();
	}

	public void SetHealthLevelText()
	{
		this.healthLevel.text = string.Format("{0} ({1}/{2})", this.healthPrefix, CrabFile.current.inventoryData["BloodstarWhole"].amount, 10);
	}

	public void Add5Hooks()
	{
		GameManager.instance.SetCursor(false);
		GUIManager.instance.ForceClosePauseMenu();
		Player.singlePlayer.AddBarbedHooks(5);
	}

	public void UmamiCharge(int amount)
	{
		// Both values are read before any change. A positive amount adds the currently required
		// whorls and stops. Zero or a negative amount, when at least one husk exists, removes
		// fibArray[husk count] whorls and then adjusts the husks by amount; zero leaves the husks
		// unchanged.
		int num = CrabFile.current.inventoryData.CurrentRequiredWhorls();
		int num2 = CrabFile.current.inventoryData["WhorlHusk"].amount;
		if (amount > 0)
		{
			CrabFile.current.inventoryData.AdjustAmount("OldWorldWhorl", num);
			return;
		}
		if (CrabFile.current.inventoryData["WhorlHusk"].amount > 0)
		{
			CrabFile.current.inventoryData.AdjustAmount("OldWorldWhorl", -InventoryData.fibArray[num2]);
			CrabFile.current.inventoryData.AdjustAmount("WhorlHusk", amount);
		}
	}

	public void ToggleSoakMode()
	{
		// Compares within 0.01 because the scale is a float. Near 1 it goes to 10; any other
		// value, such as 50 from BigSoak, goes back to 1.
		if (Math.Abs(GameManager.instance.modifiedTimeScale - 1f) < 0.01f)
		{
			GameManager.instance.SetTimeScale(10f);
		}
		else
		{
			GameManager.instance.SetTimeScale(1f);
		}
		GUIManager.instance.ForceClosePauseMenu();
	}

	public void EngageBigSoak()
	{
		// The coroutine holds 50x for ten real seconds. CatchTimeScale is a separate, later reset
		// to 1, scheduled through Invoke.
		base.StartCoroutine(this.BigSoak());
		base.Invoke("CatchTimeScale", 1000f);
		GUIManager.instance.ForceClosePauseMenu();
	}

	public void CatchTimeScale()
	{
		GameManager.instance.SetTimeScale(1f);
	}

	public IEnumerator BigSoak()
	{
		GameManager.instance.SetTimeScale(50f);
		// WaitForSecondsRealtime ignores time scale, so the boost lasts ten wall-clock seconds
		// however fast the game runs.
		yield return new WaitForSecondsRealtime(10f);
		GameManager.instance.SetTimeScale(1f);
		yield break;
	}

	public void SetPanelActive(bool active)
	{
	}

	public TextMeshProUGUI godmodeText;

	public TextMeshProUGUI healthLevel;

	public string healthPrefix = "Health: ";

	public TextMeshProUGUI forklevel;

	/// <summary>
	/// Joined without a separator before the "(n/5)" count.
	/// </summary>
	public string frokPrefix = "Fork: ";

	private Event pressed;

	/// <summary>
	/// Backing field for the input property.
	/// </summary>
	protected ReInput.PlayerHelper _input;

	public TextMeshProUGUI occlusionCullText;
}
