/*
 * Adds no behaviour; it only gives a separate asset type with its own create-menu entry.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Game Data/Inventory/HiddenItemData")]
public class HiddenCollectable : CollectableItemData
{
}
