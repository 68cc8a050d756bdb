/*
 * Fills one detail panel (name text, description text and icon) for whatever the UI selects: shop
 * items, costumes, skill nodes, collectables and adaptations, stowaway slots, training entries,
 * player stats and shells. Most Set overloads begin with Clear, which blanks both texts, hides the
 * icon and closes the shell popup, and the panel also clears itself whenever it is enabled. Inputs
 * of the shell type are routed into Set(Shell), which either hands the shell to the popup or shows
 * its collectable icon. The stat display wraps numbers read from the single player's stat block in
 * rich-text colour tags.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIThumbnailWindow : MonoBehaviour {

	public TextMeshProUGUI displayName;
	public TextMeshProUGUI description;
	
	public Image icon;
	public Material skillMaterial;

	public bool isAdaptationUpgradeWindow;

	public Sprite[] statThumbnails;

	public bool isStatusMenu;

	public ShellPopup shellPopup;

	public Image blankImage;

	void OnEnable() {
		Clear();
	}

	public void Set(ShopItem shopItem)
	{
		// Shell collectables go through their prefab so that the shell overload handles them;
		// everything else uses the collectable overload.
		if (shopItem.item is ShellCollectable)
        {
			Set(((ShellCollectable)shopItem.item).GetShellPrefab());
        }
		else
        {
			Set(shopItem.item);
		}
		// Applied after the item's own text, so a non-empty override replaces its description.
		if (!string.IsNullOrEmpty(shopItem.descriptionOverride))
		{
			description.text = LocalizedText.GetText(shopItem.descriptionOverride);
		}
	}

	/// <summary>
	/// Overwrites all three panel fields directly; the material is reset so that one set by an
	/// adaptation or skill does not carry over.
	/// </summary>
	public void Set(CostumeCollectable costume) {
		icon.enabled = true;
		icon.sprite = costume.GetIcon();
		displayName.text = LocalizedText.GetText(costume.displayName);
		description.text = LocalizedText.GetText(costume.summaryIndex);
		icon.material = null;
	}

	public void Set(SkillTreeData data){
		if (data != null) {
			icon.enabled = true;
			icon.sprite = data.displayImage;
			displayName.text = LocalizedText.GetText(data.buttonLabel);
			description.text = LocalizedText.GetText(data.displayTitle);
			// Skill icons are drawn with the shared skillMaterial, which Clear and the other
			// overloads reset to null.
			icon.material = skillMaterial;
		}
		else
			Clear();
	}

	public void SetAdaptationSlot(CollectableItemData item){
		Set(item);
	}

	public void Set(CollectableItemData item) {
		// An item whose name index is empty is treated like an empty slot and goes to the else
		// branch.
		if (item != null && item.GetNameIndex () != "") {
			Clear ();
			if (item is ShellCollectable) {
				Set (((ShellCollectable)item).GetShellPrefab ());
				return;
			}
			icon.enabled = true;
			// Adaptations draw their icon through a material with no sprite. The upgrade window
			// shows the next name and the level-1 description, because the conditional inside that
			// branch always yields 1.
			AdaptationCollectable adaptation = item as AdaptationCollectable;
			if (adaptation != null) {
				icon.sprite = null;
				icon.material = adaptation.GetIconMaterial ();

				if (isAdaptationUpgradeWindow) {
					displayName.text = adaptation.GetNextLocalizedName();
					description.text = adaptation.GetLocalizedDescForSpecificLevel(isAdaptationUpgradeWindow ? 1 : 0);
				}
				else {
					displayName.text = adaptation.GetLocalizedName();
					description.text = adaptation.GetLocalizedDesc();
				}
			}
			else {
				displayName.text = item.GetLocalizedName ();
				description.text = item.GetLocalizedDesc ();
				icon.sprite = item.GetIcon ();
				icon.material = null;
			}
		} else {
			// Empty adaptation slots get placeholder text; other empty inputs leave the panel
			// blank.
			Clear();
			if (item is AdaptationCollectable) {
				displayName.text = LocalizedText.GetText("NoTech_Header");
				description.text = LocalizedText.GetText("NoTech_Description");
			}
		}
	}

	public void SetPassengerSlot(CollectableItemData passengerItem)
	{
		// Empty stowaway slots show their own placeholder texts instead of staying blank.
		if (passengerItem != null && passengerItem.GetNameIndex () != "")
		{
			Clear();
			Set(passengerItem);
		}
		else
		{
			Clear();
			displayName.text = LocalizedText.GetText("NoStowaway_Header");
			description.text = LocalizedText.GetText("NoStowaway_Description");
		}
	}

	public void Set(PassengerTrainingMenuData data) {
		if (data != null) {
			// Training entries use their text as given, without localization, and leave the sprite
			// unchanged.
			displayName.text = data.displayName;
			description.text = data.description;
			icon.enabled = true;
		}
		else
			Clear();
	}
	
	/// <summary>
	/// Separator inserted between a stat's localized description and its breakdown line.
	/// </summary>
	public string doubleLineBreak = "\n\n";

	/// <summary>
	/// Single-argument form; it makes the same call with a potential of 0.
	/// </summary>
	public void SetStatDisplay(int x)
	{
		SetStatDisplay(x, 0);
	}

	public void SetStatDisplay(int x, int potential = 0)
	{
		// x is cast straight to StatBlock.StatType and also indexes statThumbnails, so the
		// thumbnail order must follow the enum order.
		StatBlock.StatType statType = (StatBlock.StatType) x;

		Clear();

		// The affix line starts a new paragraph. When the player has extra points in this stat,
		// the value is wrapped in a highlight colour that affixCloseString closes. For VIT this
		// gives two breaks, the opening tag, the health total, "</color> " and the health label.
		string affixString = "\n\n";
		string affixCloseString = " ";
		int affixValue = Player.singlePlayer.playerStatBlock.GetExtraStatTotal(statType);
		if (affixValue > 0)
		{
			affixString += "<color=#e8ff3d>";
			affixCloseString = "</color> ";
		}

		switch (statType)
		{
			case StatBlock.StatType.VIT:
				displayName.text = LocalizedText.GetText("VIT");
				description.text = LocalizedText.GetText("VIT_DESCRIPTION");
				affixString += Player.singlePlayer.playerStatBlock.CalculateTotalHealth(Player.singlePlayer.stats.statBlockValues.VITScale, potential) + affixCloseString + LocalizedText.GetText("STAT_DESC_HEALTH");
				break;
			case StatBlock.StatType.DEF:
				displayName.text = LocalizedText.GetText("DEF");
				description.text = LocalizedText.GetText("DEF_DESCRIPTION");
				// Defence becomes a resist fraction computed from the stat total plus potential,
				// shown as a rounded percentage; for example, 0.253 becomes 25%.
				affixString += Mathf.RoundToInt(StatBlock.GetResistFromDef(Player.singlePlayer.playerStatBlock.GetStatTotal(statType) + potential) * 100) + "%" + affixCloseString
					+ LocalizedText.GetText("STAT_DESC_DAMAGERESIST");
				break;
			case StatBlock.StatType.ATK:
				displayName.text = LocalizedText.GetText("ATK");
				description.text = LocalizedText.GetText("ATK_DESCRIPTION");
				affixString += Mathf.RoundToInt(Player.singlePlayer.playerStatBlock.CalculateDamageMod(StatBlock.StatType.ATK, Player.singlePlayer.stats.statBlockValues.ATKScale, potential) * 100) + "%" + affixCloseString
					+ LocalizedText.GetText("STAT_DESC_PHYSICALDAMAGE");
				break;
			case StatBlock.StatType.MSG:
				displayName.text = LocalizedText.GetText("MSG");
				description.text = LocalizedText.GetText("MSG_DESCRIPTION");
				affixString += Mathf.RoundToInt(Player.singlePlayer.playerStatBlock.CalculateDamageMod(StatBlock.StatType.MSG, Player.singlePlayer.stats.statBlockValues.MSGScale, potential) * 100) + "%" + affixCloseString
					+ LocalizedText.GetText("STAT_DESC_UMAMIDAMAGE");
				break;
			case StatBlock.StatType.RES:
				displayName.text = displayName.text = LocalizedText.GetText("RES");
				description.text = LocalizedText.GetText("RES_DESCRIPTION");
				// Resistance shows two values: the rounded damage-prevention amount, then, on a
				// new line, the affliction-buildup reduction as a negative percentage.
				affixString += Mathf.RoundToInt(Player.singlePlayer.playerStatBlock.GetResReduction(Player.singlePlayer.stats.statBlockValues.RESScale, potential)) + affixCloseString
				    + LocalizedText.GetText("STAT_DESC_DAMAGEPREVENTION") + "\n-" + Mathf.RoundToInt(Player.singlePlayer.playerStatBlock.GetResReduction(Player.singlePlayer.stats.resAfflictionReduction, potential) * 100) + "%"
					+ affixCloseString + LocalizedText.GetText("STAT_DESC_AFFLICTIONBUILDUP");
				break;
			default:
				// Any int that does not map to one of the five handled stat types throws, after
				// the panel has already been cleared.
				throw new ArgumentOutOfRangeException();
		}

		string statIcon = StowawayCollectable.GetStatIconString(statType);
		string iconAndTextSpacing = StowawayCollectable.GetStatColorString(statType) + statIcon + "</color></b> ";
		// Final description: localized text, the separator, the stat's coloured icon, the numeric
		// breakdown, then the affix line.
		description.text += doubleLineBreak + iconAndTextSpacing + GetStatBreakdown(statType, potential) + affixString;
		

		icon.sprite = statThumbnails[Mathf.Clamp(x, 0, statThumbnails.Length)];
		icon.enabled = true;
	}
	
	/// <summary>
	/// Builds "total (base + extra) ", adding potential to both the total and the base; the base
	/// turns purple when potential is positive and is white otherwise. With a total of 12, base 10,
	/// extra 2 and potential 3, it gives 15 (13 + 2).
	/// </summary>
	public string GetStatBreakdown(StatBlock.StatType t, float potential){
		string potColor = "<color=white>";
		if (potential > 0f) {
			potColor = "<color=#9766F0>";
		}

		return (Player.singlePlayer.playerStatBlock.GetStatTotal(t) + potential).ToString() + " (" + potColor + (Player.singlePlayer.playerStatBlock.GetStatBaseTotal(t) + potential).ToString() + "</color> + <color=#e8ff3d>" +
		       Player.singlePlayer.playerStatBlock.GetExtraStatTotal(t) + "</color>) ";
	}

	public void SetLockedPassenger(){
		Clear();
		displayName.text = LocalizedText.GetText("Locked_Stowaway_Header");
		description.text = LocalizedText.GetText("Locked_Stowaway_Description");
	}

	/// <summary>
	/// With a shellPopup assigned, the popup shows the shell and the panel icon is hidden;
	/// otherwise the shell collectable's icon is shown when it has one.
	/// </summary>
	public void Set(Shell shell)
	{
		if (shell != null) {
			Clear();
			var stats = shell.stats;
			if (shellPopup)
			{
				shellPopup.OpenPopup(shell);
				icon.enabled = false;
			}
			else
			{
				var shellSprite = stats.shellCollectable.GetIcon();
				if (shellSprite)
				{
					icon.sprite = shellSprite;
					icon.enabled = true;
				}
				else
				{
					icon.enabled = false;
				}
			}

			displayName.text = stats.localizedDisplayName;
            // The status menu blanks the description for shells flagged to hide it there.
            if (isStatusMenu && shell.stats.hideDescriptionInStatusMenu)
            {
                description.text = "";
            }
            else
            {
                description.text = stats.GetFullDescription();
            }
		} else {
			// A null shell shows the empty-shell placeholder texts.
			Clear();
			displayName.text = LocalizedText.GetText("NoShell_Header");
			description.text = LocalizedText.GetText("NoShell_Description");
		}
	}

	/// <summary>
	/// Generic entry that takes raw localization keys; the icon is shown only when a sprite is
	/// given.
	/// </summary>
	public void Set(Sprite sprite, string nameIndex, string descIndex){
		Clear ();

		icon.sprite = sprite;
		icon.enabled = sprite != null;
		displayName.text = LocalizedText.GetText(nameIndex);
		description.text = LocalizedText.GetText(descIndex);
	}

	/// <summary>
	/// Resets every field the Set methods write and closes the shell popup if one is assigned.
	/// </summary>
	public void Clear() {
		if (shellPopup)
		{
			shellPopup.ClosePopup();
		}
		
		displayName.text = "";
		description.text = "";
		icon.enabled = false;
		icon.sprite = null;
		icon.material = null;
	}
}
