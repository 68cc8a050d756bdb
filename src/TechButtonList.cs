/*
 * Builds the technique list for one equip slot of a TechMenu. OnEnable runs Initialize before the
 * base enable. SpawnCapsules makes a TechButtonFlag for each owned adaptation in the save's umami
 * attack list before the base spawn step. The starting selection goes to the technique already
 * equipped in this slot, and techniques equipped in the other slot are made non-interactable.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TechButtonList : PagedButtonList
{
    public TechMenu techMenu;

    protected override	void OnEnable()
	{
        Initialize();
        base.OnEnable();
    }

    protected override void SpawnCapsules()
    {
        bool foundEquipped = false;
        foreach (var item in CrabFile.current.inventoryData.umamiAttacks)
        {
            // Entries that are null, carry the empty technique name or have no copies are skipped.
            if (item != null && item.name != InventoryData.EmptyTechniqueName && item.amount > 0)
            {
                var itemData = item.LookupItem();
                if (itemData != null)
                {
                    if (itemData is AdaptationCollectable v)
                    {
                        TechButtonFlag id = (TechButtonFlag)SpawnCapsule();
                        id.Initialize(v, techMenu);
                        // A match with the technique in this menu's slot becomes the starting
                        // selection and stops the first-element fallback below.
                        if (Player.singlePlayer.EquippedUmamiAttack(techMenu.slot) && Player.singlePlayer.EquippedUmamiAttack(techMenu.slot) == id.adaptation)
                        {
                            _startingSelectedObject = id.button;
                            GUIManager.instance.SetSelectedObject(GetStartingSelectedObject().gameObject);
                            foundEquipped = true;
                        }
                        else
                        {
                            // The other slot is 1 when this slot is 0, and 0 otherwise; a
                            // technique equipped there gets a non-interactable button. Until an
                            // equipped technique is found, the first list element stays the
                            // starting selection.
                            int otherSlot = techMenu.slot == 0 ? 1 : 0;
                            if (Player.singlePlayer.EquippedUmamiAttack(otherSlot) && Player.singlePlayer.EquippedUmamiAttack(otherSlot) == id.adaptation)
                            {
                                id.button.interactable = false;
                            }
                            else if (listElements.Count > 0 && listElements[0] && !foundEquipped)
                            {
                                _startingSelectedObject = listElements[0];
                                GUIManager.instance.SetSelectedObject(GetStartingSelectedObject().gameObject);
                            }
                        }
                    }
                }
            }
        }
        base.SpawnCapsules();
    }

    /// <summary>
    /// Refreshes the equipped state of each listed button, skipping elements without a
    /// TechButtonFlag.
    /// </summary>
    public void UpdateTechButtons()
    {
        foreach (Selectable element in listElements)
        {
            TechButtonFlag techButtonFlag = element.GetComponent<TechButtonFlag>();
            if (techButtonFlag) { techButtonFlag.SetEquipped();}
        }
    }
}
