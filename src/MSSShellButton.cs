/*
 * A shell entry in the teleport panel that passes its index to the parent TeleportPanel, either to
 * select that shell or to teleport to it. It can also show an icon for shops listed at that shell.
 */
using UnityEngine;

using UnityEngine.UI;

using System.Collections.Generic;

using TMPro;



public class MSSShellButton : ButtonFlag

{
	public int index;

	public TeleportPanel teleportPanel;

    public Image shopIndicator;
    public void SelectMSS()
	{
		// The panel is looked up in the parent hierarchy on first use, so the Inspector field can
		// be left empty.
		if (!teleportPanel)
		{
			teleportPanel = GetComponentInParent<TeleportPanel>();
		}
		teleportPanel.SelectMSS(index);
	}

	public void Teleport()
	{
		if (!teleportPanel)
		{
			teleportPanel = GetComponentInParent<TeleportPanel>();
		}
		teleportPanel.MssButton(index);
	}

    public void EnableShopIndicators(List<ShopDataBase> shops)
    {
        if (shops == null || shops.Count == 0)
        {
            DisableAllShopIndicators();
            return;
        }
        // Only the first shop's warp icon is shown, however many shops are given. A null or empty
        // list hides the indicator.
        if (shops.Count > 0)
        {
            shopIndicator.gameObject.SetActive(true);
            shopIndicator.sprite = shops[0].warpNotificationIcon;
            return;
        }
        shopIndicator.gameObject.SetActive(false);
    }

    public void DisableAllShopIndicators()
    {
        shopIndicator.gameObject.SetActive(false);
    }
}
