/*
 * A zone entry in the teleport panel. Selecting it sets the panel's zone selection and copies this
 * button's label into the header text and its outline. It also refreshes the umami crystal counter
 * for zoneLevel from the current save and records this button as the panel's previous zone button.
 * A click from controller or keyboard defers zone setup on the panel by one frame. Shop icons are
 * shown or hidden as on the shell buttons.
 */
using UnityEngine;

using UnityEngine.UI;

using System.Collections.Generic;

using TMPro;

using System.Collections;


public class MSSZoneButton : ButtonFlag

{
	public TeleportPanel.ZoneSelection zoneSelection;

	public Level zoneLevel;

	public TeleportPanel teleportPanel;
    public Image shopIndicator;
    
	
    public void SelectZone()
	{
		if (!teleportPanel)
		{
			teleportPanel = GetComponentInParent<TeleportPanel>();
		}
		teleportPanel.SetSelection(zoneSelection);
		teleportPanel.header.text = label.text;
		teleportPanel.headerOutline.text = label.text;
		teleportPanel.umamiCrystalTotalCounter.Refresh(CrabFile.current, zoneLevel);
		teleportPanel.previousZoneButton = gameObject;
	}

	/// <summary>
	/// Waits one frame before asking the panel to initialize its selection.
	/// </summary>
	private IEnumerator InitTabSelectionNextFrame()
	{
		yield return null;
		teleportPanel.InitializeSelection();
		yield break;
	}

    /// <summary>
    /// teleportPanel is not looked up here, so it must already be assigned or filled in by an
    /// earlier SelectZone. Mouse clicks do nothing.
    /// </summary>
    public void ButtonClicked()
    {
		if (GUIManager.instance.controllerOrKeyboardInUse)
		{
            // The coroutine is started on the panel, so it runs under the panel's lifetime rather
            // than this button's.
            teleportPanel.StartCoroutine(teleportPanel.InitZoneSelectionNextFrame());
        }
    }
    public void DisableAllShopIndicators()
    {
        shopIndicator.gameObject.SetActive(false);
    }

    public void EnableShopIndicators(List<ShopDataBase> shops)
    {
        if(shops == null || shops.Count == 0)
        {
            DisableAllShopIndicators();
            return;
        }
        // Only the first shop's icon is shown. A null or empty list has already hidden the
        // indicator above.
        if (shops.Count > 0)
        {
            shopIndicator.gameObject.SetActive(true);
            shopIndicator.sprite = shops[0].warpNotificationIcon;
            return;
        }
        shopIndicator.gameObject.SetActive(false);
    }
}
