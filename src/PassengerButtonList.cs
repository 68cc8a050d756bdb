/*
 * Fills the passenger picker with one button for each held or equipped stowaway slot. It skips the
 * empty placeholder and, outside debug mode, one named stowaway. While spawning it counts buttons
 * up to the one matching startingSelection, so the list can open on that button's page with it
 * selected. The base SpawnCapsules does the paging with the page chosen here.
 */
using UnityEngine;
using UnityEngine.UI;


public class PassengerButtonList : PagedButtonList
{
	public PassengerMenu passengerMenu;
	public StowawaySize selectedSize;
	public StowawayCollectable startingSelection;

	public void SetStartingSelection(StowawayCollectable startingCapsule)
	{
		startingSelection = startingCapsule;
	}

	protected override void SpawnCapsules()
	{
		PassengerButtonFlag selected = null;
		int selectedPage = 0;

		foreach (InventoryData.InventorySlot slot in CrabFile.current.inventoryData.passengers)
		{
			if(slot != null )
			{
				if (slot.name == InventoryData.EmptyStowawayName || !DebugSettings.settings.debugBuildSettings.debugMode && slot.name == "Stowaway_UR")
					continue;
				StowawayCollectable c = (StowawayCollectable)slot.LookupItem();
				bool equipped = PassengerManager.instance.IsStowawayEquipped(c);
				
				if (slot.amount > 0 || equipped)
				{
					// selectedPage stops growing once a match is set, so it ends as the 1-based
					// position of the match. For example, it is 7 when the match is the seventh
					// button.
					if (selected == null)
                    {
                        selectedPage++;
                    }
					PassengerButtonFlag b = SpawnCapsule() as PassengerButtonFlag;
					b.Initialize(slot, passengerMenu);
					if (startingSelection)
					{
						if (b.inventoryStowaway.LookupItem() == startingSelection)
						{
							selected = b;
						}
					}
				}
			}
		}

		if (selected)
		{
			// Converts the 1-based position to a 0-based page. With a 3x2 grid and the match as
			// the seventh button, (7-1)/6 gives page 1.
			currentPage = ((selectedPage - 1) / (maxGridWidth * maxGridHeight));

			_startingSelectedObject = selected.button;
			GUIManager.instance.SetSelectedObject(GetStartingSelectedObject().gameObject);
		}
		else
		{
			currentPage = 0;
		}

		base.SpawnCapsules();
	}

	public void UpdateStowawayButtons()
	{
		// Marks every passenger button in the list as equipped, then refreshes the weight counter.
		foreach (Selectable s in listElements)
		{
			PassengerButtonFlag b = s.GetComponent<PassengerButtonFlag>();
			if (b)
			{
				b.SetEquipped(true);
			}
		}
		passengerMenu.SetWeight();
	}
}
