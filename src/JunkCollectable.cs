/*
 * Subtype of CollectableItemData with no members of its own; Cost.itemCost accepts only this type.
 */
using UnityEngine;
using NaughtyAttributes;

[CreateAssetMenu(menuName = "Game Data/Inventory/Item")]
public class JunkCollectable : CollectableItemData
{
}
