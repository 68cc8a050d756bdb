/*
 * Fills the paged list with one ItemButtonFlag per junk slot that is non-null, has a positive
 * amount and is neither an adaptation nor a stowaway. It then selects the first list element, if
 * there is one, before the base spawn runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryList : PagedButtonList
{
	protected override void SpawnCapsules()
	{
		for (int i = 0; i < CrabFile.current.inventoryData.junk.Count; i++)
		{
			InventoryData.InventorySlot junkItem = CrabFile.current.inventoryData.junk[i];
			if (junkItem != null && junkItem.amount > 0 
				// These are always spawned in the horde inventory list
				&& !(junkItem.LookupItem() is AdaptationCollectable) && !(junkItem.LookupItem() is StowawayCollectable))
			{
				var capsule = SpawnCapsule() as ItemButtonFlag;
				capsule.Initialize(this, junkItem);
				capsule.gameObject.name += i.ToString();
			}
		}
		if(listElements.Count > 0)
			_startingSelectedObject = listElements[0];
		base.SpawnCapsules();
	}
}
