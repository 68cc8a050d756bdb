/*
 * Links a costume collectable to the Costume resource found under Costumes by its asset name,
 * minus the first four characters.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Game Data/Inventory/Costume Collectable")]
public class CostumeCollectable : CollectableItemData
{
    public Costume costumeData
    {
        get
        {
            return Resources.Load<Costume>("Costumes/" + name.Substring(4));
        }
    }
}
